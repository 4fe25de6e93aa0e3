/*
 * Maps the EmailTemplateFolder table for LINQ to SQL as a tree of folders. Each folder may point
 * to a parent through the nullable ParentFolderId and keeps its child folders and its templates in
 * two EntitySets. The ParentFolder setter and the attach/detach callbacks on both sets update each
 * link from both ends, and EmailTemplate's Folder setter plays the same part for templates. Column
 * setters store a value and call NotifyPropertyChanged only when it changes.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace rad.ReplyAssistant.Core.Database
{
    [global::System.Data.Linq.Mapping.TableAttribute()]
    public class EmailTemplateFolder : Entity
    {
        private EntitySet<EmailTemplateFolder> _childFolders;
        private EntitySet<EmailTemplate> _emailTemplates;
        private long _id;
        private bool _isExpanded;
        private EntityRef<EmailTemplateFolder> _parentFolder;
        private Nullable<long> _parentFolderId;
        private int _position;
        private string _title;
        private System.Data.Linq.Binary _version;
        private string _icon;

        public EmailTemplateFolder()
        {
            this._emailTemplates = new EntitySet<EmailTemplate>(new Action<EmailTemplate>(this.attach_EmailTemplates), new Action<EmailTemplate>(this.detach_EmailTemplates));
            // The callbacks keep both directions linked. Adding to EmailTemplateFolders or EmailTemplates
            // sets the child's ParentFolder or Folder to this folder, and removing clears it.
            this._childFolders = new EntitySet<EmailTemplateFolder>(new Action<EmailTemplateFolder>(this.attach_childFolders), new Action<EmailTemplateFolder>(this.detach_childFolders));
			// Starts with no parent, so a new folder is top-level until ParentFolder is assigned
			// or loaded.
			this._parentFolder = default(EntityRef<EmailTemplateFolder>);
        }
        /// <summary>
        /// Generated by the IDENTITY column and read back after insert. Until then it is 0, and
        /// that 0 is the value children copy into their keys if they are linked earlier.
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
        /// Kept in a NOT NULL bit column, so the expanded state is saved with the folder row.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isExpanded", DbType="bit NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                if ((this._isExpanded != value))
                {
                    this._isExpanded = value;
                    this.NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Null marks a top-level folder; otherwise it holds the parent's Id. Setting it directly
        /// leaves the ParentFolder object unchanged.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_parentFolderId", DbType="BigInt", UpdateCheck=UpdateCheck.Never)]
        public Nullable<long> ParentFolderId
        {
            get
            {
                return this._parentFolderId;
            }
            set
            {
                if ((this._parentFolderId != value))
                {
                    this._parentFolderId = value;
                    this.NotifyPropertyChanged("ParentFolderId");
                }
            }
        }

        /// <summary>
        /// The column is SmallInt, so values must stay within -32768 to 32767 even though the
        /// property is an int.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_position", DbType="SmallInt NOT NULL", UpdateCheck=UpdateCheck.Never)]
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
        /// Must fit in NVarChar(1000). This class, unlike EmailTemplate, adds no check for a blank
        /// title.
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
        /// Rowversion used as the concurrency token for this row, refreshed from the database after
        /// every insert and update.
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

        /// <summary>
        /// Self-association: the child folders are the rows whose ParentFolderId equals this Id.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EmailTemplateFolder_EmailTemplateFolder", Storage="_childFolders", ThisKey="Id", OtherKey="ParentFolderId", DeleteRule="NO ACTION")]
        public EntitySet<EmailTemplateFolder> EmailTemplateFolders
        {
            get
            {
                return this._childFolders;
            }
            set
            {
                this._childFolders = value;
            }
        }

        /// <summary>
        /// Templates whose FolderId equals this Id. It shares its association name with
        /// EmailTemplate.Folder, so both ends describe one relation.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EmailTemplate_EmailTemplateFolder", Storage="_emailTemplates", ThisKey="Id", OtherKey="FolderId", DeleteRule="NO ACTION")]
        public EntitySet<EmailTemplate> EmailTemplates
        {
            get
            {
                return this._emailTemplates;
            }
            set
            {
                this._emailTemplates = value;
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

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EmailTemplateFolder_EmailTemplateFolder", Storage="_parentFolder", ThisKey="ParentFolderId", OtherKey="Id", IsForeignKey=true)]
        public EmailTemplateFolder ParentFolder
        {
            get
            {
                return this._parentFolder.Entity;
            }
            set
            {
                // As in EmailTemplate.Folder, the stored reference changes before the collections
                // do. The re-entrant ParentFolder assignments made by detach_childFolders and
                // attach_childFolders then meet the equality check and stop. Example: moving
                // folder C from parent P to Q clears the reference and removes C from
                // P.EmailTemplateFolders. It then stores Q, adds C to Q.EmailTemplateFolders and
                // sets ParentFolderId to Q.Id.
                EmailTemplateFolder previousValue = this._parentFolder.Entity;
                if (((this._parentFolder.Entity != value)))
                {
                    if ((previousValue != null))
                    {
                        this._parentFolder.Entity = null;
                        previousValue.EmailTemplateFolders.Remove(this);
                    }
                    this._parentFolder.Entity = value;
                    if ((value != null))
                    {
                        value.EmailTemplateFolders.Add(this);
                        // The key is set through the property, so a ParentFolderId notification is
                        // raised; no ParentFolder notification is raised.
                        this.ParentFolderId = value.Id;
                    }
                    else
                    {
                        // Clearing the parent sets the key to null, which makes the folder
                        // top-level.
                        this.ParentFolderId = default(Nullable<long>);
                    }
                }
            }
        }

        private void attach_childFolders(EmailTemplateFolder entity)
        {
            entity.ParentFolder = this;
        }

        private void detach_childFolders(EmailTemplateFolder entity)
        {
            entity.ParentFolder = null;
        }

        private void attach_EmailTemplates(EmailTemplate entity)
        {
            entity.Folder = this;
        }

        private void detach_EmailTemplates(EmailTemplate entity)
        {
            entity.Folder = null;
        }
    }
}
