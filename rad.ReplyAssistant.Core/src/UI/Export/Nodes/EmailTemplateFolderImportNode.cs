using System;
using rad.ReplyAssistant.Core.PublicApi.Export;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Represents an email template folder within the import tree view.
    /// </summary>
    public class EmailTemplateFolderImportNode : ImportNode
    {
        #region Fields

        /// <summary>
        /// Holds the folder as read from the export file; its ChildFolders and Templates are
        /// empty lists when the file has none.
        /// </summary>
        private readonly EmailTemplateFolder _emailTemplateFolder;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        /// <param name="emailTemplateFolder">Email template folder represented by this node.</param>
        public EmailTemplateFolderImportNode(EmailTemplateFolder emailTemplateFolder)
        {
            _emailTemplateFolder = emailTemplateFolder;
        }

        #endregion

        #region Public Properties

        public override Uri IconUri
        {
            get
            {
                // The icon name comes from the file, so IsValidIcon decides whether a URI is
                // built; otherwise null.
                if (IconHelper.IsValidIcon(_emailTemplateFolder.Icon))
                    return IconHelper.GetResourceUri(_emailTemplateFolder.Icon);

                return null;
            }
        }

        public override string Title
        {
            get { return _emailTemplateFolder.Title; }
        }

        public EmailTemplateFolder EmailTemplateFolder
        {
            get { return _emailTemplateFolder; }
        }

        #endregion
    }
}
