using System;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Represents an email template within the export tree view.
    /// </summary>
    public class EmailTemplateExportNode : ExportNode
    {
        #region Fields

        /// <summary>
        /// Title and IconUri read the represented template on every call, so they reflect later
        /// edits to it, but no PropertyChanged is raised for them.
        /// </summary>
        private readonly Database.EmailTemplate _emailTemplate;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        /// <param name="emailTemplate">Email template represented by this node.</param>
        public EmailTemplateExportNode(Database.EmailTemplate emailTemplate)
        {
            _emailTemplate = emailTemplate;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Returns the represented email template.
        /// </summary>
        public Database.EmailTemplate EmailTemplate
        {
            get { return _emailTemplate; }
        }

        /// <summary>
        ///   Returns the icon or <c>null</c> if no (valid) icon is given.
        /// </summary>
        public override Uri IconUri
        {
            get
            {
                // GetResourceUri is reached only for icons that pass IsValidIcon; any other value
                // gives null.
                if (IconHelper.IsValidIcon(_emailTemplate.Icon))
                    return IconHelper.GetResourceUri(_emailTemplate.Icon);

                return null;
            }
        }

        /// <summary>
        ///   Returns the title of the represented email template.
        /// </summary>
        public override string Title
        {
            get { return _emailTemplate.Title; }
        }

        #endregion
    }
}
