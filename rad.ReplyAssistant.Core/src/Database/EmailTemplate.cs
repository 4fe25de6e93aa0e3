/*
 * Maps one row of the EmailTemplate table for LINQ to SQL. The row holds a template's title,
 * shortcut text, icon, keywords, list position and usage figures, plus its links to a parent
 * EmailTemplateFolder and to its EmailTemplateVariant rows. Each column setter stores a new value
 * and calls NotifyPropertyChanged with the property name only when the value differs, so assigning
 * the same value again raises nothing. The Folder setter, the variant set's attach/detach
 * callbacks and the matching callbacks in EmailTemplateFolder keep both ends of each link in step.
 * ValidateOverride reports a blank title.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace rad.ReplyAssistant.Core.Database
{
    [global::System.Data.Linq.Mapping.TableAttribute()]
    public class EmailTemplate : Entity
    {
        /// <summary>
        /// Holds the parent folder object that Folder reads and writes, while _folderId holds the
        /// key value stored in the FolderId column.
        /// </summary>
        private EntityRef<EmailTemplateFolder> _folder;
        private long _folderId;
        private string _icon;
        private long _id;
        private Nullable<System.DateTime> _lastUsageTime;
        private int _position;
        private string _shortcutText;
        private string _suggestionKeywords;
        private string _title;
        private long _usages;
        private EntitySet<EmailTemplateVariant> _variants;
        private System.Data.Linq.Binary _version;

        public EmailTemplate()
        {
            // Starts with no folder attached, so Folder returns null until it is assigned or LINQ
            // to SQL fills it on load.
            this._folder = default(EntityRef<EmailTemplateFolder>);
            // The callbacks keep both ends linked. Adding a variant to EmailTemplateVariants sets its Template
            // to this template, and removing one sets Template to null.
            this._variants = new EntitySet<EmailTemplateVariant>(new Action<EmailTemplateVariant>(this.attach_Variants), new Action<EmailTemplateVariant>(this.detach_Variants));
        }
        /// <summary>
        /// Foreign key to EmailTemplateFolder.Id. Setting it directly changes only the key and
        /// leaves the Folder object as it is. Setting Folder updates this value too, but it writes
        /// the field, so no FolderId notification is raised.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_folderId", DbType="BigInt NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public long FolderId
        {
            get
            {
                return this._folderId;
            }
            set
            {
                if ((this._folderId != value))
                {
                    this._folderId = value;
                    this.NotifyPropertyChanged("FolderId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_icon", DbType="ntext NULL", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public string Icon
        {
            get
            {
                return this._icon;
            }
            set
            {
                if ((this._icon != value))
                {
                    this._icon = value;
                    this.NotifyPropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// Primary key generated by the IDENTITY column. A new template keeps its default 0 until
        /// it is inserted, and AutoSync.OnInsert then reads the generated value back into _id.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public long Id
        {
            get
            {
                return this._id;
            }
            set
            {
                if ((this._id != value))
                {
                    this._id = value;
                    this.NotifyPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// LINQ to SQL fills the value through the _lastUsageTime storage field when it loads the
        /// row; UpdateTemplateUsage sets it when the template is used.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_lastUsageTime", DbType="datetime NULL", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public Nullable<System.DateTime> LastUsageTime
        {
            get
            {
                return this._lastUsageTime;
            }
            set
            {
                if ((this._lastUsageTime != value))
                {
                    this._lastUsageTime = value;
                    this.NotifyPropertyChanged("LastUsageTime");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_position", DbType="Int NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public int Position
        {
            get
            {
                return this._position;
            }
            set
            {
                if ((this._position != value))
                {
                    this._position = value;
                    this.NotifyPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// Must fit the nvarchar(50) column, which holds at most 50 characters.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_shortcutText", DbType="nvarchar(50) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string ShortcutText
        {
            get
            {
                return this._shortcutText;
            }
            set
            {
                if ((this._shortcutText != value))
                {
                    this._shortcutText = value;
                    this.NotifyPropertyChanged("ShortcutText");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_suggestionKeywords", DbType="NText NOT NULL", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public string SuggestionKeywords
        {
            get
            {
                return this._suggestionKeywords;
            }
            set
            {
                if ((this._suggestionKeywords != value))
                {
                    this._suggestionKeywords = value;
                    this.NotifyPropertyChanged("SuggestionKeywords");
                }
            }
        }
        /// <summary>
        /// Must be non-blank to pass ValidateOverride and must fit in NVarChar(1000).
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_title", DbType="NVarChar(1000) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                if ((this._title != value))
                {
                    this._title = value;
                    this.NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Use count held as a 64-bit BigInt; this class only stores it and never changes it on its
        /// own.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_usages", DbType="BigInt NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public long Usages
        {
            get
            {
                return this._usages;
            }
            set
            {
                if ((this._usages != value))
                {
                    this._usages = value;
                    this.NotifyPropertyChanged("Usages");
                }
            }
        }

        /// <summary>
        /// Variants are matched where EmailTemplateVariant.EmailTemplateId equals this Id.
        /// DeleteRule NO ACTION means deleting a template does not cascade to its variants.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EmailTemplateVariant_EmailTemplate", Storage="_variants", ThisKey="Id", OtherKey="EmailTemplateId", DeleteRule="NO ACTION")]
        public EntitySet<EmailTemplateVariant> EmailTemplateVariants
        {
            get
            {
                return this._variants;
            }
            set
            {
                // Assign replaces the contents of the existing set rather than the set object. The
                // attach/detach callbacks from the constructor therefore stay wired and run for
                // the items removed and added.
                this._variants.Assign(value);
            }
        }

        /// <summary>
        /// Concurrency token: with IsVersion set, LINQ to SQL checks this rowversion on update and
        /// delete instead of the other columns, which all use UpdateCheck.Never. AutoSync.Always
        /// refreshes it after every insert and update.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_version", CanBeNull=true, AutoSync=AutoSync.Always, DbType="rowversion", IsDbGenerated=true, IsVersion=true, UpdateCheck=UpdateCheck.Never)]
        public System.Data.Linq.Binary Version
        {
            get
            {
                return this._version;
            }
            set
            {
                if ((this._version != value))
                {
                    this._version = value;
                    this.NotifyPropertyChanged("Version");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EmailTemplate_EmailTemplateFolder", Storage="_folder", ThisKey="FolderId", OtherKey="Id", IsForeignKey=true)]
        public EmailTemplateFolder Folder
        {
            get
            {
                return this._folder.Entity;
            }
            set
            {
                // The stored reference changes before the folder collections are touched, which
                // stops endless recursion. When Remove or Add calls detach_EmailTemplates or
                // attach_EmailTemplates and they set Folder again, the equality guard finds the
                // value already in place and returns. Example: moving a template from folder A to
                // B clears the reference and removes it from A.EmailTemplates (detach sets Folder
                // to null, a no-op). It then stores B and adds it to B.EmailTemplates (attach sets
                // Folder to B, also a no-op), then copies B.Id into _folderId.
                EmailTemplateFolder previousValue = this._folder.Entity;
                if ((this._folder.Entity != value))
                {
                    if ((previousValue != null))
                    {
                        this._folder.Entity = null;
                        previousValue.EmailTemplates.Remove(this);
                    }
                    this._folder.Entity = value;
                    if ((value != null))
                    {
                        value.EmailTemplates.Add(this);
                        // Copies the folder's Id as it is now; a folder not yet inserted still has
                        // Id 0 at this point.
                        this._folderId = value.Id;
                    }
                    else
                    {
                        // With no folder, the key falls back to 0, because the column is declared
                        // NOT NULL.
                        this._folderId = default(long);
                    }
                    this.NotifyPropertyChanged("Folder");
                }
            }
        }

        private void attach_Variants(EmailTemplateVariant entity)
        {
            entity.EmailTemplate = this;
        }

        private void detach_Variants(EmailTemplateVariant entity)
        {
            entity.EmailTemplate = null;
        }

        /// <summary>
        /// Only the title is checked here. A failure appends one error to the inherited
        /// ValidationErrors list under the property name Title.
        /// </summary>
        protected override void ValidateOverride()
        {
          // Null, empty and blank titles all fail this check.
          if (string.IsNullOrWhiteSpace(this._title))
            ValidationErrors.Add(new ValidationError(this, "Title", "Please enter a name for this template"));
        }
    }
}
