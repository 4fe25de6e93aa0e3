/*
 * A dialog that loads or creates the contact record for one email address, binds it to the window
 * for editing and saves it when the user confirms. OnLoaded looks up the record through the
 * injected DatabaseContext and, if none exists, builds a new one seeded from the suggested contact
 * and greeting form. While the window is open, edits to the first or last name rebuild the full
 * name. Confirming inserts new records and commits the changes in a transaction. Closing
 * unsubscribes the change handler and disposes the database context.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI.Templating
{
    [SuppressMessage("ReSharper", "LocalizableElement")]
    public partial class EditContactInfoWindow : WindowBase
    {
        private static readonly Logging.Logger log = Logging.LogManager.GetLogger(typeof(EditContactInfoWindow));
        /// <summary>
        /// Stays null until OnLoaded runs, so the ContactInfo property returns null before the
        /// window has loaded.
        /// </summary>
        private ContactInfo _ContactInfo;

        public CultureInfo Culture { get; set; }

        /// <summary>
        /// The window disposes this context when it closes, so the caller must not use it
        /// afterwards.
        /// </summary>
        [Dependency]
        public IDatabaseContext DatabaseContext { get; set; }

        public string EmailAddress { get; set; }
        public Contact SuggestedContact { get; set; }

        public GreetingForm SuggestedGreetingForm { get; set; }

        public EditContactInfoWindow()
        {
            log.Debug(string.Format(Strings.Logging_Ui_WindowConstructed, GetType().FullName, "$Rev: 2015 $"));
            InitializeComponent();
        }

        public ContactInfo ContactInfo
        {
            get { return this._ContactInfo; }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ContactInfoOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Keeps Fullname in step with the name parts, e.g. Firstname "Ann" and Lastname "Lee"
            // give "Ann Lee". An empty last name leaves a trailing space, as in "Ann ".
            if (propertyChangedEventArgs.PropertyName == "Firstname" || propertyChangedEventArgs.PropertyName == "Lastname")
            {
                this._ContactInfo.Fullname = string.Format("{0} {1}", this._ContactInfo.Firstname, this._ContactInfo.Lastname);
            }
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            // An Id of 0 marks a record that OnLoaded created and that is not yet stored, so it is
            // registered for insertion. Changes to an existing record are written by SubmitChanges
            // without this step.
            if (this._ContactInfo.Id == 0)
            {
                this.DatabaseContext.ContactInfos.InsertOnSubmit(this._ContactInfo);
            }

            this.SaveContactInfo();
            DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The load step may never have run, so _ContactInfo can still be null here.
            if (_ContactInfo != null)
            {
                this._ContactInfo.PropertyChanged -= this.ContactInfoOnPropertyChanged;
            }
            if (this.DatabaseContext != null)
            {
                this.DatabaseContext.Dispose();
            }

            log.Debug(string.Format(Strings.Logging_Ui_Closed, base.GetType().FullName, "$Rev: 2015 $"));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            string emailAddress = this.EmailAddress.ToLower();

            this._ContactInfo =
                this.DatabaseContext.ContactInfos
                    .FirstOrDefault(contactInformation => contactInformation.EmailAddress == emailAddress);

            if (this._ContactInfo == null)
            {
                this._ContactInfo = new ContactInfo();
                if (Thread.CurrentThread.CurrentUICulture.Name == "Trial")
                {
                    this._ContactInfo.Language = Strings.Greeting_Form_Dear;
                }
                else
                {
                    this._ContactInfo.Language = Strings.Greeting_Form_Hello;
                }
                this._ContactInfo.GenderAsEnum = Gender.Unknown;
                // Informal is kept as the greeting form unless a suggested form other than Unknown
                // is supplied below.
                this._ContactInfo.GreetingFormAsEnum = GreetingForm.Informal;
                this._ContactInfo.EmailAddress = emailAddress;
                this._ContactInfo.Language = this.Culture.Name;

                if (this.SuggestedContact != null)
                {
                    this._ContactInfo.Firstname = this.SuggestedContact.Firstname;
                    this._ContactInfo.Lastname = this.SuggestedContact.Lastname;
                    this._ContactInfo.Fullname = string.Format("{0} {1}", this.SuggestedContact.Firstname,
                                                            this.SuggestedContact.Lastname);
                    this._ContactInfo.GenderAsEnum = this.SuggestedContact.Gender;

                    if (this.SuggestedGreetingForm != GreetingForm.Unknown)
                    {
                        this._ContactInfo.GreetingFormAsEnum = this.SuggestedGreetingForm;
                    }
                }
            }

            // The matching unsubscribe is in OnClosed. Binding through DataContext lets the
            // window's controls edit this record directly.
            this._ContactInfo.PropertyChanged += this.ContactInfoOnPropertyChanged;
            this.DataContext = this._ContactInfo;
        }

        private void SaveContactInfo()
        {
            // If SubmitChanges throws, Commit is skipped and the using block disposes the
            // transaction without committing it.
            using (IDatabaseTransaction databaseTransaction = this.DatabaseContext.BeginTransaction(true))
            {
                this.DatabaseContext.SubmitChanges();

                databaseTransaction.Commit();
            }
        }
    }
}
