/*
 * Reacts to Outlook item events for one explorer window by overriding the Add-in Express
 * item-event handlers. Most overrides only write a trace line when trace logging is on and
 * otherwise do nothing. Reply and Forward do real work: a reply records the original mail's
 * EntryID against the reply's conversation index in MailItemTracker, and both Reply and Forward
 * may queue an InsertTemplateAction whose template id comes from settings. The four services are
 * injected through Unity [Dependency] properties and used without null checks, so the container
 * must fill them in before Reply or Forward can fire.
 */
using Unity;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using System;
using Microsoft.Office.Interop.Outlook;

namespace rad.ReplyAssistant.Core {
    public class ItemEvents : AddinExpress.MSO.ADXOutlookItemEvents {
        /// <summary>
        /// Static, so every ItemEvents instance writes to the same logger, named "AddIn".
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("AddIn");
        /// <summary>
        /// Set once in the constructor and only read back through ExplorerHandle; nothing else in
        /// this class uses it.
        /// </summary>
        private readonly IntPtr explorerHandle;

        /// <summary>
        /// The module goes to the base class and the handle is stored as given, with no check, so
        /// IntPtr.Zero is accepted.
        /// </summary>
        public ItemEvents(AddinExpress.MSO.ADXAddinModule module, IntPtr explorerHandle) : base(module) {
            this.explorerHandle = explorerHandle;
        }

        /// <summary>
        /// Explorer window handle.
        /// </summary>
        public IntPtr ExplorerHandle {
            get { return explorerHandle; }
        }

        /// <summary>
        /// Mail item tracker.
        /// </summary>
        [Dependency]
        public MailItemTracker MailItemTracker { get; set; }
        /// <summary>
        /// Email service.
        /// <seealso cref="EmailService"/>
        /// </summary>
        [Dependency]
        public EmailService EmailService { get; set; }
        /// <summary>
        /// Action queue.
        /// </summary>
        [Dependency]
        public ActionQueue ActionQueue { get; set; }
        /// <summary>
        /// Settings service.
        /// </summary>
        [Dependency]
        public ISettingsService SettingsService { get; set; }

        /// <summary>
        /// Each trace-only handler returns at once when trace logging is off, so with tracing
        /// disabled it has no effect at all.
        /// </summary>
        public override void ProcessAfterWrite() {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessAfterWrite fired");
        }

        public override void ProcessAttachmentAdd(object attachment) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessAttachmentAdd fired");
        }

