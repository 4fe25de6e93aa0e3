/*
 * Defines the template directive named "ChangeSubject". It replaces the mail item's subject with
 * the text of its single argument.
 */
using Microsoft.Office.Interop.Outlook;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Directive;
using NVelocity.Runtime.Parser.Node;
using System.IO;

namespace rad.ReplyAssistant.Core.PublicApi.Templating.Directives
{
	public class ChangeSubjectDirective : TemplateDirective
	{
		public override string Name
		{
			get
			{
				return "ChangeSubject";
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
			// The result is true only with exactly one argument and a mail item present; otherwise
			// the subject is left unchanged and false is returned.
			if (node.ChildrenCount == 1)
			{
				object argument = node.GetChild(0).Value(context);
				if (base.MailItem != null)
				{
					// A null argument clears the subject to an empty string.
					MailItem.Subject = ((argument != null) ? argument.ToString() : "");
					return true;
				}
			}
			return false;
		}
	}
}
