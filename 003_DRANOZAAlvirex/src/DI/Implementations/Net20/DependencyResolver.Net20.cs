/*
 * Resolves objects for requested types from registrations kept by a DependencyRegistrar, and
 * caches them by lifetime in three places: one static collection shared by every resolver for
 * singletons, a per-thread collection for PerThread objects, and each resolver's own collection
 * for PerScope objects. Resolve(Type, ...) first finds a registration, auto-registering an unknown
 * type as transient when allowed. The private Resolve then looks in the lifetime's cache and
 * otherwise calls DependencyRegistration.Instantiate. Instantiate picks the target type's
 * constructor with the most parameters whose types are all registered, and builds a cached
 * delegate that resolves each parameter back through the resolver, so dependencies are built
 * recursively. Push creates child resolvers whose PerScope caches are disposed along with their
 * parent, and Current gives each thread its own root resolver.
 */
namespace DRANOZA.Alvirex.DI.Implementations.Net20
{
 using DRANOZA.Alvirex.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

    /// <summary>
    /// Holds one mapping from a requested type to a concrete type, with an optional key and a
    /// lifetime, and builds instances of the concrete type through a cached factory delegate.
    /// </summary>
    public class DependencyRegistration : IDependencyRegistrationConfiguration, IDependencyRegistration
    {
        public const bool UseParameterOverrides = false;

        private Type _toType;
        private Type _fromType;
        private string _key;
        private DependencyLifetime _lifeTime;
        /// <summary>
        /// Cached delegate used by Instantiate. If it is set from outside through Factory,
        /// Instantiate calls it directly and skips constructor selection. Otherwise Instantiate
        /// fills it on first use and clears it after a call in which a constructor parameter
        /// provider supplied a value.
        /// </summary>
        private FuncNet20<IDependencyResolutionContext, object> _factory;

        /// <summary>
        /// Result of GetSutitableConstructorEx: the chosen constructor and one entry per parameter,
        /// each either a caller-supplied argument or a Resolvable marker.
        /// </summary>
        class ConstructorArgs
        {
            /// <summary>
            /// سازنده مورد استفاده
            /// </summary>
            private ConstructorInfo _ctor;
            public ConstructorInfo ctor { get => _ctor; set => _ctor = value; }
            /// <summary>
            /// متد ایجاد این کلاس
            /// </summary>
            /// <returns></returns>
            public object Construct()
            {
                return null;
            }


            /// <summary>
            /// مقادیر پاسس شده به سازنده پارامتری    
            /// </summary>
            public List<object> args = new List<object>();
        }
        /// <summary>
        /// Marker for a constructor parameter that is to come from the resolver. ResolvableType is
        /// the parameter type when that type is registered and null when it is not, so a null type
        /// marks the constructor as unusable.
        /// </summary>
        class Resolvable { Type _resolvableType; public Type ResolvableType { get => _resolvableType;  set => _resolvableType = value; } }




        /// <summary>
        /// پکیدن
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="key"></param>
        /// <param name="lifeTime"></param>
        public DependencyRegistration(Type from, Type to, string key, DependencyLifetime lifeTime, Action< IDependencyRegistrationConfiguration> configure)
        {
            _lifeTime = lifeTime;
            _fromType = from;
            _toType = to;
            _key = key;

            // configure runs last, after all four fields are set, so the callback sees the final
            // types, key and lifetime through this instance, and any changes it makes are kept.
            if (configure != null)
            {
                configure(this);
            }
        }

