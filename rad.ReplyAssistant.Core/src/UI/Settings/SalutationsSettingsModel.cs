/*
 * Backs the salutation settings page by keeping all Greeting records in one in-memory list keyed
 * by language and the name-detection flag, and exposing the record for the current key through
 * bindable properties. Changing Language or IsNameDetected pulls the matching record's texts into
 * the properties through ResetSalutations. Editing any text or the form preference pushes all
 * seven values back into the matching record through StoreSalutationsInGreeting, which creates the
 * record if needed. The _isLoadingSalutations flag keeps these two directions from triggering each
 * other. DatabaseContext must be injected before Load fills the list and picks a starting record,
 * and before Save writes the list back inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Licensing;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.Settings
{
    /// <summary>
    ///     Model class for salutation settings
    /// </summary>
    public class SalutationsSettingsModel : ViewModel
    {
        #region Fields

        /// <summary>
        ///     The database context is used to store the user preferred salutations
        /// </summary>
        private IDatabaseContext _databaseContext;

        /// <summary>
        ///     The greetings that are currently set by the user
        /// </summary>
        private readonly List<Greeting> _greetings;

        /// <summary>
        ///     The language to use
        /// </summary>
        private string _language;

        /// <summary>
        ///     Should the user name be detected?
        /// </summary>
        private bool _isNameDetected;

        /// <summary>
        ///     The salutation form, one of none, formal or informal
        /// </summary>
        private GreetingFormPreference _greetingFormPreference;

        /// <summary>
        ///     The salutation formal, female e.g. Dear Ms. {lastName}, ...
        /// </summary>
        private string _salutationFormalFemale;

        /// <summary>
        ///     The salutation formal, male e.g. Dear Mr. {lastName}, ...
        /// </summary>
        private string _salutationFormalMale;

        /// <summary>
        ///     The salutation informal, female e.g. Dear Andrea, ...
        /// </summary>
        private string _salutationInformalFemale;

        /// <summary>
        ///     The salutation informal, male e.g. Dear Andreas, ...
        /// </summary>
        private string _salutationInformalMale;

        /// <summary>
        ///     The closing formal e.g. Best regards
        /// </summary>
        private string _closingFormal;

        /// <summary>
        ///     The closing informal e.g. Best
        /// </summary>
        private string _closingInformal;

        /// <summary>
        ///     Suppresses storing the salutations while they are being reset
        /// </summary>
        private bool _isLoadingSalutations;

        #endregion

        #region Constructors

        /// <summary>
        ///     Default constructor
        /// </summary>
        public SalutationsSettingsModel()
        {
            // The list is created once and never replaced, so ResetSalutations,
            // StoreSalutationsInGreeting, Load and Save all work on the same instance; records
            // added here are the ones Save later inserts.
            _greetings = new List<Greeting>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Unity fills this through property injection when the container builds the model; Load
        /// and Save read it directly, so it must be set before either is called.
        /// </summary>
        [Dependency]
        public IDatabaseContext DatabaseContext
        {
            get
            {
                try
                {
                    return _databaseContext;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _databaseContext = value;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Together with IsNameDetected, this value forms the key that selects which Greeting
        /// record the text properties show and edit.
        /// </summary>
        public string Language
        {
            get
            {
                try
                {
                    return _language;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    // Only a real change notifies and reloads, so assigning the current language
                    // again keeps any unsaved edits visible as they are.
                    if (value != _language)
                    {
                        _language = value;
                        OnPropertyChanged(() => Language);
                        // This runs after the field is updated, because ResetSalutations looks up
                        // the record by the new _language value.
                        ResetSalutations();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// This is the second half of the record key; for example, ("de-DE", true) and ("de-DE",
        /// false) are separate records with their own texts.
        /// </summary>
        public bool IsNameDetected
        {
            get
            {
                try
                {
                    return _isNameDetected;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _isNameDetected)
                    {
                        _isNameDetected = value;
                        OnPropertyChanged(() => IsNameDetected);
                        // Flipping the flag swaps in the other record for the same language, or
                        // blank texts when none exists yet.
                        ResetSalutations();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike Language and IsNameDetected, this is stored data inside the current record, so a
        /// change is written into the record rather than causing a reload.
        /// </summary>
        public GreetingFormPreference GreetingFormPreference
        {
            get
            {
                try
                {
                    return _greetingFormPreference;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _greetingFormPreference)
                    {
                        _greetingFormPreference = value;
                        OnPropertyChanged(() => GreetingFormPreference);
                        // StoreSalutationsInGreeting returns without doing anything while
                        // ResetSalutations is loading values, so this call only persists changes
                        // made by the user or by Load.
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// The salutation and closing properties below follow the same pattern: notify on change,
        /// then copy every current value into the record for the active key.
        /// </summary>
        public string SalutationFormalFemale
        {
            get
            {
                try
                {
                    return _salutationFormalFemale;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _salutationFormalFemale)
                    {
                        _salutationFormalFemale = value;
                        OnPropertyChanged(() => SalutationFormalFemale);
                        // Each call writes all seven values, not just this one, so the record
                        // mirrors the whole form after any single edit.
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string SalutationFormalMale
        {
            get
            {
                try
                {
                    return _salutationFormalMale;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _salutationFormalMale)
                    {
                        _salutationFormalMale = value;
                        OnPropertyChanged(() => SalutationFormalMale);
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string SalutationInformalFemale
        {
            get
            {
                try
                {
                    return _salutationInformalFemale;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _salutationInformalFemale)
                    {
                        _salutationInformalFemale = value;
                        OnPropertyChanged(() => SalutationInformalFemale);
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string SalutationInformalMale
        {
            get
            {
                try
                {
                    return _salutationInformalMale;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _salutationInformalMale)
                    {
                        _salutationInformalMale = value;
                        OnPropertyChanged(() => SalutationInformalMale);
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string ClosingFormal
        {
            get
            {
                try
                {
                    return _closingFormal;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _closingFormal)
                    {
                        _closingFormal = value;
                        OnPropertyChanged(() => ClosingFormal);
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string ClosingInformal
        {
            get
            {
                try
                {
                    return _closingInformal;
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _closingInformal)
                    {
                        _closingInformal = value;
                        OnPropertyChanged(() => ClosingInformal);
                        StoreSalutationsInGreeting();
                    }
                }

                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Set while the first-start wizard shows these settings; passed to the transaction
        ///     Save opens.
        /// </summary>
        public bool IsInWizardMode { get; set; }

        /// <summary>
        /// This field is kept apart from the greeting records and is never written by
        /// StoreSalutationsInGreeting or Save.
        /// </summary>
        private ProfileCategory _activeProfileCategory;

        /// <summary>
        ///     The kind of salutation profile in use; the settings window locks the fixed salutation
        ///     and sign-off texts for a Temporal (time-of-day) profile.
        /// </summary>
        public ProfileCategory ActiveProfileCategory
        {
            get { return _activeProfileCategory; }
            set
            {
                // The setter only raises change notification; nothing in this model reacts to the
                // new category.
                if (value != _activeProfileCategory)
                {
                    _activeProfileCategory = value;
                    OnPropertyChanged(() => ActiveProfileCategory);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Resets the salutations to the preset values
        /// </summary>
        private void ResetSalutations()
        {
            // The variable is declared outside the try block so the catch can report whichever
            // record was being loaded.
            Greeting greeting = null;

            try
            {
                // Setting this flag makes every property setter below skip StoreSalutationsInGreeting,
                // so loading a set does not write half-loaded values back into it, and switching
                // to a combination with no stored set does not create an empty greeting just by
                // being selected.
                _isLoadingSalutations = true;

                // FirstOrDefault takes the first record with this language and flag; if the list
                // somehow holds two records with the same key, any later ones are ignored here and
                // in StoreSalutationsInGreeting.
                greeting = _greetings.FirstOrDefault(d => d.Language == _language && d.IsNameDetected == _isNameDetected);

                if (greeting != null)
                {
                    // The stored short is cast back to the enum. StoreSalutationsInGreeting does the
                    // reverse cast.
                    GreetingFormPreference = greeting.GreetingFormPreferenceAsEnum;
                    // Each assignment goes through its public setter, so the bound view receives a
                    // change notification for every field that differs from the previous record.
                    SalutationFormalFemale = greeting.SalutationFormalFemale;
                    SalutationFormalMale = greeting.SalutationFormalMale;
                    SalutationInformalFemale = greeting.SalutationInformalFemale;
                    SalutationInformalMale = greeting.SalutationInformalMale;
                    ClosingFormal = greeting.ClosingFormal;
                    ClosingInformal = greeting.ClosingInformal;
                }

                else
                {
                    // No record exists for this key, so the view shows empty texts; for example,
                    // switching to a language never edited before shows blanks with the Formal
                    // preference.
                    SalutationFormalFemale = string.Empty;
                    SalutationFormalMale = string.Empty;
                    SalutationInformalFemale = string.Empty;
                    SalutationInformalMale = string.Empty;
                    ClosingFormal = string.Empty;
                    ClosingInformal = string.Empty;
                    // Formal is the default form for a key that has no stored record, and because
                    // the flag is set, this assignment does not create a record.
                    GreetingFormPreference = GreetingFormPreference.Formal;
                }
                // The flag is cleared only after all seven values are in place, so the next edit
                // stores a complete and consistent set.
                _isLoadingSalutations = false;
            }

            catch (Exception e)
            {
                // The matched record, or null when none was found, is attached to the report
                // before the exception is rethrown to the caller.
                ExceptionReporter.ReportLoadException(e, this, greeting);
                throw;
            }
        }

        /// <summary>
        ///     Serialized the salutations
        /// </summary>
        private void StoreSalutationsInGreeting()
        {
            // The record is kept in this variable so the catch block can report the one that was
            // being written.
            Greeting greeting = null;

            try
            {
                // While ResetSalutations runs, every setter it calls ends up here, and the early
                // return stops those loaded values from being written back.
                if (_isLoadingSalutations)
                {
                    return;
                }

                // The lookup uses the backing fields, which match the public Language and
                // IsNameDetected properties, so the active record is chosen by the same key that
                // ResetSalutations used.
                greeting = _greetings.FirstOrDefault(d => d.Language == _language && d.IsNameDetected == _isNameDetected);

                if (greeting == null)
                {
                    // A record is created lazily on the first edit for a key; it has Id 0 until
                    // saved, and that is how Save recognizes it.
                    greeting = new Greeting();
                    greeting.Language = _language;
                    greeting.IsNameDetected = _isNameDetected;

                    _greetings.Add(greeting);
                }

                // The enum is written through the record's enum-typed property, the reverse of the
                // read in ResetSalutations.
                greeting.GreetingFormPreferenceAsEnum = GreetingFormPreference;
                greeting.SalutationFormalFemale = SalutationFormalFemale;
                greeting.SalutationFormalMale = SalutationFormalMale;
                greeting.SalutationInformalFemale = SalutationInformalFemale;
                greeting.SalutationInformalMale = SalutationInformalMale;
                greeting.ClosingFormal = ClosingFormal;
                greeting.ClosingInformal = ClosingInformal;
            }

            catch (Exception e)
            {
                ExceptionReporter.ReportLoadException(e, this, greeting);
                throw;
            }
        }

        /// <summary>
        ///     Loads the greetings and selects the one for the current language, else the first one
        /// </summary>
        public void Load()
        {
            // The chosen start record is held here so a failure can be reported together with it.
            Greeting greeting = null;

            try
            {
                // All stored greetings are copied into the shared list; from this point the
                // properties edit those same record objects in memory until Save runs.
                _greetings.AddRange(DatabaseContext.Greetings.ToList());

                // With an empty table, nothing is selected and the properties stay at their
                // defaults until the user picks a language.
                if (_greetings.Any())
                {
                    // A record for the current UI culture name is preferred; for example, with
                    // records "en-US" and "de-DE" and culture "de-DE", the "de-DE" record is
                    // chosen, and with culture "fr-FR" the first loaded record is used instead.
                    greeting =
                        _greetings.FirstOrDefault(
                            g => g.Language == LocalizationManager.Current.CurrentCulture.Name) ??
                        _greetings.First();

                    // Setting Language first triggers ResetSalutations with the still-unchanged
                    // name flag; if that flag differs, the next line triggers a second reload for
                    // the exact record.
                    Language = greeting.Language;
                    IsNameDetected = greeting.IsNameDetected;
                    // After the reloads, the preference usually already equals this value, so the
                    // setter does nothing; if it differs, the setter stores it into the active
                    // record.
                    GreetingFormPreference = greeting.GreetingFormPreferenceAsEnum;
                }
            }

            catch (Exception e)
            {
                ExceptionReporter.ReportLoadException(e, this, greeting);
                throw;
            }
        }

        /// <summary>
        ///     Saves the model
        /// </summary>
        public void Save()
        {
            // Both variables are declared outside the try block so the outer catch can report the
            // last record visited and the transaction, if one was opened.
            Greeting greeting = null;
            IDatabaseTransaction transaction = null;

            try
            {
                // Every record in the list is checked, whether it came from Load or was created by
                // StoreSalutationsInGreeting.
                foreach (var g in _greetings)
                {
                    greeting = g;

                    // Only greetings created in this session are registered with the context.
                    // Already stored ones are written by SaveChanges.
                    if (greeting.Id == 0)
                    {
                        DatabaseContext.Greetings.InsertOnSubmit(greeting);
                    }
                }

                // The transaction is opened only after the new records are registered, and
                // IsInWizardMode is passed through so the context can treat a wizard save
                // differently.
                transaction = DatabaseContext.BeginTransaction(IsInWizardMode);

                try
                {
                    // SaveChanges writes both the inserted records and the edits made to loaded
                    // ones, because all of them are objects held by the context.
                    DatabaseContext.SaveChanges();

                    // Commit is reached only if SaveChanges succeeds; when SaveChanges throws, the
                    // finally block disposes the transaction without committing it.
                    transaction.Commit();
                }

                finally
                {
                    // Disposal runs on both success and failure, so the transaction is released
                    // before any exception reaches the outer catch.
                    transaction?.Dispose();
                }
            }

            catch (Exception e)
            {
                // The report carries the last record visited in the loop and the transaction
                // object, and then the exception is rethrown to the caller.
                ExceptionReporter.ReportEventException(e, this, greeting, transaction);
                throw;
            }
        }

        #endregion
    }
}
