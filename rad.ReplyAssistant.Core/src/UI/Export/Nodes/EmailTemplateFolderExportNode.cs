using System;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Represents an email template folder within the export tree view.
    /// </summary>
    public class EmailTemplateFolderExportNode : ExportNode
    {
        #region Fields

        /// <summary>
        /// The folder is held for the node's lifetime; Title and IconUri read it again on each
        /// call, without raising PropertyChanged.
        /// </summary>
        private readonly Database.EmailTemplateFolder _emailTemplateFolder;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        /// <param name="emailTemplateFolder">Email template folder represented by this node.</param>
        public EmailTemplateFolderExportNode(Database.EmailTemplateFolder emailTemplateFolder)
        {
            _emailTemplateFolder = emailTemplateFolder;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Returns the represented email template folder.
        /// </summary>
        public Database.EmailTemplateFolder EmailTemplateFolder
        {
            get { return _emailTemplateFolder; }
        }

        /// <summary>
        ///   Returns the icon or <c>null</c> if no (valid) icon is given.
        /// </summary>
        public override Uri IconUri
        {
            get
            {
                // Only an icon that passes IsValidIcon is turned into a resource URI; otherwise
                // the node has no icon and null is returned.
                if (IconHelper.IsValidIcon(_emailTemplateFolder.Icon))
                    return IconHelper.GetResourceUri(_emailTemplateFolder.Icon);

                return null;
            }
        }

        /// <summary>
        ///   Returns the title of the represented email template folder.
        /// </summary>
        public override string Title
        {
            get { return _emailTemplateFolder.Title; }
        }

        #endregion
    }
}
