using System.Threading;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using Xunit;

namespace DRANOZA.Parnian.Tests.Core
{
    public interface ICounter { }
    public class Counter : ICounter { }
    public interface IUsesCounter { ICounter Counter { get; } }
    public class UsesCounter : IUsesCounter
    {
        public UsesCounter() { }
        public UsesCounter(ICounter counter) { Counter = counter; }
        public ICounter Counter { get; private set; }
    }

    public class DependencyInjectionTests
    {
        static DependencyResolver NewResolver(DependencyLifetime lifetime, string key)
        {
            var registrar = new DependencyRegistrar();
            registrar.Register<ICounter, Counter>(lifetime, key);
            registrar.Register<IUsesCounter, UsesCounter>(DependencyLifetime.Transient, key);
            return new DependencyResolver(registrar, null);
        }

        [Fact]
        public void Lifetimes_decide_which_resolutions_share_an_instance()
        {
            var transient = NewResolver(DependencyLifetime.Transient, "t");
            Assert.NotSame(transient.Resolve<ICounter>("t"), transient.Resolve<ICounter>("t"));

            var singleton = NewResolver(DependencyLifetime.Singleton, "s");
            Assert.Same(singleton.Resolve<ICounter>("s"), singleton.Push().Resolve<ICounter>("s"));

            var scoped = NewResolver(DependencyLifetime.PerScope, "p");
            var first = scoped.Resolve<ICounter>("p");
            Assert.Same(first, scoped.Resolve<ICounter>("p"));
            Assert.NotSame(first, scoped.Push().Resolve<ICounter>("p"));

            var perThread = NewResolver(DependencyLifetime.PerThread, "th");
            var mine = perThread.Resolve<ICounter>("th");
            ICounter other = null;
            var thread = new Thread(() => other = perThread.Resolve<ICounter>("th"));
            thread.Start();
            thread.Join();
            Assert.Same(mine, perThread.Resolve<ICounter>("th"));
            Assert.NotSame(mine, other);
        }

        [Fact]
        public void The_greediest_constructor_gets_registered_dependencies()
        {
            var resolver = NewResolver(DependencyLifetime.Singleton, null);
            var user = resolver.Resolve<IUsesCounter>();
            Assert.Same(resolver.Resolve<ICounter>(), user.Counter);
        }

        [Fact]
        public void Unregistered_contracts_are_refused_when_auto_registration_is_off()
        {
            var resolver = new DependencyResolver(new DependencyRegistrar(), null);
            Assert.Throws<System.InvalidOperationException>(() => resolver.Resolve<ICounter>(null, false, false));
            Assert.Null(resolver.TryResolve<ICounter>(null, true));
        }
    }
}
