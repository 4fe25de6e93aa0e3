namespace rad.ReplyAssistant.Core.PublicApi.Export
{
    #region Using Directives

    using System.Runtime.Serialization;

    #endregion

    /// <summary>
    /// Represents an export.
    /// </summary>
    [DataContract( Namespace = "http://schemas.example/ReplyAssistant/Export/V1", Name = "Export")]
    [KnownType( typeof (EmailTemplateFolder))]
    [KnownType( typeof (EmailTemplate))]
    public class Export
    {
        /// <summary>
        /// The contract namespace and the names "Export" and "RootFolder" fix the file format, and
        /// renaming any of them stops existing exports from reading. The namespace is the one
        /// ExportManager checks at the root, shared by every contract of the export. A file without
        /// RootFolder yields null here.
        /// </summary>
        private EmailTemplateFolder _rootFolder;

        #region Properties

        /// <summary>
        /// Gets or sets the root folder.
        /// </summary>
        /// <value>The root folder.</value>
        [DataMember( Name = "RootFolder")]
        public EmailTemplateFolder RootFolder
        {
            get { return _rootFolder; }
            set { _rootFolder = value; }
        }

        #endregion
    }
}
