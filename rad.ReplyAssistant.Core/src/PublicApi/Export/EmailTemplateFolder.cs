using System.Collections.Generic;
using System.Runtime.Serialization;

namespace rad.ReplyAssistant.Core.PublicApi.Export
{
    /// <summary>
    ///   Class used during serialization and deserialization of email template folders.
    /// </summary>
    [DataContract(
        Name = "Folder",
        Namespace = "http://schemas.example/ReplyAssistant/Export/V1")]
    public class EmailTemplateFolder
    {
        #region Fields

        /// <summary>
        /// Order fixes the element order: Title, Icon, Position, ChildFolders, Templates. Renaming
        /// a member or changing its Order or the contract namespace changes how older export files
        /// are read.
        /// </summary>
        private string _icon;
        private int _position;
        private string _title;
        /// <summary>
        /// Folders nest through ChildFolders with no depth limit here, and the whole tree is
        /// serialized recursively.
        /// </summary>
        private List<EmailTemplateFolder> _childFolders;
        private List<EmailTemplate> _templates;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        public EmailTemplateFolder()
        {
            // DataContractSerializer skips this constructor; OnDeserialized gives imported folders
            // lists for ChildFolders and Templates when the file omits them.
            ChildFolders = new List<EmailTemplateFolder>();
            Templates = new List<EmailTemplate>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (ChildFolders == null)
                ChildFolders = new List<EmailTemplateFolder>();
            if (Templates == null)
                Templates = new List<EmailTemplate>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Returns the icon name.
        /// </summary>
        [DataMember(Name = "Icon", Order = 1)]
        public string Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        /// <summary>
        ///   Returns the position of the folder.
        /// </summary>
        [DataMember(Name = "Position", Order = 2)]
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        ///   Returns the title of the folder.
        /// </summary>
        [DataMember(Name = "Title", Order = 0)]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [DataMember(Name = "ChildFolders", Order = 3)]
        public List<EmailTemplateFolder> ChildFolders
        {
            get { return _childFolders; }
            set { _childFolders = value; }
        }

        [DataMember(Name = "Templates", Order = 4)]
        public List<EmailTemplate> Templates
        {
            get { return _templates; }
            set { _templates = value; }
        }

        #endregion
    }
}
