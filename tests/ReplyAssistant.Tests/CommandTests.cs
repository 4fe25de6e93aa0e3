using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook.InMemory;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.Tools.Updates;
using rad.ReplyAssistant.Core.UI;
using rad.ReplyAssistant.Core.UI.InlineResponse;
using Unity;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class CommandTests
    {
        private static RibbonService Ribbon(TestEnvironment env)
        {
            DependencyManager.Container.RegisterInstance(new System.Windows.Forms.ImageList());
            return env.Resolve<RibbonService>();
        }

        // Add-in Express opens a dynamic menu by raising its OnCreate, as ApplicationManager wires it.
        private static ADXRibbonMenu Open(Action<ADXRibbonCreateMenuEventArgs> fill)
        {
            var menu = new ADXRibbonMenu { Dynamic = true };
            menu.OnCreate += (sender, e) => fill(e);
            menu.PerformCreate();
            return menu;
        }

        private static ADXRibbonMenu Open(ADXRibbonMenu menu)
        {
            menu.PerformCreate();
            return menu;
        }

        private static string[] Captions(ADXRibbonMenu menu)
        {
            return menu.Controls.Select(c => c.Caption).ToArray();
        }

        [Fact]
        public void TheReplyMenuRepliesWithASuggestedTemplateAndItsFoldersOpenANewMail()
        {
            using (var env = new TestEnvironment())
            {
                var mail = env.Outlook.Receive("Hans Schmidt", "hans.schmidt@example.com", "AW: AW: Ihre Nachricht", "Guten Tag, danke für die Nachricht.");
                ((InMemoryExplorer)env.Outlook.ActiveExplorer()).Select(mail);

                var menu = Open(Ribbon(env).UpdateReplyWithTemplateRibbonMenu);

                var suggested = menu.Controls.OfType<ADXRibbonButton>().Single();
                Assert.Equal("Danke für Ihre Nachricht / Thank you for your message", suggested.Caption);
                var folder = Open(menu.Controls.OfType<ADXRibbonMenu>().Single());
                Assert.Equal("Beispiele / Examples", folder.Caption);
                Assert.Equal(new[] { "Danke für Ihre Nachricht / Thank you for your message", "Terminvorschlag / Proposing a meeting" }, Captions(folder));

                suggested.PerformClick();

                var reply = (InMemoryMailItem)((InMemoryInspector)env.Outlook.ActiveInspector()).CurrentItem;
                Assert.Equal("hans.schmidt@example.com", reply.Recipients.Items.Single().Address);
                // RemoveRedundantReplyPrefixes is on in the seed data: "RE: AW: Ihre Nachricht" is cut.
                Assert.Equal("AW: Ihre Nachricht", reply.Subject);
                Assert.False(mail.UnRead);
                Assert.Equal(1, env.Resolve<ActionQueue>().Dequeue<CreateReplyFromTemplateAction>().TemplateId);

                // The folders below the new-mail heading open a new mail.
                folder.Controls.OfType<ADXRibbonButton>().Last().PerformClick();
                var newMail = (InMemoryMailItem)((InMemoryInspector)env.Outlook.ActiveInspector()).CurrentItem;
                Assert.Equal(0, newMail.Recipients.Count);
                Assert.Equal(2, env.Resolve<ActionQueue>().Dequeue<CreateReplyFromTemplateAction>().TemplateId);
            }
        }

        [Fact]
        public void TheNewMailMenuOpensANewMailWithTheTemplateQueued()
        {
            using (var env = new TestEnvironment())
            {
                var menu = Open(Ribbon(env).UpdateNewMailFromTemplateRibbonMenu);
                var folder = Open(menu.Controls.OfType<ADXRibbonMenu>().Single());

                folder.Controls.OfType<ADXRibbonButton>().First().PerformClick();

                var mail = (InMemoryMailItem)((InMemoryInspector)env.Outlook.ActiveInspector()).CurrentItem;
                Assert.Equal(0, mail.Recipients.Count);
                Assert.Equal("", mail.Subject);
                Assert.Equal(1, env.Resolve<ActionQueue>().Dequeue<CreateReplyFromTemplateAction>().TemplateId);
            }
        }

        [Fact]
        public void TheCommandBarPopupsOfOutlook2007ReplyAndCreateMailsFromTemplates()
        {
            using (var env = new TestEnvironment())
            using (var bars = env.Resolve<CommandBarService>())
            {
                var mail = env.Outlook.Receive("Hans Schmidt", "hans.schmidt@example.com", "RE: RE: Angebot", "Guten Tag");
                ((InMemoryExplorer)env.Outlook.ActiveExplorer()).Select(mail);
                var replyPopup = new ADXCommandBarPopup();
                var newMailPopup = new ADXCommandBarPopup();
                bars.RefreshReplyWithTemplatePopup(replyPopup);
                bars.RefreshNewMailFromTemplatePopup(newMailPopup);
                bars.ResetAllStandardItems();

                var folder = (ADXCommandBarPopup)replyPopup.Controls.Single();
                Assert.Equal("Beispiele / Examples", folder.Caption);
                Assert.Equal(new[] { "Danke für Ihre Nachricht / Thank you for your message", "Terminvorschlag / Proposing a meeting" },
                    folder.Controls.Select(c => c.Caption).ToArray());

                ((ADXCommandBarButton)folder.Controls[0]).PerformClick();
                var reply = (InMemoryMailItem)((InMemoryInspector)env.Outlook.ActiveInspector()).CurrentItem;
                Assert.Equal("hans.schmidt@example.com", reply.Recipients.Items.Single().Address);
                Assert.Equal("RE: Angebot", reply.Subject);
                Assert.Equal(1, env.Resolve<ActionQueue>().Dequeue<CreateReplyFromTemplateAction>().TemplateId);

                ((ADXCommandBarButton)((ADXCommandBarPopup)newMailPopup.Controls.Single()).Controls[1]).PerformClick();
                var newMail = (InMemoryMailItem)((InMemoryInspector)env.Outlook.ActiveInspector()).CurrentItem;
                Assert.Equal(0, newMail.Recipients.Count);
                Assert.Equal(2, env.Resolve<ActionQueue>().Dequeue<CreateReplyFromTemplateAction>().TemplateId);
            }
        }

        [Fact]
        public void TheInlineReplyGreetsTheSenderOnceLearnsHerAsContactAndCountsTheTemplate()
        {
            using (var env = new TestEnvironment())
            {
                new ADXAddinModule { HostApplication = env.Outlook, HostMajorVersion = 16 };
                env.Resolve<ISettingsService>().SetSettingValue(Constants.SettingFullname, "Tom Wagner");
                var mail = env.Outlook.Receive("Dr. Anna Schmidt", "anna.schmidt@beispiel-gmbh.de", "Rückfrage zur Rechnung 4711",
                    "Sehr geehrter Herr Wagner,\r\nich habe eine Frage zu Ihrer Rechnung vom 3. März. Können Sie mir bitte die einzelnen " +
                    "Positionen erläutern?\r\nMit freundlichen Grüßen\r\nAnna Schmidt");
                var explorer = (InMemoryExplorer)env.Outlook.ActiveExplorer();
                explorer.Select(mail);
                var reply = (InMemoryMailItem)mail.Reply();
                env.Resolve<MailItemTracker>().AddReplyTracking(mail.EntryID, reply.ConversationIndex);
                explorer.OpenInlineResponse(reply);
                // As ApplicationManager connects the inline compose ribbon and ExplorerInlineResponseEx opens the reply.
                DependencyManager.Container.RegisterInstance(new System.Windows.Forms.ImageList());
                var inline = env.Resolve<EmailInlineResponseManager>();
                var templates = new ADXRibbonMenu { Dynamic = true };
                var greetings = new ADXRibbonMenu { Dynamic = true };
                inline.Connect(templates, greetings);
                inline.OnInlineResponseOpened();

                var buttons = Open(greetings).Controls.OfType<ADXRibbonButton>().ToArray();
                Assert.Equal("Sehr geehrte Frau Schmidt,", buttons[3].Caption);
                buttons[3].PerformClick();
                Assert.StartsWith("Sehr geehrte Frau Schmidt,\r\n", reply.Body);
                // The closing of two lines is found again: three clicks leave one.
                for (var click = 0; click < 3; click++)
                {
                    buttons[1].PerformClick();
                }
                Assert.Equal(1, Regex.Matches(reply.Body, "Grüßen\r\nTom Wagner").Count);

                using (var context = env.Context())
                using (var transaction = context.BeginTransaction(true))
                {
                    context.EmailTemplateVariants.Single(v => v.EmailTemplateId == 1 && v.Language == "de-DE").Body += " %CurrentWeekday%";
                    context.SubmitChanges();
                    transaction.Commit();
                }

                // The template's salutation and closing are in the mail already: neither is written again.
                // Its date is German, as the reply, on an English machine too.
                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
                try
                {
                    Open(Open(templates).Controls.OfType<ADXRibbonMenu>().Single()).Controls.OfType<ADXRibbonButton>().First().PerformClick();
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Contains("vielen Dank für Ihre Nachricht", reply.Body);
                Assert.Contains(CultureInfo.GetCultureInfo("de-DE").DateTimeFormat.DayNames, day => reply.Body.Contains(day));
                Assert.Equal(1, Regex.Matches(reply.Body, "Sehr geehrte Frau Schmidt,").Count);
                Assert.Equal(1, Regex.Matches(reply.Body, "Grüßen\r\nTom Wagner").Count);
                Assert.DoesNotContain("$", reply.Body);

                using (var context = env.Context())
                using (var transaction = context.BeginTransaction(true))
                {
                    Assert.Equal(new long[] { 1, 0 }, context.EmailTemplates.OrderBy(t => t.Id).Select(t => t.Usages).ToArray());
                    var contact = context.ContactInfos.Single();
                    Assert.Equal("anna.schmidt@beispiel-gmbh.de", contact.EmailAddress);
                    Assert.Equal("Anna", contact.Firstname);
                    Assert.Equal("Schmidt", contact.Lastname);
                    Assert.Equal(Gender.Female, contact.GenderAsEnum);
                    // A contact known by the last name only.
                    contact.Firstname = null;
                    context.SubmitChanges();
                    transaction.Commit();
                }

                var informal = Open(greetings).Controls.OfType<ADXRibbonButton>().ElementAt(4);
                Assert.Equal("Hallo,", informal.Caption);
                informal.PerformClick();
                Assert.StartsWith("Hallo,", reply.Body);
                Assert.DoesNotContain("$", reply.Body);
            }
        }

        [Fact]
        public void WithoutALicenceTheSearchAndMenuCommandsDoNothing()
        {
            using (var env = new TestEnvironment())
            {
                var mail = env.Outlook.Receive("Hans Schmidt", "hans.schmidt@example.com", "Angebot", "Guten Tag");
                var explorer = (InMemoryExplorer)env.Outlook.ActiveExplorer();
                explorer.Select(mail);
                var manager = new ApplicationManager { OutlookApplication = env.Outlook, EmailService = env.Resolve<EmailService>() };

                foreach (var handler in new[] { "SearchEmailsFromSameSenderInAllFolders", "SearchEmailsWithSameSubjectInCurrentFolder", "SearchEmailsOfSameConversation" })
                {
                    typeof(ApplicationManager).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
                }
                var menu = new ADXRibbonMenu();
                typeof(ApplicationManager).GetMethod("OnCreateReplyWithTemplateRibbonMenu", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(manager, new object[] { menu, new ADXRibbonCreateMenuEventArgs(menu) });

                Assert.Empty(explorer.Searches);
                Assert.Empty(menu.Controls);
            }
        }

        [Fact]
        public void TheUpdateCheckReportsANewerAnEqualAnIgnoredVersionAndAServerError()
        {
            var port = FreePort();
            string query = null;
            using (var listener = new HttpListener())
            using (var env = new TestEnvironment())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var server = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            query = context.Request.Url.Query;
                            var found = context.Request.Url.AbsolutePath == "/update-check";
                            var xml = "<ProductUpdate><PublicVersion>2.1.0.0</PublicVersion><ProductChanges>" +
                                      "<ProductChangeLog LanguageCode=\"de\"><ChangeLog>Neue Vorlagen</ChangeLog></ProductChangeLog>" +
                                      "</ProductChanges></ProductUpdate>";
                            var body = Encoding.UTF8.GetBytes(found ? xml : "failure");
                            context.Response.StatusCode = found ? 200 : 500;
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }) { IsBackground = true };
                server.Start();
                var address = "http://127.0.0.1:" + port + "/update-check";
                var updates = env.Resolve<UpdateManager>();

                var newer = updates.CheckUpdate(address, "v1", new Version(2, 0, 0, 0));
                Assert.True(newer.IsUpdateAvailable);
                Assert.Equal(new Version(2, 1, 0, 0), newer.AvailableUpdate.PublicVersion);
                Assert.Equal("Neue Vorlagen", newer.AvailableUpdate.ProductChanges.Single().ChangeLog);
                Assert.Equal("?version=v1", query);

                var equal = updates.CheckUpdate(address, "v1", new Version(2, 1, 0, 0));
                Assert.False(equal.IsUpdateAvailable);
                Assert.False(equal.CheckFailed);

                Assert.False(updates.IsUpdateIgnored(newer.AvailableUpdate.PublicVersion));
                updates.IgnoreUpdate(newer.AvailableUpdate.PublicVersion);
                Assert.True(updates.IsUpdateIgnored(new Version(2, 1, 0, 0)));

                var failed = updates.CheckUpdate("http://127.0.0.1:" + port + "/broken", "v1", new Version(2, 0, 0, 0));
                Assert.True(failed.CheckFailed);
                Assert.False(failed.IsUpdateAvailable);
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
