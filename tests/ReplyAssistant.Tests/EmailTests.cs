using System;
using System.Globalization;
using System.Threading;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using Unity;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class EmailTests
    {
        [Fact]
        public void AMailIsReadForLanguageFormGenderAndNameAndGreetedAccordingly()
        {
            using (var env = new TestEnvironment())
            {
                var emails = env.Resolve<EmailService>();

                // The reply greets the mail's writer, not the reader its salutation addresses.
                var german = emails.CreateEmailTemplateModel(new MailMessage
                {
                    FromEmailAddress = "anna.schmidt@beispiel-gmbh.de", FromName = "Dr. Anna Schmidt", Subject = "Rückfrage zur Rechnung 4711",
                    Body = "Sehr geehrter Herr Wagner,\r\nich habe eine Frage zu Ihrer Rechnung vom 3. März. Können Sie mir bitte die " +
                           "einzelnen Positionen erläutern?\r\nMit freundlichen Grüßen\r\nAnna Schmidt"
                });
                Assert.Equal("de-DE", german.CultureId.Name);
                Assert.Equal(GreetingForm.Formal, german.GreetingForm);
                Assert.Equal(Gender.Female, german.Gender);
                Assert.Equal("Anna", german.Firstname);
                Assert.Equal("Schmidt", german.Lastname);
                Assert.True(german.IsNameKnown);
                Assert.Equal("Sehr geehrte Frau Schmidt,", german.Salutation);

                // Without a name in the closing lines the display name counts, a title in front of it aside.
                var english = emails.CreateEmailTemplateModel(new MailMessage
                {
                    FromEmailAddress = "mary@example.com", FromName = "Dr. Mary Jones", Subject = "Lunch tomorrow",
                    Body = "Hi John,\r\n\r\nthanks for the pictures, they are great! Do you want to have lunch with me tomorrow? " +
                           "Let me know what you think.\r\n\r\nCheers\r\nMary"
                });
                Assert.Equal("en-US", english.CultureId.Name);
                Assert.Equal(GreetingForm.Informal, english.GreetingForm);
                Assert.Equal(Gender.Female, english.Gender);
                Assert.Equal("Mary", english.Firstname);
                Assert.Equal("Hi Mary,", english.Salutation);
                Assert.StartsWith("Best wishes", english.Closing);

                // A hyphen in the domain and a plus in the local part are valid; a domain without its top level is not.
                Assert.True(emails.IsValidEmailAddress("anna.schmidt@beispiel-gmbh.de"));
                Assert.True(emails.IsValidEmailAddress("mary+lunch@example.com"));
                Assert.False(emails.IsValidEmailAddress("mary@example"));
            }
        }

        [Fact]
        public void FirstNamesAreKnownInAnyCaseWithTheirGender()
        {
            using (var env = new TestEnvironment())
            {
                var names = env.Resolve<NameHelper>();

                Assert.True(names.IsFirstname("Anna"));
                Assert.True(names.IsFirstname("ANNA"));
                Assert.Equal(Gender.Female, names.GetGender("anna"));
                Assert.Equal(Gender.Male, names.GetGender("JÜRGEN"));
                Assert.True(names.IsLastname("müller"));
                Assert.False(names.IsFirstname("Schreibtisch"));
                Assert.Equal(Gender.Unknown, names.GetGender("Schreibtisch"));
            }
        }

        [Fact]
        public void TheGreetingFollowsTheLanguageAndFallsBackWhenTheLanguageHasNone()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                using (var env = new TestEnvironment())
                {
                    var greetings = env.Resolve<GreetingHelper>();
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");

                    Assert.Equal("de-DE", greetings.GetGreeting("de-DE", true).Language);
                    Assert.Equal("en-US", greetings.GetGreeting("fr-FR", true).Language);
                    Assert.StartsWith("Viele Grüße", greetings.GetClosingTemplate("de-DE", GreetingForm.Informal, Gender.Female, true));

                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("it-IT");
                    Assert.NotNull(greetings.GetGreeting("fr-FR", false));

                    var unknown = env.Resolve<EmailService>().CreateEmailTemplateModel(new MailMessage
                    {
                        Culture = CultureInfo.GetCultureInfo("de-DE"), FromEmailAddress = "info@example.com", Body = "Bitte um Rückruf."
                    });
                    Assert.False(unknown.IsNameKnown);
                    Assert.Equal("Sehr geehrte Damen und Herren,", unknown.Salutation);
                    Assert.StartsWith("Mit freundlichen Grüßen", unknown.Closing);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void AReplyIsTrackedToItsOriginalAndGetsTheDefaultReplyTemplateQueued()
        {
            using (var env = new TestEnvironment())
            {
                env.Resolve<ISettingsService>().SetSettingValue(Constants.Settings.Persistent.Reply, 2L);
                var original = env.Outlook.Receive("Hans Schmidt", "hans.schmidt@example.com", "Angebot", "Guten Tag, wie besprochen.");
                var events = new ItemEvents(new ADXAddinModule(), IntPtr.Zero);
                DependencyManager.Container.BuildUp(events);
                events.ConnectTo(original, false);
                // Add-in Express hands the item's Reply event to the connected events object.
                ((ItemEvents_10_Event)original).Reply += (object response, ref bool cancel) => cancel = events.RaiseReply(response);

                var reply = (InMemoryMailItem)original.Reply();

                var tracker = env.Resolve<MailItemTracker>();
                Assert.Equal(original.EntryID, tracker.GetOriginalMailItemEntryId(reply.ConversationIndex));
                Assert.Same(original, env.Outlook.Namespace.GetItemFromID(tracker.GetOriginalMailItemEntryId(reply.ConversationIndex)));
                Assert.Equal(2, env.Resolve<ActionQueue>().Dequeue<InsertTemplateAction>().TemplateId);
            }
        }

        [Fact]
        public void AnAttachmentIsMissedOnlyWhenTheNewTextMentionsItAndWordReplacesTextOfTwoLines()
        {
            using (var env = new TestEnvironment())
            {
                var emails = env.Resolve<EmailService>();
                var original = env.Outlook.Receive("Mary Jones", "mary@example.com", "Documents", "Hello Eva,\r\nattached are the documents.");

                var reply = (InMemoryMailItem)original.Reply();
                reply.Body = "Thank you, Mary!" + reply.Body;
                Assert.False(emails.IsAttachmentMentionedInMailBody(reply));

                reply.Body = "Anbei meine Antwort." + reply.Body;
                Assert.True(emails.IsAttachmentMentionedInMailBody(reply));

                // The divider that comes first cuts, whatever its place in the list of dividers.
                reply.Body = "Danke!\r\n-----Ursprüngliche Nachricht-----\r\nHere are the documents, attached.\r\n" +
                             "-----Original Message-----\r\nCan you send me the documents?";
                Assert.False(emails.IsAttachmentMentionedInMailBody(reply));

                // Word finds and writes the closing of two lines in the HTML reply.
                var htmlReply = (InMemoryMailItem)env.Outlook.Receive("Mary Jones", "mary@example.com", "Documents", "<p>Hello Eva</p>", html: true).Reply();
                htmlReply.Body = "Danke!\r\nViele Grüße\r\nTom\r\n" + htmlReply.Body;
                htmlReply.Display();
                Assert.True(emails.ReplaceTextInMailBody(env.Outlook.ActiveInspector(), "Viele Grüße" + Environment.NewLine + "Tom",
                    "Mit freundlichen Grüßen" + Environment.NewLine + "Tom Wagner"));
                Assert.StartsWith("Danke!\r\nMit freundlichen Grüßen\r\nTom Wagner\r\n", htmlReply.Body);
                Assert.Equal(OlBodyFormat.olFormatHTML, htmlReply.BodyFormat);
            }
        }
    }
}
