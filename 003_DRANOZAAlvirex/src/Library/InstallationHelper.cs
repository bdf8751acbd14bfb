/*
 * Provides WindowWrapper, which exposes a raw window handle through IWin32Window so it can be
 * passed where WinForms expects an owner window, and SetDialogueParentInMSIExec, which looks up
 * running processes named msiexec and walks through them, catching and dropping any exception in
 * the lookup or in a single process's step.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System;
using System.Diagnostics;
using System.Linq;

namespace DRANOZA.Alvirex.Library
{
    class InstallationHelper
    {
        class WindowWrapper : IWin32Window
        {
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }

            private IntPtr _hwnd;
        }
        public static void SetDialogueParentInMSIExec(Form form)
        {
            #region MSIEXEC

            try
            {
                var msiExecs = Process.GetProcessesByName("msiexec").ToList();
                foreach (Process proc in msiExecs)
                {
                    try
                    {
                    }
                    catch
                    {
                    }
                }
            }
            catch { }
            #endregion
        }

    }
}
