/*
 * Exposes registry, GAC and file services through the shared ObjectFactory of
 * GlobalInsance.Default. Each getter registers a default implementation class for its interface
 * when no creator is registered, then asks the factory for the object. Each setter hands a
 * caller-supplied object to the factory under that interface.
 */
using System;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.Library.Services
{
    public class PlatformServices : IPlatformServices
    {
        public PlatformServices()
        {
        }

        /// <summary>
        /// T is the interface used as the factory key, and TC is the class created for it.
        /// SetObjectCreator runs only when no creator exists yet, so a creator registered elsewhere
        /// earlier takes precedence over TC.
        /// </summary>
        private T GetService<T, TC>() where T : class 
            where TC :class,new()
        {
            if (!GlobalInsance.Default.ObjectFactory.HasObjectCreator(typeof(T)))
            {
                GlobalInsance.Default.ObjectFactory.SetObjectCreator<T, TC>();

            }
            return GlobalInsance.Default.ObjectFactory.GetObject<T>(true);

        }
        private void SetService<T>(T Object) where T: class
        {
            // Stores the object in the factory under key T, the same key the matching getter asks
            // for.
            GlobalInsance.Default.ObjectFactory.SetObject<T>(Object);
        }

        #region IPlatformServices Members

        public IWindowsRegistryService WindowsRegistry
        {
            get
            {
                return GetService<IWindowsRegistryService, WindowsRegistryService>();
            }
            set
            {
                SetService<IWindowsRegistryService>(value);
            }
        }
        public IGacService Gac
        {
            get
            {
                return GetService<IGacService, GacService>();
            }
            set
            {
                SetService<IGacService>(value);
            }
        }
        public IFileServices_Deprecated File
        {
            get
            {
                return GetService<IFileServices_Deprecated, FileServices>();
            }
            set
            {
                SetService<IFileServices_Deprecated>(value);
            }
        }
        #endregion
    }
}