        public override void ProcessAttachmentRead(object attachment) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessAttachmentRead fired");
        }

        public override void ProcessAttachmentRemove(object attachment) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessAttachmentRemove fired");
        }

        /// <summary>
        /// The cancel args are never touched in the trace-only handlers, so none of these events is
        /// ever cancelled here and Outlook goes ahead as usual.
        /// </summary>
        public override void ProcessBeforeAttachmentAdd(object attachment, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAttachmentAdd fired");
        }

        public override void ProcessBeforeAttachmentPreview(object attachment, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAttachmentPreview fired");
        }

        public override void ProcessBeforeAttachmentRead(object attachment, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAttachmentRead fired");
        }

        public override void ProcessBeforeAttachmentSave(object attachment, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAttachmentSave fired");
        }

        public override void ProcessBeforeAttachmentWriteToTempFile(object attachment, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAttachmentWriteToTempFile fired");
        }

        public override void ProcessBeforeAutoSave(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeAutoSave fired");
        }

        public override void ProcessBeforeCheckNames(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeCheckNames fired");
        }

        public override void ProcessBeforeDelete(object item, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeDelete fired");
        }

        public override void ProcessBeforeRead() {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessBeforeRead fired");
        }

        public override void ProcessClose(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessClose fired");
        }

        public override void ProcessCustomAction(object action, object response, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessCustomAction fired");
        }

        public override void ProcessCustomPropertyChange(string name) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessCustomPropertyChange fired");
        }

        public override void ProcessForward(object forward, AddinExpress.MSO.ADXCancelEventArgs e) {
            // Unlike the trace-only handlers, this does not return when tracing is off, because
            // the queueing below must run either way.
            if (Logger.IsTraceEnabled)
                Logger.Trace("AddinExpress.MSO: ProcessForward fired");

            // The check makes a pending, still-unused template action win over a new one, so a
            // forward that follows an earlier reply or forward adds nothing while that action is
            // still queued.
            if (!ActionQueue.ExistsAction<InsertTemplateAction>()) { // If the queue is not empty, don't overwrite its activeid, the active id has to correspond to the first Action object.
                // Update ActiveId in Action Queue
                if (Logger.IsTraceEnabled) Logger.Trace("Setting actionqueue activeid");
                // This reads the Forward setting, not the Reply one. A setting with no value
                // leaves the nullable empty, and then nothing is queued.
                var emailTemplateId = SettingsService.GetSettingValue<long?>(Constants.Settings.Persistent.Forward);
                if (emailTemplateId.HasValue) {
                    // The part that inserts templates takes it from the queue when the forward opens.
                    ActionQueue.Enqueue(new InsertTemplateAction(emailTemplateId.Value));
                }
            }
        }

        public override void ProcessOpen(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessOpen fired");
        }

        public override void ProcessPropertyChange(string name) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessPropertyChange fired");
        }

        public override void ProcessRead() {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessRead fired");
        }

        public override void ProcessReply(object response, AddinExpress.MSO.ADXCancelEventArgs e) {
            // Both locals start as null so that the null check below covers the case where either
            // cast fails.
            MailItem originalMail = null, replyMail = null;
            long? emailTemplateId = null;
            if (Logger.IsTraceEnabled)
                Logger.Trace("AddinExpress.MSO: ProcessReply fired");

            // ItemObj is the item whose events this instance handles. The 'as' cast gives null for
            // anything that is not a MailItem, and the same holds for the response on the next
            // line.
            originalMail = ItemObj as MailItem;
            replyMail = response as MailItem;
            // Both items must be mail items before tracking is stored. If either is null, only a
            // warning is logged and the method still goes on to the template queueing below.
            if (originalMail != null && replyMail != null) {
                if (Logger.IsTraceEnabled)
                    Logger.Trace("Storing EntryID: {0} with conversation index {1}", originalMail.EntryID, replyMail.ConversationIndex);
                // The key is the original's EntryID and the value is the reply's
                // ConversationIndex, both read straight from the COM objects at this moment.
                MailItemTracker.AddReplyTracking(originalMail.EntryID, replyMail.ConversationIndex);
            } else if (Logger.IsWarnEnabled)
                Logger.Warn("ProcessReply: original or reply email null. Skipping store operation.");
            // Only the Reply setting is read here, and only while no InsertTemplateAction is
            // queued. If the setting has no value, nothing is queued.
            if (!ActionQueue.ExistsAction<InsertTemplateAction>()) { // If the queue is not empty, don't overwrite its activeid, the active id has to correspond to the first Action object.
                // Update ActiveId in Action Queue
                if (Logger.IsTraceEnabled) Logger.Trace("Setting actionqueue activeid");
                emailTemplateId = SettingsService.GetSettingValue<long?>(Constants.Settings.Persistent.Reply);
                if (emailTemplateId.HasValue) {
                    // This runs only when no InsertTemplateAction was queued and the Reply setting
                    // has a value. For example, with the setting at 42 and an empty queue, an
                    // InsertTemplateAction for 42 is queued.
                    ActionQueue.Enqueue(new InsertTemplateAction(emailTemplateId.Value));
                }
            }
        }

        /// <summary>
        /// Reply All only traces: it neither stores reply tracking nor queues a template, unlike
        /// Reply.
        /// </summary>
        public override void ProcessReplyAll(object response, AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessReplyAll fired");
        }
        
        /// <summary>
        /// Sending is never cancelled or changed here. With tracing off, the early return leaves
        /// the event fully alone.
        /// </summary>
        public override void ProcessSend(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            
            Logger.Trace("AddinExpress.MSO: ProcessSend fired");
        }

        /// <summary>
        /// Unload does nothing beyond tracing, so this class frees no resources when the item
        /// unloads.
        /// </summary>
        public override void ProcessUnload() {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessUnload fired");
        }

        public override void ProcessWrite(AddinExpress.MSO.ADXCancelEventArgs e) {
            if (!Logger.IsTraceEnabled) return;
            Logger.Trace("AddinExpress.MSO: ProcessWrite fired");
        }
    }
}