        private FuncNet20<IDependencyResolver, object> BuildFactory(IDependencyResolver resolver)
        {
            FuncNet20<IDependencyResolver, object> factory = null;

            ConstructorInfo[] ctors = _toType.GetConstructors();

            return factory;
        }
        /// <summary>
        /// Tries constructors in the order GetConstructors returns them and returns the first one
        /// whose every parameter can be filled, or null if none can. A parameter is filled by the
        /// first Options.Arguments value whose runtime type equals the parameter type exactly, so a
        /// derived value does not match a base-typed parameter. Failing that, it gets a Resolvable
        /// marker. Example: for (string name, IRepo repo) with Arguments ["x"] and IRepo
        /// registered, "x" fills name and repo gets Resolvable{IRepo}, so 2 of 2 are filled and
        /// this constructor is chosen.
        /// </summary>
        private ConstructorArgs GetSutitableConstructorEx(IDependencyResolutionContext ctx, Type type)
        {
            ConstructorArgs ctor_args = new ConstructorArgs();
            ConstructorInfo[] ctors = this.ToType.GetConstructors();

            foreach (var ci in ctors)
            {
                /// تلاش برای ایجاد مقادیر سازنده
                var args = ctx.Options == null ? null : ctx.Options.Arguments.ToList();
                // With no Options, args is null, so every parameter must come from a registered
                // type.
                var used_args = 0;
                var corator_args = ci.GetParameters().Select(x =>
                {
                    object arg =
                    (args != null ? args.Skip(0).Where(y => y != null 
                    && y.GetType() == x.ParameterType).Select(z => { used_args++; return z; }).FirstOrDefault() : null) 
                    ?? (ctx.Resolver.IsRegistered(x.ParameterType, null, false)
                       == false ? new Resolvable() { ResolvableType = null } : new Resolvable() { ResolvableType = x.ParameterType });
                    return arg;
                }).ToList();

                // Keeps supplied values and markers with a non-null type. Dropping null-typed
                // markers makes the count below fall short for any parameter that has neither a
                // supplied value nor a registration.
                var resolved_args = corator_args.Where(x => x != null && (!(x is Resolvable) || (x as Resolvable).ResolvableType != null)).ToList();

                /// در صورتی که تمام موارد قابل درسترس نبودند نباید ادامه پیدا کند
                if (resolved_args.Count == ci.GetParameters().Count())
                {
                    ctor_args.args = resolved_args;
                    ctor_args.ctor = ci;

                    return ctor_args;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the constructor of ToType with the most parameters among those whose parameter
        /// types all pass ctx.Resolver.IsRegistered (null key, not exact), or null if none pass. A
        /// parameterless constructor always passes. Example: with constructors (), (IA) and (IA,
        /// IB) and only IA registered, (IA, IB) is dropped and (IA) wins with one parameter. Both
        /// sorts are stable, so among equal counts the constructor later in GetConstructors order
        /// ends up last and is chosen.
        /// </summary>
        private ConstructorInfo GetSutitableConstructor(IDependencyResolutionContext ctx, Type type)
        {

            /// قراردادن سازنده های مرتبط 
            var fcctor1 = ToType.GetConstructors().ToList().Where(x =>
             /// عدم وجود پارامتر نامعتبر
             !x.GetParameters().Where(p => ctx.Resolver.IsRegistered(p.ParameterType, null, false) == false).Any()
             ).OrderByDescending(x => x.GetParameters().Length).ToList();
            

            /// انتخاب سازنده با بیشترین پارامتر
            var fcctor_1_2_3 = fcctor1.OrderBy(x => x.GetParameters().Count()).LastOrDefault();


            return fcctor_1_2_3;
        }
        /// <summary>
        /// ایجاد نمونه
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object Instantiate(IDependencyResolutionContext context)
        {
            // Builds the factory delegate on the first call and then runs it. Any exception thrown
            // while the delegate resolves parameters or runs the constructor becomes a null
            // result.
            object instance = null;
            // Captured by the delegate built in this same call and set when a
            // ConstructorParameterProvider supplies a value, so that this delegate is not kept for
            // later calls.
            bool overide_used = false;
            if (_factory == null)
                lock (_threadLock)/// فقط در چرخه اول ایجاد تابع فراخوانی نمونه می کند
                {
                    /// اگر تابع فراخوانی ایجاد نشده بود تابع فراخوانی جدید بساز
                    FuncNet20<IDependencyResolutionContext, object> factoryMethod = null;

                    /// مشخص کردن سازنده نمونه ساز
                    var ctor = GetSutitableConstructor(context, ToType);
                    // When no constructor qualifies, factoryMethod stays null, _factory stays
                    // unset and the call returns null, so the next call tries selection again.
                    if (ctor != null)
                        { 
                        /// فراخوانی با استفاده از بازاریابی همه پارامترها به وسیله تحلیل پارامترهای مرتبط
                        factoryMethod = (ctx) => { 
                            // A parameter takes the Value set on its ConstructorParameter when the
                            // options' ConstructorParameterProvider returns true. Otherwise it is
                            // resolved by type with no key, non-exact and with auto-registration,
                            // which recurses into the resolver for nested dependencies.
                            var parameters =
                                ctor.GetParameters().Select(p => {
                                    if (ctx.Options != null && ctx.Options.ConstructorParameterProvider != null)
                                    {
                                        /// زمینه پارامتر سازنده کانستراکتور
                                        var cctx = new ConstructorParameter
                                        {
                                            Name = p.Name,
                                            ParameterType = p.ParameterType
                                        };
                                        if (ctx.Options.ConstructorParameterProvider(cctx))
                                        {
                                            overide_used = true;
                                            return cctx.Value;
                                        }
                                    }
                                    return ctx.Resolver.Resolve(p.ParameterType, null, false, true, null);
                                }).ToList().ToArray();
                        
                              // ctor.Invoke wraps exceptions thrown by the constructor in
                              // TargetInvocationException; the catch below turns these into null
                              // as well.
                              return   ctor.Invoke(parameters);
                            };
                        
                        
                            
                           }

                    if (factoryMethod != null)
                    {
                        _factory = factoryMethod;
                    }
                }

            if (_factory != null)
            { 
            /// استفاده از تابع فراخوانی برای ایجاد نمونه
            try
            {
               

                    instance = _factory(context);
               

                // Clears the cached delegate after a call that used provider values, so the next
                // call selects a constructor again using its own context.
                if (overide_used) _factory = null;

            }
                    catch (Exception) {
                        // Failure is reported as null. Resolve(Type, ...) then throws with its
                        // "Failed to instantiate" message, while ResolveAll simply skips the
                        // registration.
                        instance = null;
                    } 
                
            }

          
                return instance;
        }

        public Type ToType { get { return _toType; } set { _toType = value; } }
        public Type FromType { get { return _fromType; } set { _fromType = value; } }
        public string Key { get { return _key; } set { _key = value; } }
        public DependencyLifetime Lifetime { get { return _lifeTime; } set { _lifeTime = value; } }
        public FuncNet20<IDependencyResolutionContext, object> Factory { get { return _factory; } set { _factory = value; } }

        /// <summary>
        /// True when IsAssignableFromEx accepts ToType for the requested type and the key is either
        /// not given or equal to Key. A null key matches registrations with any key.
        /// </summary>
        public bool Matches(Type type, string key = null)
        {
            return type.IsAssignableFromEx(this.ToType) && (key == null || key == Key);
        }



        /// <summary>
        /// Per-registration lock, held only while the factory delegate is being built.
        /// </summary>
        private object _threadLock = new object();
    }

    class DependencyRegistrationCollection : List<DependencyRegistration>
    {

    }
    /// <summary>
    /// Carries the resolver, registrar, registration and options for one Instantiate call.
    /// Resolve(registration, options) fills every property except ConstructorParameterProvider, and
    /// Instantiate reads the provider from Options instead.
    /// </summary>
    public class DependencyResolutionContext : IDependencyResolutionContext
    {
        public IDependencyResolver Resolver
        {
            get;
            set;
        }
        public IDependencyRegistrar Registrar
        {
            get;
            set;
        }
        public IDependencyRegistration Registration
        {
            get;
            set;
        }

        public IDependencyResolvingOptions Options
        {
            get;
            set;
        }



        public FuncNet20<ConstructorParameter, bool> ConstructorParameterProvider
        {
            get;
            set;
        }
    }
    public class DependencyResolver : IDependencyResolver, IDisposable, IObjectFactory, ISagaFactory, IServiceProvider
    {
        /// <summary>
        /// The resolver that created this one through Push, or null for a root. Dispose uses it to
        /// leave the parent's child list and to restore Current.
        /// </summary>
        private DependencyResolver _parent;
        private DependencyRegistrar _registrar;
        /// <summary>
        /// Static, so every resolver in the process shares one cache for Singleton registrations.
        /// </summary>
        private static DependencyInstanceCollection _singleton;
        /// <summary>
        /// ThreadStatic gives each thread its own PerThread cache. It starts out null on every
        /// thread, so it is created lazily rather than by an initializer.
        /// </summary>
        [ThreadStatic]
        private static DependencyInstanceCollection _threadInstances;
        /// <summary>
        /// This resolver's PerScope cache; each child created by Push has its own.
        /// </summary>
        private DependencyInstanceCollection _instances;

        #region Contractor
        /// <summary>
        /// در ساختار مرکر ثبت ، استفاده می شود
        /// </summary>
        /// <param name="registrar"></param>
        /// <returns></returns>
        internal static DependencyResolver GetCurrent(DependencyRegistrar registrar)
        {
            // _current is thread-static, so this double-checked creation runs once per thread and
            // builds a root resolver with no parent. The registrar argument is used only then;
            // later calls return the existing resolver whatever registrar they pass.
            if (_current == null)
                lock (_threadLock)
                    if (_current == null)
                    {
                        _current = new DependencyResolver(registrar, null);
                    }
            return _current;
        }
        /// <summary>
        /// The parameterless and parent-only constructors both use DependencyRegistrar.Instance.
        /// </summary>
        public DependencyResolver() : this(DependencyRegistrar.Instance, null) { }
        public DependencyResolver(DependencyResolver parent) : this(DependencyRegistrar.Instance, parent) { }
        #endregion

        bool _disposed = false;
        #region Contractor
        /// <summary>
        /// Resolvers created by Push. Disposing this resolver disposes each of them, and each child
        /// removes itself on dispose; the list is locked on itself for adds and removes.
        /// </summary>
        protected List<DependencyResolver> _childrens = new List<DependencyResolver>();

        public DependencyResolver(DependencyRegistrar registrar, DependencyResolver parent)
        {
            _registrar = registrar;
            // A null registrar falls back to the shared DependencyRegistrar.Instance.
            if (_registrar == null)
                _registrar = DependencyRegistrar.Instance;
            _parent = parent;

            _instances = new DependencyInstanceCollection();



// ایجاد نمونه های علمومی در صورت عدم دسترس
            if (_threadInstances == null)
                lock (_threadLock)
                    if (_threadInstances == null)
                        _threadInstances = new DependencyInstanceCollection();

            // Only the first resolver constructed creates the singleton cache; every later
            // resolver shares it until Clear replaces it.
            if (_singleton == null)
                lock (_threadLock)
                    if (_singleton == null)
                        _singleton = new DependencyInstanceCollection();


        }
        #endregion

        #region Context

        /// <summary>
        /// ایجاد یک وضعیت درناخت درنایت عمر جدید
        /// </summary>
        /// <returns></returns>
        public IDependencyResolver Push()
        {
            // The child shares this registrar and the static singleton and thread caches, but it
            // starts with an empty PerScope cache. Push does not make it Current.
            var resolver = new DependencyResolver(_registrar, this);
            lock (_childrens)
                _childrens.Add(resolver);
            return resolver;
        }
        #endregion
        #region Resolver
        /// <summary>
        /// Singleton, PerThread and PerScope map to the shared cache, the thread cache and this
        /// resolver's cache. Any other lifetime has no cache and always gets a new object.
        /// ForceCreate skips the lookup, but the new object still replaces the cached one through
        /// AddOrUpdate.
        /// </summary>
        private object Resolve(DependencyRegistration registration, IDependencyResolvingOptions options = null)
        {
            object instance = null;
            /// بر اساس عمر نمونه ایجاد شده نمونه را بار گزاری کن
            DependencyInstanceCollection scope = null;
            // Creates the thread cache if this thread has none yet, because the constructor filled
            // it only on the thread that built the resolver.
            _threadInstances = (_threadInstances == null ? new DependencyInstanceCollection() : _threadInstances);
            var registrationLifeTime1 = registration.Lifetime;

            switch (registration.Lifetime)
            {
                case DependencyLifetime.Singleton:
                    scope = _singleton; break;
                case DependencyLifetime.PerThread:
                    scope = _threadInstances; break;
                case DependencyLifetime.PerScope:
                    scope = _instances; break;
                default:

                    scope = null; break;
            }
            // Each caller in this class passes a non-null options object; ForceCreate is read only
            // when a scope exists.
            if (scope == null
                ||
                options.ForceCreate
                ) { }

            // تلاش برای بار گذاری نمونه
            else
            {
                instance = scope.GetInstance(registration);
            }
            // درصورت عدم بار گذاری نمونه در عمر مورد نظر
            // مجدد نمونه جدید ایجاد می گردد

            if (instance == null)
            {
                var resolutionContext = new DependencyResolutionContext
                {
                    Registrar = this.Registrar,
                    Resolver = this,
                    Registration = registration,
                    Options = options
                };
                // ایجاد نمونه و مقداردهی اولیه
                instance = registration.Instantiate(resolutionContext);
                // در صورت قائم بودن قابلیت بارگذاری نمونه جدید 
                // مجددا نمونه جدید ثبت می گردد
                if (scope != null && instance != null)
                {
                    // A null result is never cached, so a failed creation is tried again on the
                    // next request.
                    scope.AddOrUpdate(registration, instance);
                }

            }
            return instance;
        }
        /// <summary>
        /// Lookup order: the four interfaces this class implements return this resolver itself.
        /// Next comes GetLast(type, key), then, unless exact, the last result of GetAny(type, key).
        /// Last, if autoRegister is true and neither exact nor a key is given, a Transient
        /// auto-registration. Example: Resolve(typeof(IFoo), "a") with neither lookup succeeding
        /// skips auto-registration because the key is non-empty, and throws.
        /// </summary>
        public object Resolve(Type type, string key, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null)
        {
            object instance = null;
            if (type == typeof(IDependencyResolver)) return this;
            else
            if (type == typeof(IServiceProvider)) return this;
            else
            if (type == typeof(IObjectFactory)) return this;
            else
            if (type == typeof(ISagaFactory)) return this;
            else
            {
                // Options are built fresh for each call, so the settings made by configure apply
                // to this call only.
                var options = new DependencyResolvingOptions();
                if (configure != null) configure(options);


                /// وجود رکورد استاندارد برای نوع مشخص شده
                var registration = _registrar.GetLast(type, key);
                /// درصورت عدم وجود رکورد دقیق 
                /// تلاش برای دریافت همه رکوردهای مرتبط
                /// در صورت عدم نیاز به آن به خودی خود اکینک مشخص نمی شود
                if (registration == null && exact == false)
                {
                    registration = _registrar.GetAny(type, key).LastOrDefault();
                }

                /// قابلیت ثبت خودکار توسط مرکز ثبت کننده 
                /// امکانپذیر می کند
                if (registration == null
                    && autoRegister != false
                    && !exact
                    && string.IsNullOrEmpty(key))
                {
                    registration = _registrar.AutoRegister(type, DependencyLifetime.Transient, key, options.RegistrationConfig);
                }


                /// در صورت قابلیت تشخصی رکورد معتبر
                /// عملیات ایجاد نمونه آغاز می گردد
                if (registration != null)
                {
                    instance = Resolve(registration, options);
                }

                /// در صورت عدم موفت رکورد معتبر خطا ایجاد می شود
                if (instance == null)
                {
                    // A null instance means either that no registration was found or that
                    // Instantiate failed; the message tells the two cases apart.
                    throw new InvalidOperationException(
                        registration == null ?
                    string.Format("Type not registered. Types should be registered in order to be resolved. Type:{0}", type.FullName)
                         : string.Format("Failed to instantiate this type. Please verify that this type has a valid constructor. Type:{0}", registration.ToType.FullName));
                }

                // Rejects a result whose runtime type IsAssignableFromEx does not accept for the
                // requested type, as can happen when a Factory delegate returns some other type.
                if (instance != null && DRANOZA.Alvirex.Extensions.Net20.GN_Library_Extensions_Net20.IsAssignableFromEx(type, instance.GetType()) == false)
                {
                    throw new InvalidCastException(
                        string.Format("Type Resolve Failed. The resolved object is not valid. Resolved objects should be castable to required type. This maybe due to an invalid custom factory. Type:{0}",
                        type.FullName));
                }
                return instance;
            }
        }

        #endregion

        #region Current

        /// <summary>
        /// تنها بر روی نمونه ثبت کننده مورد استفاده ایجاد می گردد
        /// </summary>
        [ThreadStatic]
        static DependencyResolver _current = null;
        /// <summary>
        /// نمونه فعال در چرخة فعال خود نمونه بندی می شود
        /// </summary>
        public static DependencyResolver Current
        {
            get
            {
                // Returns this thread's root resolver, created on first use. Dispose replaces it
                // with the disposed resolver's parent.
                return GetCurrent(DependencyRegistrar.Instance);
            }
        }
        #endregion
        #region Registration

        /// <summary>
        /// ثبت کننده مورد استفاده
        /// </summary>
        private DependencyRegistrar Registrar
        {
            get
            {
                return _registrar;
            }
        }
        /// <summary>
        /// The four interfaces this class implements count as registered, so a constructor that
        /// takes the resolver itself passes constructor selection.
        /// </summary>
        public bool IsRegistered(Type type, string key, bool exact = false)
        {
            return type == typeof(IDependencyResolver) ||
            type == typeof(IServiceProvider) ||
           type == typeof(IObjectFactory) ||
            type == typeof(ISagaFactory) ||
            Registrar.IsRegistered(type, key, exact);
        }
        #endregion
        /// <summary>
        /// Any exception yields null, whether from an unregistered type, a failed construction or a
        /// wrong result type.
        /// </summary>
        public object TryResolve(Type type, string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null)
        {
            try
            {
                return Resolve(type, key, exact, autoRegister, configure);
            }
            catch { }
            return null;
        }
        public T TryResolve<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null)
        {
            // If T is a value type and nothing was resolved, unboxing null throws
            // NullReferenceException.
            return (T)TryResolve(typeof(T), key, exact, autoRegister, configure);
        }

        #region Descructor

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool Disposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Dispose(true) disposes this resolver's PerScope cache, then its children, and then
        /// leaves the parent's child list; a root resolver also disposes and replaces the calling
        /// thread's PerThread cache. The static singleton cache is not touched. Both paths set
        /// Current for the calling thread to the parent and mark this resolver disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                // چنانچه نمونه هایی دارای مسوولیت حافظه حاصصل بودند
                // خود را حذف می کنند
                if (_instances != null)
                {
                    _instances.Dispose();
                    // A fresh empty cache is left in place, so a later Resolve on this resolver
                    // still has a PerScope cache.
                    _instances = new DependencyInstanceCollection();
                }
                /// در صورت وجود فرزند ها خود و فرزند های دارای مسوولیت یک تابع دیسپوز را فراخوانی نموده
                /// این تابع بایستی در نمونه های کودک نیز بازگئنی 
                if (_childrens != null
                    && _childrens.Count > 0)
                {
                    lock (_childrens)
                        foreach (var item in _childrens.ToArray())
                        {
                            
                            // Children are disposed recursively and remove themselves from the list. The Disposed
                            // flag makes a second Dispose a no-op.
                            item.Dispose();
                        }
                } 
                                  
                if (_parent != null)
                    lock (_parent._childrens)
                        _parent._childrens.Remove(this);
                // Only a root resolver clears the thread cache, so disposing a child created by
                // Push leaves PerThread objects alive.
                if (_parent == null && 
                    _threadInstances != null)
                    {
                    lock (_threadInstances)
                    {
                        _threadInstances.Dispose();
                    }
                        _threadInstances = new DependencyInstanceCollection();
                    }

            }
            _current = _parent;
            Disposed = true;
        }

