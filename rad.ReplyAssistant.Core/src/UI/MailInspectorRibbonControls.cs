/*
 * Holds the ribbon controls of a mail inspector so other code can reach them by name: menus and
 * buttons for placeholders, salutation and closing, templates, bulk sending, settings and notes.
 * Each property reads and writes its own backing field with no validation, events or side effects,
 * and nothing here creates, configures or disposes a control. Every reference stays null until a
 * caller assigns it, so readers must expect null if they run before that assignment.
 */
namespace rad.ReplyAssistant.Core.UI
{
    using AddinExpress.MSO;
    
    public class MailInspectorRibbonControls
    {
        /// <summary>
        /// Fields typed ADXRibbonMenu hold menus and those typed ADXRibbonButton hold single
        /// buttons; the type matters when assigning, since a menu cannot be stored in a button
        /// property.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonMenu insertPlaceholdersMenu;
        /// <summary>
        /// The four recipient placeholder buttons follow: first name, last name, name and email
        /// address.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonButton insertToFirstnameButton;
        private AddinExpress.MSO.ADXRibbonButton insertToLastnameButton;
        private AddinExpress.MSO.ADXRibbonButton insertToNameButton;
        private AddinExpress.MSO.ADXRibbonButton insertToEmailButton;
        /// <summary>
        /// A separate menu for additional fields, kept apart from the four fixed recipient buttons
        /// above.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonMenu insertAdditionalFieldMenu;
        private AddinExpress.MSO.ADXRibbonButton insertSalutationButton;
        private AddinExpress.MSO.ADXRibbonButton insertClosingButton;
        private AddinExpress.MSO.ADXRibbonButton startBulkSendMailAssistantButton;
        private AddinExpress.MSO.ADXRibbonButton insertTemplateRibbonButton;
        /// <summary>
        /// The insert-template action exists both as a plain button and as a menu; they are
        /// separate fields and may reference different controls.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonMenu insertTemplateRibbonDropDown;
        /// <summary>
        /// The reply and new-mail menus are separate from the insert menu, although all three are
        /// named for templates.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonMenu replyWithTemplateRibbonDropDown;
        private AddinExpress.MSO.ADXRibbonMenu newMailFromTemplateRibbonDropDown;
        private AddinExpress.MSO.ADXRibbonMenu greetingRibbonDropDown;
        private AddinExpress.MSO.ADXRibbonMenu byeRibbonDropDown;
        private AddinExpress.MSO.ADXRibbonButton settingsRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton noteRibbonButton;
        
        /// <summary>
        /// The constructor sets nothing, so a fresh instance has every property null.
        /// </summary>
        public MailInspectorRibbonControls()
        {
        }
        
        /// <summary>
        /// The setter stores whatever it is given, including null, and drops the previous reference
        /// without detaching or disposing that control.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonMenu InsertPlaceholdersMenu
        {
            get
            {
                return insertPlaceholdersMenu;
            }
            set
            {
                insertPlaceholdersMenu = value;
            }
        }
        
        /// <summary>
        /// Same pattern as every property here: the getter returns the field unchanged and the
        /// setter overwrites it.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonButton InsertToFirstnameButton
        {
            get
            {
                return insertToFirstnameButton;
            }
            set
            {
                insertToFirstnameButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertToLastnameButton
        {
            get
            {
                return insertToLastnameButton;
            }
            set
            {
                insertToLastnameButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertToNameButton
        {
            get
            {
                return insertToNameButton;
            }
            set
            {
                insertToNameButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertToEmailButton
        {
            get
            {
                return insertToEmailButton;
            }
            set
            {
                insertToEmailButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonMenu InsertAdditionalFieldMenu
        {
            get
            {
                return insertAdditionalFieldMenu;
            }
            set
            {
                insertAdditionalFieldMenu = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertSalutationButton
        {
            get
            {
                return insertSalutationButton;
            }
            set
            {
                insertSalutationButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertClosingButton
        {
            get
            {
                return insertClosingButton;
            }
            set
            {
                insertClosingButton = value;
            }
        }
        
        /// <summary>
        /// Reassigning swaps only the stored reference; any code that kept the old button still
        /// holds that old control.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonButton StartBulkSendMailAssistantButton
        {
            get
            {
                return startBulkSendMailAssistantButton;
            }
            set
            {
                startBulkSendMailAssistantButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton InsertTemplateRibbonButton
        {
            get
            {
                return insertTemplateRibbonButton;
            }
            set
            {
                insertTemplateRibbonButton = value;
            }
        }
        
        /// <summary>
        /// Paired with InsertTemplateRibbonButton: the two properties are independent, so setting
        /// one leaves the other unchanged.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonMenu InsertTemplateRibbonDropDown
        {
            get
            {
                return insertTemplateRibbonDropDown;
            }
            set
            {
                insertTemplateRibbonDropDown = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonMenu ReplyWithTemplateRibbonDropDown
        {
            get
            {
                return replyWithTemplateRibbonDropDown;
            }
            set
            {
                replyWithTemplateRibbonDropDown = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonMenu NewMailFromTemplateRibbonDropDown
        {
            get
            {
                return newMailFromTemplateRibbonDropDown;
            }
            set
            {
                newMailFromTemplateRibbonDropDown = value;
            }
        }
        
        /// <summary>
        /// The Greeting and Bye menus are stored separately from the InsertSalutation and
        /// InsertClosing buttons; each of the four must be assigned on its own.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonMenu GreetingRibbonDropDown
        {
            get
            {
                return greetingRibbonDropDown;
            }
            set
            {
                greetingRibbonDropDown = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonMenu ByeRibbonDropDown
        {
            get
            {
                return byeRibbonDropDown;
            }
            set
            {
                byeRibbonDropDown = value;
            }
        }
        
        /// <summary>
        /// The settings and note buttons end the set; like the rest, they are plain references with
        /// no behavior attached here.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonButton SettingsRibbonButton
        {
            get
            {
                return settingsRibbonButton;
            }
            set
            {
                settingsRibbonButton = value;
            }
        }
        
        public AddinExpress.MSO.ADXRibbonButton NoteRibbonButton
        {
            get
            {
                return noteRibbonButton;
            }
            set
            {
                noteRibbonButton = value;
            }
        }
    }
}
