/*
 * Runs registered type callbacks over assembly types. RegisterTypeCallBack stores a callback in a
 * static list shared by every AssemblyWatcher instance and at once applies it to the types of all
 * assemblies already loaded in the current AppDomain. ProcessAssembly, to which
 * CurrentDomain_AssemblyLoad forwards each loaded assembly, applies every stored callback to that
 * assembly's types. A callback's Selector, when set, decides which types reach its Action.
 */
using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Extensions;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Misc.Implementations
{
    /// <summary>
    /// This class's job is watching assembly loading.
    /// and run certain callback routine.
    /// </summary>
    public class AssemblyWatcher :IAssemblyWatcher
    {
        static List<WatcherCallBack> callBacks = new List<WatcherCallBack>();

        static ILogger log = GNExtensions.GetLogger(typeof(AssemblyWatcher));

        /// <summary>
        /// Returns an empty array when GetTypes throws, for example when some types cannot be
        /// loaded, so such an assembly yields no callbacks instead of an exception.
        /// </summary>
        static Type[] TryLoadTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch
            {
                return new Type[0];
            }
            
        }
        public static void ProcessAssembly(System.Reflection.Assembly assembly)
        {
            // Only assemblies for which IsGNAssembly returns true are scanned; callbacks form the
            // outer loop, so each callback sees all types before the next one starts.
            if (assembly.IsGNAssembly())
            {
                // load Types
                Type[] types = TryLoadTypes(assembly);
                // go throughthem
                foreach(WatcherCallBack callback in callBacks)
                {
                    foreach(Type type  in types)
                    {
                        try
                        {
                            // A null Selector lets every type through; an exception from the
                            // selector or action is logged with the assembly and type name, and
                            // the loop moves on to the next type.
                            if (callback.Selector != null && !callback.Selector(type))
                                continue;
                            callback.Action(type);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("An error occured while trying to process assembly types. Error : {0}, Assembly : {1}, Type: {2}",
                                ex.Message,
                                assembly.FullName,
                                type.Name
                                );
                        }
                    }
                }
            }
        }
        static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {

            System.Reflection.Assembly loadedAssembly = args.LoadedAssembly;
            ProcessAssembly(loadedAssembly);
        }

        #region IAssemblyWatcher Members

        public WatcherCallBack RegisterTypeCallBack(FuncNet20<Type, bool> selector, Action<Type> action)
        {
            WatcherCallBack callback=new WatcherCallBack() { Selector = selector, Action = action };

            callBacks.Add(callback);

            // go throughthem
            foreach (System.Reflection.Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Unlike ProcessAssembly, this pass does not check IsGNAssembly, skips a null
                // action, and lets exceptions from the selector or action reach the caller, after
                // the callback has already been added to the list.
                foreach (Type type in ass.TryGetTypes())
                {
                    if (selector==null || selector(type))
                        if (action != null)
                            action(type);
                }
            }
            return callback;
        }

        #endregion
        #region IAssemblyWatcher

        public bool IsInteractiveConfigurationType(Type type)
        {
            return typeof(IContextConfiguration).IsAssignableFromEx(type);
        }

        #endregion


    }
}
