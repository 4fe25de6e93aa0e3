/*
 * Carries a template's numeric id as event data, fixed when constructed.
 */
#region

using System;

#endregion

namespace rad.ReplyAssistant.Core.UI
{
    public class TemplateEventArgs : EventArgs
    {
        public TemplateEventArgs(long templateId)
        {
            this.TemplateId = templateId;
        }

        public long TemplateId { get; private set; }
    }
}
