namespace rad.ReplyAssistant.Core.Email
{
    using Database;
    using Model;

    using Unity;

    using Templating;
    using Tools;

    public class GreetingHelper
    {
        [Dependency]
        public TemplateService TemplateService { get; set; }


        /// <summary>
        /// Gets the closing template.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="greetingForm">The greeting form.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="isNameKnown">if set to <c>true</c> [is name known].</param>
        /// <param name="ignoreGreetingFormPreference">if set to <c>true</c> [ignore greeting form preference].</param>
        /// <returns></returns>
        public string GetClosingTemplate(string language, GreetingForm greetingForm, Gender gender, bool isNameKnown, bool ignoreGreetingFormPreference = false)
        {
            Greeting greeting = null;

            // Retrieve greeting information for language and sender knowledge:
            greeting = this.GetGreeting(language, isNameKnown);

            if (greeting != null)
            {
                // Compute greeting form
                greetingForm = this.GetGreetingForm(greeting, greetingForm, ignoreGreetingFormPreference);

                // Compute greeting template
                switch (greetingForm)
                {
                    // Unknown can still reach this switch when the preference is ignored, and it
                    // takes the formal closing.
                    case GreetingForm.Unknown:
                    case GreetingForm.Formal:
                        return greeting.ClosingFormal;
                    case GreetingForm.Informal:
                        return greeting.ClosingInformal;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            // Returns an empty string, not null, when no greeting was found.
            return string.Empty;
        }

        /// <summary>
        /// Gets the form of the greeting.
        /// </summary>
        /// <param name="greeting">The greeting.</param>
        /// <param name="detectedGreetingForm">The detected greeting form.</param>
        /// <param name="ignoreGreetingFormPreference">if set to <c>true</c> [ignore greeting form preference].</param>
        /// <returns></returns>
        public GreetingForm GetGreetingForm(Greeting greeting, GreetingForm detectedGreetingForm, bool ignoreGreetingFormPreference = false)
        {
            // With a null greeting or ignoreGreetingFormPreference set, the detected form is
            // returned as its basic form, so the result can still be Unknown.
            var result = GetBasicGreetingForm(detectedGreetingForm);

            // Respect user greeting form setting
            if (greeting != null)
            {
                if (!ignoreGreetingFormPreference)
                {
                    // The fixed preferences override the detected form. The "like sender"
                    // preferences keep it and only replace Unknown. A preference value not listed
                    // here throws.
                    switch (greeting.GreetingFormPreferenceAsEnum)
                    {
                        case GreetingFormPreference.Formal:
                            result = GreetingForm.Formal;
                            break;
                        case GreetingFormPreference.Informal:
                            result = GreetingForm.Informal;
                            break;
                        case GreetingFormPreference.LikeSenderInDoubtFormal:
                            // For example, a detected Informal stays Informal under this
                            // preference, while a detected Unknown becomes Formal.
                            result = result == GreetingForm.Unknown ? GreetingForm.Formal : result;
                            break;
                        case GreetingFormPreference.LikeSenderInDoubtInformal:
                            result = result == GreetingForm.Unknown ? GreetingForm.Informal : result;
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the greeting.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="isNameKnown">if set to <c>true</c> [is name known].</param>
        /// <returns></returns>
        public Greeting GetGreeting(string language, bool isNameKnown)
        {
            IDatabaseContext databaseContext = null;
            Greeting greeting = null;

            // Retrieve greeting information for language and sender knowledge:
            databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>();

            // The finally disposes the context whether a lookup returns or throws, so each call
            // resolves a fresh context and releases it before returning.
            try
            {
                // Try to retrieve an entry for desired language
                greeting = databaseContext.GetGreeting(language, isNameKnown);

                // Try to get something in the current culture
                if (greeting == null)
                {
                    // Lookups fall back in a fixed order: the requested language, then the
                    // thread's CurrentCulture, then its CurrentUICulture, then the stored default.
                    // Every language lookup passes the same isNameKnown. Reordering these steps
                    // changes which greeting wins when entries exist for more than one of these
                    // languages.
                    language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    greeting = databaseContext.GetGreeting(language, isNameKnown);
                }

                // Try to get something in the current UI culture
                if (greeting == null)
                {
                    language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                    greeting = databaseContext.GetGreeting(language, isNameKnown);
                }

                // Fallback to the default greeting
                if (greeting == null)
                {
                    // Reached only when all three language lookups returned null.
                    greeting = databaseContext.GetFirstGreeting();
                }

                return greeting;
            }
            finally
            {
                databaseContext?.Dispose();
            }
        }


        /// <summary>
        /// Gets the salutation template.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="greetingForm">The greeting form.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="isNameKnown">if set to <c>true</c> [is name known].</param>
        /// <param name="ignoreGreetingFormPreference">if set to <c>true</c> [ignore greeting form preference].</param>
        /// <returns></returns>
        public string GetSalutationTemplate(string language, GreetingForm greetingForm, Gender gender, bool isNameKnown, bool ignoreGreetingFormPreference = false)
        {
            Greeting greeting = null;

            // Retrieve greeting information for language and sender knowledge:
            greeting = this.GetGreeting(language, isNameKnown);


            if (greeting != null)
            {
                // Compute greeting form
                greetingForm = this.GetGreetingForm(greeting, greetingForm, ignoreGreetingFormPreference);

                // Compute greeting template
                switch (greetingForm)
                {
                    // An Unknown form is treated as formal. Within each form, an Unknown gender
                    // takes the male template.
                    case GreetingForm.Unknown:
                    case GreetingForm.Formal:
                        switch (gender)
                        {
                            case Gender.Unknown:
                            case Gender.Male:
                                return greeting.SalutationFormalMale;
                            case Gender.Female:
                                return greeting.SalutationFormalFemale;
                            default:
                                // Gender values outside the listed ones throw instead of falling
                                // back to a template.
                                throw new System.ArgumentOutOfRangeException();
                        }
                    case GreetingForm.Informal:
                        switch (gender)
                        {
                            case Gender.Unknown:
                            case Gender.Male:
                                return greeting.SalutationInformalMale;
                            case Gender.Female:
                                return greeting.SalutationInformalFemale;
                            default:
                                throw new System.ArgumentOutOfRangeException();
                        }
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            // Returns an empty string, not null, when no greeting was found.
            return string.Empty;
        }

        /// <summary>
        /// Gets the salutation template for a recipient of whom only the last name may be known
        /// (the inline response's greeting menu).
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="greetingForm">The greeting form.</param>
        /// <param name="lastname">The last name; the name counts as known when it is set.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="ignoreGreetingFormPreference">if set to <c>true</c> [ignore greeting form preference].</param>
        /// <returns></returns>
        public string CreateGreeting(string language, GreetingForm greetingForm, string lastname, Gender gender, bool ignoreGreetingFormPreference)
        {
            return this.GetSalutationTemplate(language, greetingForm, gender, !string.IsNullOrEmpty(lastname), ignoreGreetingFormPreference);
        }

        /// <summary>
        /// Gets the closing template that is appended to the mail, for a recipient of whom only
        /// the last name may be known.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="greetingForm">The greeting form.</param>
        /// <param name="lastname">The last name; the name counts as known when it is set.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="ignoreGreetingFormPreference">if set to <c>true</c> [ignore greeting form preference].</param>
        /// <returns></returns>
        public string CreateAppendedGreeting(string language, GreetingForm greetingForm, string lastname, Gender gender, bool ignoreGreetingFormPreference)
        {
            return this.GetClosingTemplate(language, greetingForm, gender, !string.IsNullOrEmpty(lastname), ignoreGreetingFormPreference);
        }

        /// <summary>
        /// The menu and language forms (FullDefault, Custom, FrenchFormal, ...) as Formal or
        /// Informal; Default stays Unknown, so the user's preference decides.
        /// </summary>
        internal static GreetingForm GetBasicGreetingForm(GreetingForm greetingForm)
        {
            if ((greetingForm & (GreetingForm.Formal | GreetingForm.FullDefault | GreetingForm.FullTitleDefault | GreetingForm.FrenchFormal | GreetingForm.ItalianFormal)) != 0)
            {
                return GreetingForm.Formal;
            }

            if ((greetingForm & (GreetingForm.Informal | GreetingForm.Custom | GreetingForm.InformalGerman | GreetingForm.Hola)) != 0)
            {
                return GreetingForm.Informal;
            }

            return GreetingForm.Unknown;
        }
    }
}
