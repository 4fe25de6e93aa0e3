/*
 * Maps one row of an email-template variant table through LINQ to SQL attributes. Each column
 * property writes its backing field and calls Changed only when the value differs, so assigning
 * the same value raises nothing. String columns for body format and greeting form get typed enum
 * views that convert on every read and write. The EmailTemplate association keeps both sides in
 * step: it moves this variant between parents' EmailTemplateVariants collections and copies the
 * parent's Id into the foreign key. ValidateOverride records an error when Body is blank.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.Database
{
    [Table]
    public class EmailTemplateVariant : Entity
    {
        public EmailTemplateVariant()
        {
            // EntityRef is a struct, so its default holds no loaded or assigned value; the
            // EmailTemplate setter reads that state.
            _emailTemplate = default(EntityRef<EmailTemplate>);
        }

        private string _body;

        /// <summary>
        /// NOT NULL with CanBeNull false keeps null out of the column, and ValidateOverride also
        /// rejects text that is only whitespace.
        /// </summary>
        [Column(DbType = "NText NOT NULL", Storage = "_body", CanBeNull = false, UpdateCheck = UpdateCheck.Never)]
        public string Body
        {
            get { return _body; }
            set
            {
                // String inequality compares by value, so only a real change to the text calls
                // Changed.
                if (_body != value)
                {
                    _body = value;
                    Changed("Body");
                }
            }
        }

        private string _bodyFormat;

        [Column(DbType = "nvarchar(100) NOT NULL", Storage = "_bodyFormat", UpdateCheck = UpdateCheck.Never)]
        public string BodyFormat
        {
            get { return _bodyFormat; }
            set
            {
                if (_bodyFormat != value)
                {
                    _bodyFormat = value;
                    Changed("BodyFormat");
                }
            }
        }

        /// <summary>
        /// Not a column: it has no storage, and writes go through BodyFormat, so
        /// Changed("BodyFormat") still fires.
        /// </summary>
        public TextFormat BodyFormatAsEnum
        {
            // The stored text is parsed by ToEnum on every read; null or unknown text behaves
            // however ToEnum handles it.
            get { return BodyFormat.ToEnum<TextFormat>(); }
            // Stores the enum member's name, so the value always round-trips through text.
            set { BodyFormat = value.ToString(); }
        }

        /// <summary>
        /// The name the template editor uses for BodyFormatAsEnum; not a column either.
        /// </summary>
        public TextFormat BodyTextFormat
        {
            get { return BodyFormatAsEnum; }
            set { BodyFormatAsEnum = value; }
        }

        private string _bodyHtml;

        [Column(DbType = "NText NOT NULL", Storage = "_bodyHtml", CanBeNull = false, UpdateCheck = UpdateCheck.Never)]
        public string BodyHtml
        {
            get { return _bodyHtml; }
            set
            {
                if (_bodyHtml != value)
                {
                    _bodyHtml = value;
                    Changed("BodyHtml");
                }
            }
        }

        private long _id;

        /// <summary>
        /// The database assigns the IDENTITY value, and AutoSync.OnInsert copies it back into _id
        /// after insert; before that it stays 0.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "BigInt NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert,
            IsDbGenerated = true, Storage = "_id", UpdateCheck = UpdateCheck.Never)]
        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    Changed("Id");
                }
            }
        }

        private string _language;

        [Column(DbType = "NVarChar(20) NOT NULL", Storage = "_language", CanBeNull = false, UpdateCheck = UpdateCheck.Never)]
        public string Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    Changed("Language");
                }
            }
        }

        private string _greetingForm;

        [Column(DbType = "NVarChar(100) NULL", Storage = "_greetingForm", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string GreetingForm
        {
            get { return _greetingForm; }
            set
            {
                if (_greetingForm != value)
                {
                    _greetingForm = value;
                    Changed("GreetingForm");
                }
            }
        }

        public GreetingForm? GreetingFormAsEnum
        {
            get
            {
                // Null, empty or whitespace text reads as null instead of being parsed, so a blank
                // column means no greeting form.
                if (string.IsNullOrWhiteSpace(GreetingForm))
                    return null;
                return GreetingForm.ToEnum<GreetingForm>();
            }
            set
            {
                // A null enum writes null to the nullable column; otherwise the member name is
                // stored.
                if (value == null)
                {
                    GreetingForm = null;
                }
                else
                {
                    GreetingForm = value.ToString();
                }
            }
        }

        private string _subject;

        [Column(DbType = "NVarChar(4000)", Storage = "_subject", UpdateCheck = UpdateCheck.Never)]
        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject != value)
                {
                    _subject = value;
                    Changed("Subject");
                }
            }
        }

        /// <summary>
        /// Holds the parent template; only the EmailTemplate setter keeps it and _emailTemplateId
        /// in step.
        /// </summary>
        private EntityRef<EmailTemplate> _emailTemplate;

        private long _emailTemplateId;

        /// <summary>
        /// Setting EmailTemplateId directly does not touch _emailTemplate.
        /// </summary>
        [Column(DbType = "BigInt NOT NULL", Storage = "_emailTemplateId", UpdateCheck = UpdateCheck.Never)]
        public long EmailTemplateId
        {
            get { return _emailTemplateId; }
            set
            {
                if (_emailTemplateId != value)
                {
                    _emailTemplateId = value;
                    Changed("EmailTemplateId");
                }
            }
        }

        private string _to;

        [Column(DbType = "NVarChar(4000)", Storage = "_to", UpdateCheck = UpdateCheck.Never)]
        public string To
        {
            get { return _to; }
            set
            {
                if (_to != value)
                {
                    _to = value;
                    Changed("To");
                }
            }
        }

        private Binary _version;

        /// <summary>
        /// The server bumps rowversion on each write, and AutoSync.Always reloads it after insert
        /// and update. As the version column, it is what LINQ to SQL checks for conflicts, so the
        /// other columns use UpdateCheck.Never.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, Storage = "_version", CanBeNull = true, DbType = "rowversion", IsVersion = true,
             IsDbGenerated = true, AutoSync = AutoSync.Always)]
        public Binary Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                    Changed("Version");
                }
            }
        }

        [Association(Name = "FK_EmailTemplateVariant_EmailTemplate", Storage = "_emailTemplate", ThisKey = "EmailTemplateId",
            OtherKey = "Id", IsForeignKey = true)]
        public EmailTemplate EmailTemplate
        {
            get { return _emailTemplate.Entity; }
            set
            {
                // Assigning the current parent returns early, so the variant is never removed from
                // and re-added to the same collection.
                if (_emailTemplate.Entity == value)
                    return;
                EmailTemplate previousValue = _emailTemplate.Entity;
                if ((previousValue != value) || (_emailTemplate.HasLoadedOrAssignedValue == false))
                {
                    // The old parent loses this variant before the new parent gains it, so the
                    // variant moves instead of being listed under both.
                    if (previousValue != null)
                    {
                        _emailTemplate.Entity = null;
                        previousValue.EmailTemplateVariants.Remove(this);
                    }
                    _emailTemplate.Entity = value;
                    if (value != null)
                    {
                        value.EmailTemplateVariants.Add(this);
                        // Writes the field directly, so no separate Changed("EmailTemplateId") is
                        // raised.
                        _emailTemplateId = value.Id;
                    }
                    else
                    {
                        // With no parent the foreign key falls back to 0.
                        _emailTemplateId = default(long);
                    }
                    Changed("EmailTemplate");
                }
            }
        }

        /// <summary>
        /// Body set to null, "" or "   " each add exactly one error naming Body; other columns are
        /// not checked here.
        /// </summary>
        protected override void ValidateOverride()
        {
            if (string.IsNullOrWhiteSpace(_body))
            {
                ValidationErrors.Add(new ValidationError(this, "Body", "Property must not be empty!"));
            }
        }
    }
}
