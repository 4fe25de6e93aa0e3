using AddinExpress.OL;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Inspector;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Unity;

namespace zalnomex.ReplyAssistant.Addin
{
    /// <summary>
    /// The form Add-in Express creates in every mail inspector (MailInspectorFormsCollectionItem names
    /// it). It hosts the WPF pane MailInspectorForm and hands it the form and the inspector; the pane
    /// starts when the form is shown and ends when the form closes.
    /// </summary>
    public class MailInspectorFormWrapper : ADXOlForm
    {
        private readonly ElementHost elementHost;
        private MailInspectorForm mailInspectorForm;

        public MailInspectorFormWrapper()
        {
            elementHost = new ElementHost();
            elementHost.Dock = DockStyle.Fill;
            Controls.Add(elementHost);
            Load += MailInspectorFormWrapper_Load;
            FormClosed += MailInspectorFormWrapper_FormClosed;
        }

        /// <summary>
        /// The forms manager sets the inspector after construction, so the pane is made here. The
        /// container fills its services; the form and the inspector are handed over by hand.
        /// </summary>
        private void MailInspectorFormWrapper_Load(object sender, EventArgs e)
        {
            mailInspectorForm = DependencyManager.Container.Resolve<MailInspectorForm>();
            mailInspectorForm.Form = this;
            mailInspectorForm.OutlookInspector = InspectorObj as Microsoft.Office.Interop.Outlook.Inspector;
            elementHost.Child = mailInspectorForm;
            mailInspectorForm.Open();
        }

        private void MailInspectorFormWrapper_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A form closed before it was shown has no pane.
            if (mailInspectorForm != null)
            {
                mailInspectorForm.Close();
            }
        }
    }
}
