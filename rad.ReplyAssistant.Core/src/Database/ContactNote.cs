namespace rad.ReplyAssistant.Core.Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// With no Name given, LINQ to SQL maps this to a table named after the class.
    /// </summary>
    [Table]
    public class ContactNote : Entity
    {
        /// <summary>
        /// Each column names its backing field as Storage, so LINQ to SQL loads values straight
        /// into the fields without raising change notifications.
        /// </summary>
        private long id;

        /// <summary>
        ///   Backing variable for <see cref = "ContactEmailAddress" /> property.
        /// </summary>
        private string contactEmailAddress;

        /// <summary>
        ///   Backing variable for <see cref = "Note" /> property.
        /// </summary>
        private string note;

        /// <summary>
        ///   Backing variable for <see cref = "Version" /> property.
        /// </summary>
        private Binary version;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "ContactNote" /> class.
        /// </summary>
        public ContactNote()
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

            // The database assigns the value on insert, and AutoSync.OnInsert copies it back after
            // SubmitChanges.
            set
            {
                // A change is raised only when the value differs, so assigning an equal value
                // leaves HasChanges unchanged.
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        ///   Gets or sets the email address of the contact.
        /// </summary>
        /// <value>The email address of the contact.</value>
        [Column(DbType = "NVarChar(4000) NOT NULL", Storage = "contactEmailAddress", CanBeNull = false)]
        public string ContactEmailAddress
        {
            get
            {
                return this.contactEmailAddress;
            }

            // The column is NOT NULL, so saving a null address fails.
            set
            {
                if (this.contactEmailAddress != value)
                {
                    this.contactEmailAddress = value;
                    this.OnPropertyChanged("ContactEmailAddress");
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
            // A rowversion column marked IsVersion lets LINQ to SQL detect concurrent edits on
            // update and delete. AutoSync.Always refreshes the value after every insert and
            // update.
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
