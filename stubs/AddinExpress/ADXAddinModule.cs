// Stand-in for Add-in Express: the add-in module, its events and error path, written from the calls
// in AddinModule.xaml.cs and the core. The host side (a host example, tests) sets HostApplication and
// HostMajorVersion and calls the Raise* methods where Outlook and Add-in Express would.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);

    [Flags]
    public enum ADXOfficeHostApp
    {
        ohaOutlook = 4,
    }

    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            ADXError = error;
        }

        public Exception ADXError { get; }

        public bool Handled { get; set; }
    }

    /// <summary>An exception thrown by an add-in's own handler, wrapped before it reaches OnError.</summary>
    public class ADXExternalException : Exception
    {
        public ADXExternalException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ADXAddinModule : Component
    {
        private const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";
        private static readonly ConditionalWeakTable<object, object> windowHandles = new ConditionalWeakTable<object, object>();
        private static long lastWindowHandle;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        /// <summary>The module created last in this application domain.</summary>
        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>The host's Application object; set by the host side.</summary>
        public object HostApplication { get; set; }

        /// <summary>The host's major version (12, 14, 16, ...); set by the host side.</summary>
        public int HostMajorVersion { get; set; }

        public string AddinName { get; set; }
        public string Description { get; set; }
        public bool HandleShortcuts { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;
        public event ADXError_EventHandler OnError;

        public virtual IContainer GetContainer()
        {
            return Container;
        }

        /// <summary>The stand-in puts no controls into a host's UI, so there is nothing to remove.</summary>
        public virtual void UninstallControls()
        {
        }

        /// <summary>
        /// The window handle of an explorer or inspector: a WinForms window's Handle, a COM window's
        /// IOleWindow handle, or else a handle issued once per window object and kept for its lifetime.
        /// </summary>
        public IntPtr GetOutlookWindowHandle(object window)
        {
            if (window == null)
                return IntPtr.Zero;
            if (window is System.Windows.Forms.IWin32Window win32Window)
                return win32Window.Handle;
            if (Marshal.IsComObject(window) && window is IOleWindow oleWindow)
                return oleWindow.GetWindow();
            return (IntPtr)windowHandles.GetValue(window, _ => (IntPtr)System.Threading.Interlocked.Increment(ref lastWindowHandle));
        }

        /// <summary>Registers the add-in with Outlook: the Addins key under HKCU, or HKLM for all users.</summary>
        public static void ADXRegister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            using (var key = (module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(AddinsKey + GetProgId(t)))
            {
                key.SetValue("FriendlyName", module.AddinName ?? t.Name);
                key.SetValue("Description", module.Description ?? string.Empty);
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }
        }

        public static void ADXUnregister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            {
                module.UninstallControls();
                (module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser).DeleteSubKeyTree(AddinsKey + GetProgId(t), false);
            }
        }

        private static string GetProgId(Type t)
        {
            var attributes = t.GetCustomAttributes(typeof(ProgIdAttribute), false);
            return attributes.Length > 0 ? ((ProgIdAttribute)attributes[0]).Value : t.FullName;
        }

        #region Host side

        public void RaiseAddinInitialize()
        {
            Invoke(this, () => AddinInitialize?.Invoke(this, EventArgs.Empty));
        }

        public void RaiseAddinStartupComplete()
        {
            Invoke(this, () => AddinStartupComplete?.Invoke(this, EventArgs.Empty));
        }

        public void RaiseAddinBeginShutdown()
        {
            Invoke(this, () => AddinBeginShutdown?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Raises OnError; returns whether a handler marked the error handled.</summary>
        public bool RaiseError(Exception error)
        {
            var e = new ADXErrorEventArgs(error);
            OnError?.Invoke(e);
            return e.Handled;
        }

        /// <summary>
        /// Runs an add-in handler. An exception it throws is wrapped in ADXExternalException and
        /// passed to the module's OnError; if no handler marks it handled, the wrapper is thrown,
        /// and if the handler throws, both exceptions are thrown together.
        /// </summary>
        internal static void Invoke(ADXAddinModule module, Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                var error = new ADXExternalException(ex.Message, ex);
                module = module ?? CurrentInstance;
                bool handled;
                try
                {
                    handled = module != null && module.RaiseError(error);
                }
                catch (Exception handlerError)
                {
                    // The error handler failed too: the host sees both, the original first.
                    throw new AggregateException(ex, handlerError);
                }
                if (!handled)
                    throw error;
            }
        }

        #endregion

        [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleWindow
        {
            IntPtr GetWindow();
            void ContextSensitiveHelp(bool fEnterMode);
        }
    }
}
