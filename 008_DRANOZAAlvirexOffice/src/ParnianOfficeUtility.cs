/*
 * Provides Windows helpers for the office module. These include finding an installer window to
 * parent dialogs to, wrapping a raw window handle for WinForms, creating a font helper, and
 * checking, registering and unregistering the COM add-in. The constructor resolves the office
 * context once and keeps it. The registration methods use that context to learn whether Windows is
 * 64-bit, while the COM work goes through an IComRegisterationHelper resolved on each call.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Office.Helpers;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;
using DRANOZA.Alvirex.Library.Services;
using System.Windows.Forms;

#endregion

namespace DRANOZA.Alvirex.Office
{
    [ContextUtility]
    public class ParnianOfficeUtility : IContextUtility<IParnianOfficeContext>, IUtilityExtension
    {
        /// <summary>
        /// Set once by the constructor and read by both registration methods.
        /// </summary>
        IParnianOfficeContext context = null;
        public ParnianOfficeUtility()
        {
            context = GNLib20.Context.Resolve<IParnianOfficeContext>();
        }
        /// <summary>
        /// Returns the first msiexec process whose main window title contains the given text. The
        /// result is null when there is no match or when the process query throws.
        /// </summary>
        public WindowWrapper GetParentWrapperForMSIExecForms(string MSIDialogTitleIncludes = "Parnian")
        {
            WindowWrapper wnd = null;
            try
            {
                var process = Process.GetProcessesByName("msiexec")
                    .Where(i => i.MainWindowTitle != null && i.MainWindowTitle.Contains(MSIDialogTitleIncludes))
                    .FirstOrDefault();
    
                wnd = process == null ? null : new ParnianOfficeUtility.WindowWrapper(process.MainWindowHandle);
            }
            catch(Exception e)
            {
            }

            return wnd;
        }

        /// <summary>
        /// Adapts a raw window handle to IWin32Window so it can serve as a form's owner. It only
        /// stores the handle and never opens or releases it.
        /// </summary>
        public class WindowWrapper : IWin32Window
        {
            /// <summary>
            /// Creates new WindowWrapper
            /// </summary>
            /// <param name="handle">Handle to wrap</param>
            public WindowWrapper(nint handle)
            {
#pragma warning disable S1699 // Constructors should only call non-overridable methods
                _hwnd = handle;
#pragma warning restore S1699 // Constructors should only call non-overridable methods
            }
            /// <summary>
            /// Original ptr
            /// </summary>
            public nint Handle
            {
                get
                {
                    return _hwnd;
                }
            }

            private nint _hwnd;
        }

        /// <summary>
        /// Each call returns a new FontHelper.
        /// </summary>
        public IFontHelper GetFontHelper() => new FontHelper();
        /// <summary>
        /// Determines whether [is parnian comm addin registered].
        /// </summary>
        /// <param name="currentUser">if set to <c>true</c> [current user].</param>
        /// <returns>
        ///   <c>true</c> if [is parnian comm addin registered] [the specified current user]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsParnianComAddinRegistered(bool currentUser) 
            => GNLib20.Context.Resolve<IComRegisterationHelper>().IsComServerRegistered("Parnian.Connect", currentUser);

        /// <summary>
        /// Registers the parnian comm addin.
        /// </summary>
        /// <param name="currentUser">if set to <c>true</c> [current user].</param>
        /// <returns></returns>
        public bool RegisterParnianCommAddin(bool currentUser)
        {
            bool result = false;
            try
            {
                // Asks the domain utility service whether Windows is 64-bit, which decides whether
                // the 64-bit DLL is also registered.
                bool is64Operating = context.GetParnianContext().DomainServices.GetUtilityService().IsWindows64();
                var reg = GNLib20.Context.Resolve<IComRegisterationHelper>();
                var path = Path.GetDirectoryName(GetType().Assembly.Location);
                // The 32-bit DLL is always registered from the folder holding this assembly, with
                // the negation of currentUser passed to Register.
                result = reg.Register(Path.Combine(path, ParnianOfficeResources.Constants.AddinFileName32), !currentUser);

                // On 64-bit Windows the result is overwritten by the 64-bit registration. For
                // example, a 32-bit false followed by a 64-bit true returns true.
                if (is64Operating)
                {
                    result = reg.Register(Path.Combine(path, ParnianOfficeResources.Constants.AddinFileName64),
                        !currentUser);
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace, so any registration
                // exception reaches the caller.
                throw;
            }
            return result;
        }

        public bool UnRegisterParnianCommAddin(bool currentUser)
        {
            bool is64Operating = context.GetParnianContext().DomainServices.GetUtilityService().IsWindows64();
            var reg = GNLib20.Context.Resolve<IComRegisterationHelper>();
            // Results are joined with &&, so both DLLs must unregister for true. If the 32-bit
            // call returns false, the 64-bit unregister is skipped.
            var result = reg.Unregister(ParnianOfficeResources.Constants.AddinFileName32);
            if(is64Operating)
                result = result && reg.Unregister(ParnianOfficeResources.Constants.AddinFileName64);

            return result;

        }
    }
}