        ~DependencyResolver()
        {
            // Finalization skips all cache and child disposal.
            Dispose(false);
        }
        #endregion
        #region Diagonistics

        /// <summary>
        /// Collects matching entries from the shared singleton cache, then the calling thread's
        /// cache, then this resolver's PerScope cache.
        /// </summary>
        public IList<IDependencyObjectInstance> GetInstances(FuncNet20<IDependencyObjectInstance, bool> predicate)
        {
            var lst = new List<IDependencyObjectInstance>();
            lst.AddRange(_singleton.GetIInstances(predicate));
            lst.AddRange(_threadInstances.GetIInstances(predicate));
            lst.AddRange(_instances.GetIInstances(predicate));
            return lst;
        }

        #endregion
        #region IDependencyResolver

        public T Resolve<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null)
        {
            return (T)((IDependencyResolver)this).Resolve(typeof(T), key, exact, autoRegister, configure);
        }


        /// <summary>
        /// Like Resolve&lt;T&gt;, but returns default(T) on any exception.
        /// </summary>
        public T GetService<T>(string key = null, bool exact = false, bool autoRegister = true, Action<IDependencyResolvingOptions> configure = null)
        {
            try
            {
                return (T)((IDependencyResolver)this).Resolve(typeof(T), key, exact, autoRegister, configure);
            }
            catch { }
            return default(T);
        }
        /// <summary>
        /// Replaces the shared singleton cache and the calling thread's PerThread cache with empty
        /// ones. The old collections are not disposed here, and other threads keep their own
        /// caches.
        /// </summary>
        public static void Clear()
        {
            lock (_threadLock)
                _singleton = new DependencyInstanceCollection();
            lock (_threadLock)
                _threadInstances = new DependencyInstanceCollection();
        }
        public bool IsRegistered<T>(string key = null, bool exact = false)
        {
            return ((IDependencyResolver)this).IsRegistered(typeof(T), key, exact);
        }

