// Stand-in for Add-in Express: Outlook application events, item events and keyboard shortcuts. The
// host side fires them with the Raise*/Perform* methods.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AddinExpress.MSO
{
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlExplorerInlineResponseEx_EventHandler(object sender, object itemObject, object sourceObject);
    public delegate void ADXOlExplorerInlineResponseCloseEx_EventHandler(object sender, object sourceObject);
    public delegate void ADXAction_EventHandler(object sender);

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler Quit;
        public event ADXOlExplorer_EventHandler ExplorerActivate;
        public event ADXOlExplorer_EventHandler ExplorerClose;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlExplorerInlineResponseEx_EventHandler ExplorerInlineResponseEx;
        public event ADXOlExplorerInlineResponseCloseEx_EventHandler ExplorerInlineResponseCloseEx;

        #region Host side

        public void RaiseExplorerActivate(object explorer)
        {
            ADXAddinModule.Invoke(null, () => ExplorerActivate?.Invoke(this, explorer));
        }

        public void RaiseExplorerSelectionChange(object explorer)
        {
            ADXAddinModule.Invoke(null, () => ExplorerSelectionChange?.Invoke(this, explorer));
        }

        #endregion
    }

    public class ADXKeyboardShortcut : Component
    {
        public ADXKeyboardShortcut(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>For example "Ctrl+SPACE".</summary>
        public string ShortcutText { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXAction_EventHandler Action;

        /// <summary>
        /// Host side: the user presses the shortcut. It reaches the add-in only if the current
        /// module handles shortcuts; returns whether Action was raised.
        /// </summary>
        public bool PerformAction()
        {
            var module = ADXAddinModule.CurrentInstance;
            if (module == null || !module.HandleShortcuts)
                return false;
            ADXAddinModule.Invoke(module, () => Action?.Invoke(this));
            return true;
        }
    }

    /// <summary>
    /// Receives the events of one Outlook item. ConnectTo attaches it to an item; the host side
    /// fires the item's events with the Raise* methods, which reach the Process* overrides only
    /// while connected.
    /// </summary>
    public abstract class ADXOutlookItemEvents
    {
        private readonly ADXAddinModule module;
        private bool releaseItemOnDisconnect;

        protected ADXOutlookItemEvents(ADXAddinModule module)
        {
            this.module = module;
        }

        /// <summary>The connected item, or null.</summary>
        public object ItemObj { get; private set; }

        public bool IsConnected
        {
            get { return ItemObj != null; }
        }

        /// <summary>
        /// Attaches to item, dropping any earlier connection. With releaseItemOnDisconnect the
        /// events object takes over the caller's COM reference and releases it in RemoveConnection.
        /// </summary>
        public bool ConnectTo(object item, bool releaseItemOnDisconnect)
        {
            RemoveConnection();
            ItemObj = item;
            this.releaseItemOnDisconnect = releaseItemOnDisconnect;
            return IsConnected;
        }

        public void RemoveConnection()
        {
            var item = ItemObj;
            ItemObj = null;
            if (item != null && releaseItemOnDisconnect && Marshal.IsComObject(item))
                Marshal.ReleaseComObject(item);
        }

        public abstract void ProcessAfterWrite();
        public abstract void ProcessAttachmentAdd(object attachment);
        public abstract void ProcessAttachmentRead(object attachment);
        public abstract void ProcessAttachmentRemove(object attachment);
        public abstract void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAutoSave(ADXCancelEventArgs e);
        public abstract void ProcessBeforeCheckNames(ADXCancelEventArgs e);
        public abstract void ProcessBeforeDelete(object item, ADXCancelEventArgs e);
        public abstract void ProcessBeforeRead();
        public abstract void ProcessClose(ADXCancelEventArgs e);
        public abstract void ProcessCustomAction(object action, object response, ADXCancelEventArgs e);
        public abstract void ProcessCustomPropertyChange(string name);
        public abstract void ProcessForward(object forward, ADXCancelEventArgs e);
        public abstract void ProcessOpen(ADXCancelEventArgs e);
        public abstract void ProcessPropertyChange(string name);
        public abstract void ProcessRead();
        public abstract void ProcessReply(object response, ADXCancelEventArgs e);
        public abstract void ProcessReplyAll(object response, ADXCancelEventArgs e);
        public abstract void ProcessSend(ADXCancelEventArgs e);
        public abstract void ProcessUnload();
        public abstract void ProcessWrite(ADXCancelEventArgs e);

        #region Host side

        /// <summary>The connected item is replied to; response is the new reply. Returns whether it was cancelled.</summary>
        public bool RaiseReply(object response)
        {
            return Raise(e => ProcessReply(response, e));
        }

        private bool Raise(Action<ADXCancelEventArgs> process)
        {
            var e = new ADXCancelEventArgs();
            if (IsConnected)
                ADXAddinModule.Invoke(module, () => process(e));
            return e.Cancel;
        }

        #endregion
    }
}
