namespace rad.ReplyAssistant.Core.Database
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Base for stored records. It raises change notifications and exposes validation errors
    /// through IDataErrorInfo. Subclasses add their own checks in ValidateOverride.
    /// </summary>
    public abstract class Entity : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>The backing list of validation errors</summary>
        private readonly List<ValidationError> validationErrors = new List<ValidationError>();

        /// <summary>
        ///   Determines if the object has had any properties changed since it was loaded.
        /// </summary>
        private bool hasChanges;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Entity" /> class.
        /// </summary>
        protected Entity()
        {
        }

        /// <summary>
        ///   Gets the list of errors associated with the Entity.
        /// </summary>
        /// <value>The validation errors.</value>
        public List<ValidationError> ValidationErrors
        {
            get
            {
                // Returns the live list, so additions made through it show in Error and the
                // indexer until the next Validate clears them.
                return this.validationErrors;
            }
        }

        /// <summary>
        ///   Validates all the properties in the object.
        /// </summary>
        /// <returns>
        ///   true if the object contained no validation errors, otherwise false
        /// </returns>
        public virtual bool Validate()
        {
            // Cleared first so the list holds only errors from this run. ValidateOverride is
            // expected to add to it.
            this.validationErrors.Clear();
            this.ValidateOverride();
            // An empty property name signals that all properties changed, so every bound error
            // display refreshes. It also sets hasChanges, so validating marks the entity as
            // changed.
            this.OnPropertyChanged(string.Empty);

            return this.validationErrors.Count == 0;
        }

        /// <summary>
        ///   Validates the overriden data of the abstract entity.
        /// </summary>
        protected virtual void ValidateOverride()
        {
        }

        /// <summary>
        ///   Raises the property changed.
        /// </summary>
        /// <param name = "propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = default(PropertyChangedEventHandler);
            // Set by every notification, including the one raised by Validate. Only
            // ResetHasChanges clears it.
            this.hasChanges = true;
            handler = this.PropertyChanged;
            if (handler != null)
            {
                // Each property notification is followed by HasIssue and ValidationErrors so
                // bindings to error state stay current.
                handler(this, new PropertyChangedEventArgs(propertyName));
                handler(this, new PropertyChangedEventArgs("HasIssue"));
                handler(this, new PropertyChangedEventArgs("ValidationErrors"));
            }
        }

        /// <summary>
        ///   Raises the property changed; the name the entities of the Setting, ContactInfo and
        ///   Greeting tables call.
        /// </summary>
        /// <param name = "propertyName">Name of the property.</param>
        protected void SendPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        ///   Raises the property changed; the name the template and folder entities call.
        /// </summary>
        /// <param name = "propertyName">Name of the property.</param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        ///   Raises the property changed; the name the variant entity calls.
        /// </summary>
        /// <param name = "propertyName">Name of the property.</param>
        protected void Changed(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        ///   Gets the self.
        /// </summary>
        /// <value>The self.</value>
        public Entity Self
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        ///   Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <param name = "columnName">The property whose error message to get.</param>
        /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
        public string this[string columnName]
        {
            get
            {
                List<string> columnErrors = default(List<string>);
                // Several errors for one property are joined with newlines. A property with none
                // yields an empty string, which IDataErrorInfo reads as valid.
                columnErrors =
                    this.validationErrors.Where(d => d.PropertyName == columnName).Select(d => d.ErrorMessage).ToList();
                if (columnErrors.Any())
                {
                    return string.Join(Environment.NewLine, columnErrors);
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///   Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
        public string Error
        {
            get
            {
                if (this.validationErrors.Any())
                {
                    return string.Join(Environment.NewLine, this.validationErrors.Select(d => d.ErrorMessage));
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///   Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///   Gets the has changes.
        /// </summary>
        /// <value>The has changes.</value>
        public bool HasChanges
        {
            get
            {
                return this.hasChanges;
            }
        }

        /// <summary>
        ///   Resets the has changes.
        /// </summary>
        public void ResetHasChanges()
        {
            this.hasChanges = false;
        }

        /// <summary>
        ///   Names of the tables that were renamed from schema version 1 to version 2; the
        ///   version 1 tables have the same columns as their version 2 successors.
        /// </summary>
        public static class TableNames
        {
            public const string EmailTableSchemaV1 = "Template";
            public const string EmailTableSchemaV2 = "EmailTemplate";
            public const string RecipientsTableSchemaV1 = "Recipient";
            public const string RecipientsTableSchemaV2 = "ContactInfo";
            public const string EmbeddedMessageTableSchemaV1 = "TemplateMessage";
            public const string EmbeddedMessageTableSchemaV2 = "EmailTemplateVariant";
        }
    }
}