        /// <summary>
        /// exact uses Get and otherwise GetAny. There is no auto-registration, and a registration
        /// whose Instantiate fails is skipped instead of throwing, so an empty array means nothing
        /// matched or nothing could be built.
        /// </summary>
        public object[] ResolveAll(Type type, string key = null, bool exact = false, Action<IDependencyResolvingOptions> configure = null)
        {
            var instances = new List<object>();
            var registrations = exact ? _registrar.Get(type, key) : _registrar.GetAny(type, key);
            // One instance per implementation: a class registered under several contracts is
            // still one handler, job or reporter.
            registrations = registrations.GroupBy(x => x.ToType).Select(x => x.Last()).ToList();
            var options = new DependencyResolvingOptions();
            if (configure != null) configure(options);
            foreach (var registration in registrations)
            {
                var instance = Resolve(registration, options);
                if (instance != null)
                    instances.Add(instance);
            }
            return instances.ToArray();
        }

        public T[] ResolveAll<T>(string key = null, bool exact = false, Action<IDependencyResolvingOptions> configure = null)
        {
            // OfType drops any instance that is not a T.
            return ResolveAll(typeof(T), key, exact, configure).OfType<T>().ToArray();
        }
        /// <summary>
        /// Passes exact = true, so only a registration found by GetLast is used, since both the
        /// GetAny fallback and auto-registration need exact to be false. With forceCreate true the
        /// cache lookup is skipped, though the new object is still stored in its lifetime's cache.
        /// </summary>
        public T Create<T>(bool forceCreate = true)
        {
            return this.Resolve<T>(null, true, true, x => x.ForceCreate = forceCreate);
        }
        public IDependencyResolver Resolver
        {
            get { return this; }
        }
        object IServiceProvider.GetService(Type serviceType)
        {
            // Returns null on failure instead of throwing.
            return TryResolve(serviceType, null, false, true, null);
        }

