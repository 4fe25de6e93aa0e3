/*
 * Defines the template directive named "AddAttachment". It takes a file path as its single
 * argument and attaches that file to the mail item held by the base class. The attachment's
 * display name is the file's name. Both COM objects it obtains are released afterwards.
 */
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
			// mail.
			if (node.ChildrenCount != 1)
			{
				return false;
			}
			object argument = node.GetChild(0).Value(context);
			// A null argument counts as success, with nothing attached.
			if (argument == null)
			{
				return true;
			}
			string filePath = argument.ToString();
			Attachments attachments = null;
			Attachment attachment = null;
			bool result;
			try
			{
				// A path that does not exist on disk returns false rather than throwing.
				if (File.Exists(filePath))
				{
					attachments = MailItem.Attachments;
					string displayName = Path.GetFileName(filePath);
					attachment = attachments.Add(argument, OlAttachmentType.olByValue, 0, displayName);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				// The finally block runs even if Add throws, so both COM references are always
				// released, the attachment before its collection.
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
