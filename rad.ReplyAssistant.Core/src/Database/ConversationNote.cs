namespace rad.ReplyAssistant.Core.Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// A note kept for one conversation. With no Name given, LINQ to SQL maps this to a table
    /// named after the class.
    /// </summary>
    [Table]
    public class ConversationNote : Entity
    {
        /// <summary>
        ///   Backing variable for <see cref = "Id" /> property.
        /// </summary>
        private long id;

        /// <summary>
        ///   Backing variable for <see cref = "ConversationId" /> property.
        /// </summary>
        private string conversationId;

        /// <summary>
        ///   Backing variable for <see cref = "Note" /> property.
        /// </summary>
        private string note;

        /// <summary>
        ///   Backing variable for <see cref = "Version" /> property.
        /// </summary>
        private Binary version;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "ConversationNote" /> class.
        /// </summary>
        public ConversationNote()
        {
        }

        /// <summary>
        ///   Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [Column(IsPrimaryKey = true, DbType = "BigInt NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert, 
            IsDbGenerated = true, Storage = "id", UpdateCheck = UpdateCheck.Never)]
        public long Id
        {
            get
            {
                return this.id;
            }

            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        ///   Gets or sets the id of the conversation the note belongs to.
        /// </summary>
        /// <value>The conversation id.</value>
        [Column(DbType = "NVarChar(4000) NOT NULL", Storage = "conversationId", CanBeNull = false)]
        public string ConversationId
        {
            get
            {
                return this.conversationId;
            }

            set
            {
                if (this.conversationId != value)
                {
                    this.conversationId = value;
                    this.OnPropertyChanged("ConversationId");
                }
            }
        }

        /// <summary>
        ///   Gets or sets the note.
        /// </summary>
        /// <value>The note.</value>
        [Column(DbType = "ntext NULL", Storage = "note", CanBeNull = true)]
        public string Note
        {
            get
            {
                return this.note;
            }

            set
            {
                if (this.note != value)
                {
                    this.note = value;
                    this.OnPropertyChanged("Note");
                }
            }
        }

        /// <summary>
        ///   Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        [Column(UpdateCheck = UpdateCheck.Never, Storage = "version", CanBeNull = true, 
            DbType = "rowversion", IsDbGenerated = true, IsVersion = true, AutoSync = AutoSync.Always)]
        public Binary Version
        {
            get
            {
                return this.version;
            }

            set
            {
                if (this.version != value)
                {
                    this.version = value;
                    this.OnPropertyChanged("Version");
                }
            }
        }
    }
}