        #endregion
        static object _threadLock = new object();

    }

    /// <summary>
    /// Per-call settings filled by the configure callback. RegistrationConfig is passed to
    /// auto-registration, ForceCreate bypasses the cache lookup, ConstructorParameterProvider can
    /// supply constructor values, and GetSutitableConstructorEx reads Arguments.
    /// </summary>
    public class DependencyResolvingOptions : IDependencyResolvingOptions
    {

        public Action<IDependencyRegistrationConfiguration> RegistrationConfig
        {
            get;
            set;
        }

        public object[] Arguments
        {
            get;
            set;
        }

        public bool ForceCreate
        {
            get;
            set;
        }

        public FuncNet20<ConstructorParameter, bool> ConstructorParameterProvider
        {
            get;
            set;
        }
    }
    public class DependencyScope
    {
        internal static DependencyRegistrar GetRegistrar()
        {
            return DependencyRegistrar.Instance;
        }

        /// <summary>
        /// Returns the calling thread's root resolver.
        /// </summary>
        internal static DependencyResolver GetCurrentScope()
        {
            return DependencyResolver.GetCurrent(GetRegistrar());
        }
    }



    class ObjectFactory : IObjectFactory, ISagaFactory
    {

        public IDependencyResolver Resolver
        {
            // Looked up on each access, so the result follows the calling thread's Current.
            get { return DependencyScope.GetCurrentScope(); }
        }

        public T Create<T>(bool forceCreate = true)
        {
            // Same as DependencyResolver.Create<T>, an exact lookup with an optional cache bypass,
            // but run against the calling thread's Current resolver.
            return DependencyScope.GetCurrentScope().Resolve<T>(null, true, true, x => x.ForceCreate = forceCreate);
        }

        /// <summary>
        /// A single shared instance. It holds no state, since every call reads the calling thread's
        /// resolver.
        /// </summary>
        public static IObjectFactory Instane = new ObjectFactory();
    }

}
