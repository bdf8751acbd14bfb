using System;
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// This class implementes IObjectFactory_deprecated interface. It should not be
    /// used for the new code devlopment.
    /// </summary>
    public class ObjectFactory : IObjectFactory_deprecated
    {
        private Dictionary<Type, object> m_Objects;
        private Dictionary<Type, Type> m_Creators;

        public ObjectFactory()
        {
            m_Creators = new Dictionary<Type, Type>();
            m_Objects = new Dictionary<Type, object>();
        }

        #region IObjectFactory Members

        /// <summary>
        /// Gets a strongly-typed object of the specified type.
        /// Returns null in cases of failure.
        /// </summary>
        /// <typeparam name="T">Type of the object.</typeparam>
        /// <returns>The object to be retreived.</returns>
        public T GetObject<T>() where T: class
        {
            T result = default(T);
            if (this.HasObject(typeof(T)))
            {
                result = m_Objects[typeof(T)] as T;
            }
            return result;
        }

        /// <summary>
        /// Gets a strongly-typed object of the specified type. If requested, automatically
        /// creates the object in cases of failure and return it.
        /// </summary>
        /// <typeparam name="T">Type of the object.</typeparam>
        /// <param name="Create">Specifies whether to create the object automatically or not
        /// in cases of failure.</param>
        /// <returns>The object to be retreived.</returns>
        public T GetObject<T>(bool Create) where T : class
        {
            T result = default(T);
            // Creation runs only when nothing is mapped for T and the caller asked for it, so an
            // existing object is never replaced here.
            if (!this.HasObject(typeof(T)) && Create)
            {
                result = this.CreateObject<T>();
                // A null from CreateObject is not stored, so HasObject stays false, the method
                // returns null and the next call tries to create again.
                this.SetObject<T>(result);
            }
            // Reading back from the map returns the object now stored for T.
            if (this.HasObject(typeof(T)))
            {
                result = m_Objects[typeof(T)] as T;
            }
            return result;
        }

        /// <summary>
        /// Sets the object of a specified type. Old mapping (if previously saved) will
        /// be overridden by this function.
        /// </summary>
        /// <typeparam name="T">Type of the object.</typeparam>
        /// <param name="Object">Instance of the object to be mapped.</param>
        public void SetObject<T>(T Object) where T :class
        {
            // Passing null is ignored, so an existing mapping can never be cleared through this
            // method.
            if (Object != null)
            {
                lock (m_Objects)
                {
                    // The indexer replaces an existing entry, where Add would throw on a duplicate
                    // key.
                    m_Objects[typeof(T)] = Object;
                }
            }
        }

        /// <summary>
        /// Check whether mapping for tha provided type exists or not.
        /// </summary>
        /// <param name="type">Type of the object to be checked.</param>
        /// <returns>Returns true if required element exists in the mapper.</returns>
        public bool HasObject(Type type)
        {
            return m_Objects.ContainsKey(type);
        }

        /// <summary>
        /// Creates a strongly type instance of the specified type. The type specified
        /// should ahve already a default constructor in their details. Otherwise, the
        /// function fails and returns null.
        /// </summary>
        /// <typeparam name="T">Type of the object to be created.</typeparam>
        /// <returns>A strongly-typed instance of the object exists.</returns>
        public T CreateObject<T>() where T:class
        {
            T result = default(T);
            if (m_Creators.ContainsKey(typeof(T)))
            {
                Type type = m_Creators[typeof(T)];
                // The new() constraint on SetObjectCreator ensures a parameterless constructor
                // exists. If the creator type is not assignable to T, the as cast yields null.
                result = Activator.CreateInstance(type) as T;
            }
            return result;
        }

        /// <summary>
        /// Maps object creator instance to a specified type. This function will override
        /// old values if any mapping mapped before the calling.
        /// </summary>
        /// <typeparam name="TI">Type of the mapping object.</typeparam>
        /// <typeparam name="TC">Type of the creator.</typeparam>
        public void SetObjectCreator<TI, TC>()
            where TI:class
            where TC:class, new()
        {
            lock (m_Creators)
            {
                // Only the type is stored. A new instance is built on each CreateObject call.
                m_Creators[typeof(TI)] = typeof(TC);
            }
        }

        /// <summary>
        /// Check whether mapping for provided type exists or not.
        /// </summary>
        /// <param name="type">Type of the mapping object.</param>
        /// <returns>Returns true if required element exists in the mapper.</returns>
        public bool HasObjectCreator(Type type)
        {
            return m_Creators.ContainsKey(type);
        }

        /// <summary>
        /// Resets the object factory to default values.
        /// </summary>
        public void Reset()
        {
            // Both maps are replaced, so afterwards GetObject(true) returns null until creators
            // are registered again.
            m_Objects = new Dictionary<Type, object>();
            m_Creators = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// Resets the objects which have been mapped into the factory.
        /// </summary>
        public void ResetObjects()
        {
            // Creators are kept, so GetObject<T>(true) builds fresh instances after this call.
            m_Objects = new Dictionary<Type, object>();
        }

        #endregion
    }

    /// <summary>
    /// This class presents all global instances in parnian.
    /// </summary>
    public class GlobalInsance
    {
        private static object _threadLock = new object();

        private static GlobalInsance m_Default = null;

        private ObjectFactory objectFactory;

        private Services.IPlatformServices m_PlatformServices;
        private Services.ILibraryServices m_LibraryServices;

        private ParnianUserConfiguration m_UserConfig;

        private DRANOZA.Alvirex.Library.Controls.WebBrowserForm2 m_WebBrowserForm = null;

        #region Constructor(s)
        /// <summary>
        /// Instances are made only inside this class, through Default and Reset.
        /// </summary>
        private GlobalInsance()
        {
        }
        #endregion

        /// <summary>
        /// Created on first access and reused by this instance afterwards.
        /// </summary>
        public IObjectFactory_deprecated ObjectFactory
        {
            get
            {
                if (objectFactory == null)
                {
                    objectFactory = new ObjectFactory();
                }
                return objectFactory;
            }
        }

        public ParnianUserConfiguration UserConfiguration
        {
            get
            {
                if (m_UserConfig == null)
                {
                    m_UserConfig = new ParnianUserConfiguration();
                }
                return m_UserConfig;
            }
        }

        /// <summary>
        /// Reading this creates LibraryServices if it does not exist yet.
        /// </summary>
        public IResourceManager_Deprecated ResourceManager
        {
            get
            {
                return LibraryServices.ResourceManager;
            }
        }

        public Services.IPlatformServices PlatformServices
        {
            get
            {
                if (m_PlatformServices == null)
                    m_PlatformServices = new Services.PlatformServices();
                return m_PlatformServices;
            }
        }

        public Services.ILibraryServices LibraryServices
        {
            get
            {
                if (m_LibraryServices == null)
                    m_LibraryServices = new Services.LibraryServices();
                return m_LibraryServices;
            }
        }

        public Services.INativeLibraryService NativeLibraryServices
        {
            get { return this.LibraryServices.NativeLibraryService; }
        }
        
        public static GlobalInsance Default
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check keeps
                // two threads that both passed the outer check from creating two instances.
                if (m_Default == null)
                {
                    lock (_threadLock)
                    {
                        if (m_Default == null)
                        {
                            m_Default = new GlobalInsance();
                        }
                    }
                }
                return m_Default;
            }
        }

        public string ParnianInstallationPath
        {
            get
            {
                return this.LibraryServices.GetInstallationPath();
            }
        }

        /// <summary>
        /// This replaces the shared Default, not this object. Later Default reads get a new
        /// instance whose members are created again on demand.
        /// </summary>
        public void Reset()
        {
            m_Default = new GlobalInsance();
        }

        /// <summary>
        /// The argument is ignored.
        /// </summary>
        public static int Launch(string arg)
        {
            ///This function just return dummy data for backward compatibility.
            return 12;
        }

        ~GlobalInsance()
        {
        }


    #region Partial Classes
        /// <summary>
        /// One form is created on first access and reused by this instance afterwards.
        /// </summary>
        public Library.Controls.WebBrowserForm2 WebBrowserForm
        {
            get
            {
                if (m_WebBrowserForm == null)
                    m_WebBrowserForm = new Library.Controls.WebBrowserForm2();
                return m_WebBrowserForm;
            }
        }
    #endregion
    }
}
