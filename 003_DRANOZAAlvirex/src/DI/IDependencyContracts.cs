using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.DI
{
    /// <summary>
    /// How long a resolved instance is kept: never, for the process, per thread or per resolver scope.
    /// </summary>
    public enum DependencyLifetime
    {
        Transient = 0,
        Singleton = 1,
        PerThread = 2,
        PerScope = 3
    }

    public enum DependencyObjectInstanceOptions
    {
        None = 0
    }

    public interface IDependencyRegistration
    {
        Type FromType { get; }
        Type ToType { get; }
        string Key { get; }
        DependencyLifetime Lifetime { get; }
        FuncNet20<IDependencyResolutionContext, object> Factory { get; }
    }

    public interface IDependencyRegistrationConfiguration
    {
        FuncNet20<IDependencyResolutionContext, object> Factory { get; set; }
    }

    public interface IDependencyResolutionContext
    {
        IDependencyResolver Resolver { get; }
        IDependencyRegistrar Registrar { get; }
        IDependencyRegistration Registration { get; }
        IDependencyResolvingOptions Options { get; }
    }

    public interface IDependencyResolvingOptions
    {
        Action<IDependencyRegistrationConfiguration> RegistrationConfig { get; set; }
        object[] Arguments { get; set; }
        bool ForceCreate { get; set; }
        FuncNet20<ConstructorParameter, bool> ConstructorParameterProvider { get; set; }
    }

    public interface IDependencyObjectInstance
    {
        object Value { get; }
        IDependencyRegistration Registration { get; }
        DependencyObjectInstanceOptions Options { get; set; }
    }

    public interface IDependencyRegistrar
    {
        IDependencyRegistration Register<TFrom, TTo>(DependencyLifetime lifetime = DependencyLifetime.Transient, string name = null, Action<IDependencyRegistrationConfiguration> configure = null) where TTo : class, TFrom;
        IDependencyRegistration Register(Type from, Type to, DependencyLifetime lifetime, string name, Action<IDependencyRegistrationConfiguration> configure);
        IDependencyRegistration Register(Type from, Type to, string name);
        IDependencyRegistration Register(Type from, Type to, string name, Action<IDependencyRegistrationConfiguration> configure);
        IDependencyRegistration AutoRegister<T>(DependencyLifetime lifetime = DependencyLifetime.Transient, string name = null, Action<IDependencyRegistrationConfiguration> configure = null);
        IList<IDependencyRegistration> GetRegistrations(FuncNet20<IDependencyRegistration, bool> predicate);
        void Clear(FuncNet20<IDependencyRegistration, bool> predicate);
        bool IsRegistered(Type fromType, string key = null, bool exact = false);
    }

    public interface IDependencyResolver
    {
        object Resolve(Type type, string key, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null);
        T Resolve<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null);
        object TryResolve(Type type, string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null);
        T TryResolve<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null);
        T GetService<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null);
        bool IsRegistered(Type type, string key, bool exact = false);
        bool IsRegistered<T>(string key = null, bool exact = false);
        object[] ResolveAll(Type type, string key = null, bool exact = false, Action<IDependencyResolvingOptions> configure = null);
        T[] ResolveAll<T>(string key = null, bool exact = false, Action<IDependencyResolvingOptions> configure = null);
        IDependencyResolver Push();
        IList<IDependencyObjectInstance> GetInstances(FuncNet20<IDependencyObjectInstance, bool> predicate);
    }

    /// <summary>
    /// Creates instances through the resolver; the resolver itself serves as the factory.
    /// </summary>
    public interface IObjectFactory
    {
        IDependencyResolver Resolver { get; }
        T Create<T>(bool forceCreate = true);
    }

    /// <summary>
    /// Receiver of the saga-builder extension methods.
    /// </summary>
    public interface ISagaFactory
    {
        IDependencyResolver Resolver { get; }
        T Create<T>(bool forceCreate = true);
    }
}
