using Microsoft.Office.Interop.Outlook;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Directive;
using NVelocity.Runtime.Parser.Node;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Attachment = global::Microsoft.Office.Interop.Outlook.Attachment;
using Attachments = global::Microsoft.Office.Interop.Outlook.Attachments;
using _MailItem = global::Microsoft.Office.Interop.Outlook._MailItem;

namespace rad.ReplyAssistant.Core.PublicApi.Templating.Directives
{
	public class AddAttachmentDirective : TemplateDirective
	{
		public override string Name
		{
			get
			{
				return "AddAttachment";
			}
		}

		public override bool AcceptParams
		{
			get
			{
				return true;
			}
		}

		public override DirectiveType Type
		{
			get
			{
				return DirectiveType.LINE;
			}
		}

		protected override void InitCore(IRuntimeServices rs, IInternalContextAdapter context, INode node)
		{
		}

		protected override bool RenderCore(IInternalContextAdapter context, TextWriter writer, INode node)
		{
			// Exactly one argument is required; any other count returns false without touching the
			// message.
			if (node.ChildrenCount != 1)
			{
				return false;
			}
			object obj = node.GetChild(0).Value(context);
			// A null argument means nothing to attach and still counts as success.
			if (obj == null)
			{
				return true;
			}
			string text = obj.ToString();
			Attachments attachments = null;
			Attachment attachment = null;
			bool result;
			try
			{
				// A path that does not exist returns false and adds nothing.
				if (File.Exists(text))
				{
					attachments = ((_MailItem)base.MailItem).Attachments;
					// Shows only the file name, e.g. C:\docs\a.pdf is listed as a.pdf.
					string displayName = Path.GetFileName(text);
					attachment = attachments.Add(obj, OlAttachmentType.olByValue, 0, displayName);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				// Both COM objects are released even if Add throws.
				if (attachment != null)
				{
					Marshal.ReleaseComObject(attachment);
				}
				if (attachments != null)
				{
					Marshal.ReleaseComObject(attachments);
				}
			}
			return result;
		}
	}
}
