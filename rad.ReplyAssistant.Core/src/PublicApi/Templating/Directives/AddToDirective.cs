/*
 * Defines the template directive named "AddTo". It adds the text of its single argument as a
 * recipient on the base class's mail item. Both COM objects it obtains are released afterwards.
 */
using Microsoft.Office.Interop.Outlook;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Directive;
using NVelocity.Runtime.Parser.Node;
using System.IO;
using System.Runtime.InteropServices;
using Recipient = global::Microsoft.Office.Interop.Outlook.Recipient;
using Recipients = global::Microsoft.Office.Interop.Outlook.Recipients;

namespace rad.ReplyAssistant.Core.PublicApi.Templating.Directives
{
	public class AddToDirective : TemplateDirective
	{
		public override string Name
		{
			get
			{
				return "AddTo";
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
			// Any argument count other than one returns false.
			if (node.ChildrenCount != 1)
			{
				return false;
			}
			object argument = node.GetChild(0).Value(context);
			Recipients recipients = null;
			Recipient recipient = null;
			bool result;
			try
			{
				// With no mail item, nothing is added, but the result is still true.
				if (base.MailItem != null)
				{
					recipients = MailItem.Recipients;
					// A null argument becomes an empty string, so Add is still called.
					recipient = recipients.Add((argument != null) ? argument.ToString() : "");
				}
				result = true;
			}
			finally
			{
				// This runs in the finally block so the COM references are freed even when Add
				// throws.
				if (recipient != null)
				{
					Marshal.ReleaseComObject(recipient);
				}
				if (recipients != null)
				{
					Marshal.ReleaseComObject(recipients);
				}
			}
			return result;
		}
	}
}
