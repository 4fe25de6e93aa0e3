using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.UI.BulkSendMail;
using Xunit;

namespace ReplyAssistant.Tests
{
    // The spreadsheet reader, the per-recipient message and the sending read the hidden constant and
    // string tables (BulkSendMailWindowModel.Spreadsheet, .Message and .SendAndPreview), so of the assistant only the XML
    // recipients and the replacement of the recipient keywords run here.
    public class MailMergeTests
    {
        [Fact]
        public void RecipientsAreReadFromXmlWithTheirGenderAndADuplicateAddressIsReported()
        {
            using (var env = new TestEnvironment())
            {
                var file = Path.Combine(env.Folder, "recipients.xml");
                File.WriteAllText(file,
                    "<contacts>" +
                    "<contact><email>anna.mueller@example.com</email><givenName>Anna</givenName><compoundName>Müller</compoundName></contact>" +
                    "<contact><email>peter@example.com</email><givenName>Peter</givenName><compoundName>Berg</compoundName><compoundNameprefix>von</compoundNameprefix></contact>" +
                    "<contact><email>Anna.Mueller@example.com</email><givenName>Kim</givenName><isStaticAddress>F</isStaticAddress></contact>" +
                    "<contact><givenName>Ohne Adresse</givenName></contact>" +
                    "</contacts>");
                // The window resolves its model from the container, but Unity's scan of the model's
                // methods meets the grid (Telerik, on WPF) in their signatures; the dependency this
                // path uses is set by hand.
                var model = new BulkSendMailWindowModel { NameHelper = env.Resolve<NameHelper>(), Dispatcher = Dispatcher.CurrentDispatcher };
                model.RecipientsSource = BulkSendMailRecipientsSource.PlainTextFile;
                model.FileSourcePath = file;

                model.LoadRecipients(model.AddRecipientsFromFile, false);

                var recipients = model.Recipients.ToList();
                Assert.False(model.IsBusy);
                Assert.Equal(new[] { "anna.mueller@example.com", "peter@example.com", "Anna.Mueller@example.com" }, recipients.Select(r => r.MailAddress));
                Assert.Equal(new[] { Gender.Female, Gender.Male, Gender.Female }, recipients.Select(r => r.Gender).ToArray());
                Assert.Equal("von Berg", recipients[1].Lastname);
                Assert.Equal(new[] { BulkSendMailRecipientDupReason.None, BulkSendMailRecipientDupReason.None, BulkSendMailRecipientDupReason.ExternalWithExistingInternalContactID },
                    recipients.Select(r => r.DupReason).ToArray());
            }
        }

        // The recipient keywords of the master mail (TemplateKeywords, in the UI language) get each
        // recipient's own values.
        [Fact]
        public void TheRecipientKeywordsOfThePlaceholdersMenuAreReplacedByTheRecipientsValues()
        {
            using (var env = new TestEnvironment())
            {
                var model = new BulkSendMailWindowModel { TemplateService = env.Resolve<TemplateService>() };
                var keywords = new TemplateKeywords();
                var text = string.Join(" ", new[] { "%FirstName%", "%LastName%", "%FullName%", "%EmailAddress%" }.Select(keywords.GetLocalizedKeyword)) + " %Vorname%";
                var recipient = new EmailTemplateModel { Firstname = "Anna", Lastname = "Müller", Fullname = "Anna Müller", MailReceiverAddress = "anna@example.com" };

                var message = (string)typeof(BulkSendMailWindowModel).GetMethod("ReplaceBodyTextPlaceHolder", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(model, new object[] { text, recipient, false });

                Assert.Equal("Anna Müller Anna Müller anna@example.com Anna", message);
            }
        }
    }
}
