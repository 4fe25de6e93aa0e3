/*
 * Holds one bulk-mail recipient: its name parts, mail address, gender, greeting form, salutation,
 * duplicate marker and twenty free-text custom values. Each property setter stores the new value
 * and raises PropertyChanged only when the value actually differs. Listeners such as data bindings
 * therefore refresh once per real change and not on every assignment. No property is derived from
 * another, so callers must fill every property they need.
 */
namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    using System.ComponentModel;
    using rad.ReplyAssistant.Core.Model;

    /// <summary>
    /// Has no explicit constructor, so every string starts as null and Gender, GreetingForm and
    /// DupReason start at their types' default values until a caller sets them.
    /// </summary>
    public class BulkSendMailRecipient : INotifyPropertyChanged
    {
        private string firstname;

        /// <summary>
        /// Backs Fullname. The field is spelled fullName, but notifications must use the property's
        /// spelling "Fullname", because listeners match on the property name and not on the field.
        /// </summary>
        private string fullName;

        private Gender gender;

        private string lastname;

        private string mailAddress;

        private GreetingForm greetingForm;

        private string salutation;

        /// <summary>
        /// Backs DupReason and is changed only through that property's setter, so each change
        /// reaches listeners.
        /// </summary>
        private BulkSendMailRecipientDupReason dupReason;

        /// <summary>
        /// The fields field1 to field20 back CustomValue1 to CustomValue20, one to one by number. A
        /// property that reads one numbered field but writes another would silently show stale
        /// data.
        /// </summary>
        private string field1;

        private string field2;

        private string field3;

        private string field4;

        private string field5;

        private string field6;

        private string field7;

        private string field8;

        private string field9;

        private string field10;

        private string field11;

        private string field12;

        private string field13;

        private string field14;

        private string field15;

        private string field16;

        private string field17;

        private string field18;

        private string field19;

        private string field20;

        /// <summary>
        /// Setting Firstname does not update Fullname or Salutation. Each of the three is stored on
        /// its own and must be set separately.
        /// </summary>
        public string Firstname
        {
            get
            {
                return this.firstname;
            }
            
            set
            {
                // String != compares by value and case-sensitively. Changing "anna" to "Anna"
                // raises a notification, and assigning an equal string raises none. Null is
                // handled: null to null is no change, while null to "" counts as a change.
                if (value != this.firstname)
                {
                    this.firstname = value;
                    // Raised after the field is assigned, so a handler that reads Firstname
                    // already sees the new value. Raising it before the assignment would hand
                    // listeners the old value.
                    this.OnPropertyChanged("Firstname");
                }
            }
        }

        /// <summary>
        /// Stored independently of Firstname and Lastname. For example, setting Firstname to "Anna"
        /// and Lastname to "Berg" leaves Fullname unchanged until it is assigned itself.
        /// </summary>
        public string Fullname
        {
            get
            {
                return this.fullName;
            }

            set
            {
                if (value != this.fullName)
                {
                    this.fullName = value;
                    // The string must match the property name exactly, "Fullname" and not
                    // "FullName". A mismatch would leave bound views showing the old full name
                    // without any error.
                    this.OnPropertyChanged("Fullname");
                }
            }
        }

        public Gender Gender
        {
            get
            {
                return this.gender;
            }

            set
            {
                // Uses the Gender type's own != comparison, so assigning a value equal to the
                // current one changes nothing and notifies no one.
                if (value != this.gender)
                {
                    this.gender = value;
                    this.OnPropertyChanged("Gender");
                }
            }
        }

        public string Lastname
        {
            get
            {
                return this.lastname;
            }

            set
            {
                if (value != this.lastname)
                {
                    this.lastname = value;
                    // Notifies only for Lastname itself. Listeners showing Fullname receive
                    // nothing when the last name changes.
                    this.OnPropertyChanged("Lastname");
                }
            }
        }

        public string MailAddress
        {
            get
            {
                return this.mailAddress;
            }

            set
            {
                if (value != this.mailAddress)
                {
                    this.mailAddress = value;
                    this.OnPropertyChanged("MailAddress");
                }
            }
        }

        public GreetingForm GreetingForm
        {
            get
            {
                return this.greetingForm;
            }

            set
            {
                // As with the other setters, assigning the current value is ignored, which avoids
                // needless refreshes when the same greeting form is set again.
                if (value != this.greetingForm)
                {
                    this.greetingForm = value;
                    this.OnPropertyChanged("GreetingForm");
                }
            }
        }

        /// <summary>
        /// The recipient's own salutation line (the spreadsheet's formal greeting column). When it
        /// is empty, the message takes the salutation of the recipient's language, gender and name.
        /// </summary>
        public string Salutation
        {
            get
            {
                return this.salutation;
            }

            set
            {
                // An empty string and null both count as values here. Switching between them
                // raises a notification even though both leave the salutation blank.
                if (value != this.salutation)
                {
                    this.salutation = value;
                    this.OnPropertyChanged("Salutation");
                }
            }
        }

        /// <summary>
        /// Why the address counts as a duplicate of a recipient already in the list; None when it
        /// does not.
        /// </summary>
        public BulkSendMailRecipientDupReason DupReason
        {
            get
            {
                return this.dupReason;
            }

            set
            {
                // Notifies on each real change of the duplicate reason, so a bound view can update
                // its duplicate marking as soon as the reason is set or reset.
                if (value != this.dupReason)
                {
                    this.dupReason = value;
                    this.OnPropertyChanged("DupReason");
                }
            }
        }

        /// <summary>
        /// CustomValue1 through CustomValue20 follow one pattern: numbered field, value comparison,
        /// assignment, then notification under the property's own name.
        /// </summary>
        public string CustomValue1
        {
            get
            {
                return this.field1;
            }
            
            set
            {
                if (value != this.field1)
                {
                    this.field1 = value;
                    // The notified name carries the same number as the field and property. A
                    // copied setter left with an old number would refresh the wrong column and
                    // leave this one stale.
                    this.OnPropertyChanged("CustomValue1");
                }
            }
        }

        public string CustomValue2
        {
            get
            {
                return this.field2;
            }
            
            set
            {
                if (value != this.field2)
                {
                    this.field2 = value;
                    this.OnPropertyChanged("CustomValue2");
                }
            }
        }

        public string CustomValue3
        {
            get
            {
                return this.field3;
            }
            
            set
            {
                if (value != this.field3)
                {
                    this.field3 = value;
                    this.OnPropertyChanged("CustomValue3");
                }
            }
        }

        public string CustomValue4
        {
            get
            {
                return this.field4;
            }
            
            set
            {
                if (value != this.field4)
                {
                    this.field4 = value;
                    this.OnPropertyChanged("CustomValue4");
                }
            }
        }

        public string CustomValue5
        {
            get
            {
                return this.field5;
            }
            
            set
            {
                if (value != this.field5)
                {
                    this.field5 = value;
                    this.OnPropertyChanged("CustomValue5");
                }
            }
        }

        public string CustomValue6
        {
            get
            {
                return this.field6;
            }
            
            set
            {
                if (value != this.field6)
                {
                    this.field6 = value;
                    this.OnPropertyChanged("CustomValue6");
                }
            }
        }

        public string CustomValue7
        {
            get
            {
                return this.field7;
            }
            
            set
            {
                if (value != this.field7)
                {
                    this.field7 = value;
                    this.OnPropertyChanged("CustomValue7");
                }
            }
        }

        public string CustomValue8
        {
            get
            {
                return this.field8;
            }
            
            set
            {
                if (value != this.field8)
                {
                    this.field8 = value;
                    this.OnPropertyChanged("CustomValue8");
                }
            }
        }

        public string CustomValue9
        {
            get
            {
                return this.field9;
            }
            
            set
            {
                if (value != this.field9)
                {
                    this.field9 = value;
                    this.OnPropertyChanged("CustomValue9");
                }
            }
        }

        /// <summary>
        /// Two-digit numbers follow the same rule: CustomValue10 reads and writes field10 and
        /// notifies "CustomValue10".
        /// </summary>
        public string CustomValue10
        {
            get
            {
                return this.field10;
            }
            
            set
            {
                if (value != this.field10)
                {
                    this.field10 = value;
                    this.OnPropertyChanged("CustomValue10");
                }
            }
        }

        public string CustomValue11
        {
            get
            {
                return this.field11;
            }
            
            set
            {
                if (value != this.field11)
                {
                    this.field11 = value;
                    this.OnPropertyChanged("CustomValue11");
                }
            }
        }

        public string CustomValue12
        {
            get
            {
                return this.field12;
            }
            
            set
            {
                if (value != this.field12)
                {
                    this.field12 = value;
                    this.OnPropertyChanged("CustomValue12");
                }
            }
        }

        public string CustomValue13
        {
            get
            {
                return this.field13;
            }
            
            set
            {
                if (value != this.field13)
                {
                    this.field13 = value;
                    this.OnPropertyChanged("CustomValue13");
                }
            }
        }

        public string CustomValue14
        {
            get
            {
                return this.field14;
            }
            
            set
            {
                if (value != this.field14)
                {
                    this.field14 = value;
                    this.OnPropertyChanged("CustomValue14");
                }
            }
        }

        public string CustomValue15
        {
            get
            {
                return this.field15;
            }
            
            set
            {
                if (value != this.field15)
                {
                    this.field15 = value;
                    this.OnPropertyChanged("CustomValue15");
                }
            }
        }

        public string CustomValue16
        {
            get
            {
                return this.field16;
            }
            
            set
            {
                if (value != this.field16)
                {
                    this.field16 = value;
                    this.OnPropertyChanged("CustomValue16");
                }
            }
        }

        public string CustomValue17
        {
            get
            {
                return this.field17;
            }
            
            set
            {
                if (value != this.field17)
                {
                    this.field17 = value;
                    this.OnPropertyChanged("CustomValue17");
                }
            }
        }

        public string CustomValue18
        {
            get
            {
                return this.field18;
            }
            
            set
            {
                if (value != this.field18)
                {
                    this.field18 = value;
                    this.OnPropertyChanged("CustomValue18");
                }
            }
        }

        public string CustomValue19
        {
            get
            {
                return this.field19;
            }
            
            set
            {
                if (value != this.field19)
                {
                    this.field19 = value;
                    this.OnPropertyChanged("CustomValue19");
                }
            }
        }

        public string CustomValue20
        {
            get
            {
                return this.field20;
            }
            
            set
            {
                // As with every setter, a repeated assignment of an equal string raises no event.
                // Code that needs a forced refresh must call OnPropertyChanged itself.
                if (value != this.field20)
                {
                    this.field20 = value;
                    // This is the last custom value. A new custom value would need its own field,
                    // property and matching notification name.
                    this.OnPropertyChanged("CustomValue20");
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Every setter reports its change through this single method. Because it is protected
        /// virtual, a subclass can override it to react to each change, and must call the base
        /// method if listeners should still be notified.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reads the event delegate into a local once, so the null check and the call use the
            // same delegate even if handlers subscribe or unsubscribe in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // With no subscribers the delegate is null. Skipping the call then avoids a
            // NullReferenceException, and a change made before any view is attached simply goes
            // unreported.
            if (handler != null)
            {
                // The sender is this recipient and the arguments carry only the property name, so
                // a handler must read the new value back from the property.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Listeners subscribe here, and a binding system will hook this event when the object is
        /// bound. A handler added late receives only changes made after it subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
