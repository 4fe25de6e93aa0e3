/*
 * Base NVelocity directive that looks up a TemplateApi in the render context during Init and
 * forwards Init and Render to the overridable InitCore and RenderCore only while that API exists
 * and DirectivesDisabled is false. Init must run first, since it sets the field that Render,
 * TemplateApi and MailItem read. Without a usable API both steps do nothing and Render reports
 * success.
 */
using Licensing;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Directive;
using NVelocity.Runtime.Parser.Node;
using System;
using System.IO;

namespace rad.ReplyAssistant.Core.PublicApi.Templating.Directives
{
    public class TemplateDirective : Directive {
        TemplateApi _templateApi;

        public TemplateDirective()
            : base() {
        }

        protected TemplateApi TemplateApi
        {
            get { return _templateApi; }
        }

        /// <summary>
        /// The mail the directives change: the one of the template API in the context.
        /// </summary>
        protected Microsoft.Office.Interop.Outlook.MailItem MailItem
        {
            get { return _templateApi.MailItem; }
        }

        public override void Init(IRuntimeServices rs, IInternalContextAdapter context, INode node) {
            base.Init(rs, context, node);

            // The as cast leaves _templateApi null for a missing entry or one of another type
            // instead of throwing.
            _templateApi = ((IContext)context).Get(StringTable.ReadString(7528)) as TemplateApi;

            if (_templateApi == null ||
                _templateApi.DirectivesDisabled)
                return;

            InitCore(rs, context, node);
        }

        public override bool Render(IInternalContextAdapter context, TextWriter writer, INode node) {
            if (_templateApi == null || _templateApi.DirectivesDisabled)
                return true;

            return RenderCore(context, writer, node);
        }

        protected virtual void InitCore(IRuntimeServices rs, IInternalContextAdapter context, INode node) {
        }

        protected virtual bool RenderCore(IInternalContextAdapter context, TextWriter writer, INode node) {
            return true;
        }

        public override string Name {
            get { return StringTable.ReadString(7535); }
            // The name is fixed; assigning it always throws.
            set { throw new NotSupportedException(); }
        }

        public override DirectiveType Type {
            get { return DirectiveType.LINE; }
        }
    }
}
