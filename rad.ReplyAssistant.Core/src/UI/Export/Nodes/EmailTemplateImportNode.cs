using System;
using rad.ReplyAssistant.Core.PublicApi.Export;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Represents an email template within the import tree view.
    /// </summary>
    public class EmailTemplateImportNode : ImportNode
    {
        #region Fields

        /// <summary>
        /// Holds the deserialized template; Variants is an empty list if the file had none.
        /// </summary>
        private readonly EmailTemplate _emailTemplate;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        /// <param name="emailTemplate">Email template represented by this node.</param>
        public EmailTemplateImportNode(EmailTemplate emailTemplate)
        {
            _emailTemplate = emailTemplate;
        }

        #endregion

        #region Public Properties

        public override Uri IconUri
        {
            get
            {
                // An icon name from the imported file becomes a resource URI only when IsValidIcon
                // accepts it; otherwise null.
                if (IconHelper.IsValidIcon(_emailTemplate.Icon))
                    return IconHelper.GetResourceUri(_emailTemplate.Icon);

                return null;
            }
        }

        public override string Title
        {
            get { return _emailTemplate.Title; }
        }

        public EmailTemplate EmailTemplate
        {
            get { return _emailTemplate; }
        }

        #endregion
    }
}
