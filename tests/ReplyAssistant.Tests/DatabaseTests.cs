using System;
using System.IO;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Settings;
using rad.ReplyAssistant.Core.UI.Templating;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void ANewDatabaseComesFromTheScriptsWithVersion3AndTheSeedData()
        {
            using (var env = new TestEnvironment())
            using (var context = env.Context())
            {
                Assert.Equal(3, env.Database.GetDatabaseVersion(env.Database.GetDatabaseFilePath()));

                var root = context.GetRootEmailTemplateFolder();
                Assert.Null(root.ParentFolderId);
                var samples = context.GetEmailTemplateFoldersByParentFolderId(root.Id).Single();
                var templates = context.GetEmailTemplatesByFolderId(samples.Id).ToList();
                Assert.Equal(2, templates.Count);
                Assert.All(templates, t => Assert.Equal(new[] { "de-DE", "en-US" }, t.EmailTemplateVariants.Select(v => v.Language).OrderBy(l => l)));

                Assert.StartsWith("Sehr geehrte Frau", context.GetGreeting("de-DE", true).SalutationFormalFemale);
                Assert.Equal("Dear Sir or Madam,", context.GetGreeting("en-US", false).SalutationFormalMale);
            }
        }

        [Fact]
        public void AFileOfANewerVersionIsRefused()
        {
            using (var env = new TestEnvironment())
            {
                var path = env.Database.GetDatabaseFilePath();
                using (var command = env.Database.GetDatabaseConnection().CreateCommand())
                {
                    command.CommandText = "UPDATE [DatabaseInformation] SET [Version] = @version";
                    command.Parameters.AddWithValue("@version", DatabaseManager.CurrentDatabaseVersion + 1);
                    command.ExecuteNonQuery();
                }
                env.Database.CloseDatabaseConnection();

                var error = Assert.Throws<InvalidOperationException>(() => new DatabaseManager().ConnectToDatabase());
                Assert.Contains("newer version", error.Message);
                Assert.Equal(DatabaseManager.CurrentDatabaseVersion + 1, env.Database.GetDatabaseVersion(path));
            }
        }

        [Fact]
        public void ATemplateWithTwoVariantsSavedInATransactionIsReadBackThroughTheFolderTree()
        {
            using (var env = new TestEnvironment())
            {
                using (var context = env.Context())
                using (var transaction = context.BeginTransaction())
                {
                    var folder = new EmailTemplateFolder { Title = "Kunden" };
                    context.GetRootEmailTemplateFolder().EmailTemplateFolders.Add(folder);
                    context.EmailTemplateFolders.InsertOnSubmit(folder);
                    folder.EmailTemplates.Add(NewTemplate("Angebot"));
                    context.EmailTemplates.InsertOnSubmit(folder.EmailTemplates.Single());
                    context.SaveChanges();
                    transaction.Commit();
                }

                using (var context = env.Context())
                {
                    var folder = context.GetRootEmailTemplateFolder().EmailTemplateFolders.Single(f => f.Title == "Kunden");
                    var template = folder.EmailTemplates.Single();
                    Assert.Equal("Angebot", template.Title);
                    var variants = template.EmailTemplateVariants.OrderBy(v => v.Language).ToList();
                    Assert.Equal(new[] { "de-DE", "en-US" }, variants.Select(v => v.Language));
                    Assert.Equal("Hallo $model.Firstname,", variants[0].Body);
                    Assert.Equal(TextFormat.Html, variants[1].BodyFormatAsEnum);
                    Assert.Equal("<p>Hello</p>", variants[1].BodyHtml);
                    Assert.Equal(template.Id, context.GetTemplatesIdsContainedInFolder(folder.Id).Single());
                }

                // The editor refuses a blank name, and reports the errors of every variant.
                using (var editor = env.Resolve<EditEmailTemplateWindowModel>())
                {
                    editor.TemplateId = 3;
                    editor.Initialize();
                    editor.EmailTemplate.Title = "   ";
                    Assert.False(editor.Save());
                    Assert.Equal("Please enter a name for this template", editor.ValidationErrors.Single().ErrorMessage);
                    editor.EmailTemplate.Title = "Angebot";
                    foreach (var variant in editor.Variants)
                    {
                        variant.Body = " ";
                    }
                    Assert.False(editor.Save());
                    Assert.Equal(2, editor.ValidationErrors.Count);
                }
            }
        }

        [Fact]
        public void ARolledBackTransactionLeavesNothing()
        {
            using (var env = new TestEnvironment())
            {
                int templates, variants;
                using (var context = env.Context())
                using (var transaction = context.BeginTransaction())
                {
                    templates = context.EmailTemplates.Count();
                    variants = context.EmailTemplateVariants.Count();
                    var template = NewTemplate("Verworfen");
                    context.GetRootEmailTemplateFolder().EmailTemplates.Add(template);
                    context.EmailTemplates.InsertOnSubmit(template);
                    context.SaveChanges();
                    transaction.Rollback();
                }

                using (var context = env.Context())
                {
                    Assert.Equal(templates, context.EmailTemplates.Count());
                    Assert.Equal(variants, context.EmailTemplateVariants.Count());
                    Assert.False(context.EmailTemplates.Any(t => t.Title == "Verworfen"));
                }
            }
        }

        [Fact]
        public void TheMostFrequentlyUsedTemplatesComeFirst()
        {
            using (var env = new TestEnvironment())
            {
                using (var context = env.Context())
                {
                    context.UpdateTemplateUsage(2);
                    context.UpdateTemplateUsage(2);
                    context.UpdateTemplateUsage(1);
                }

                using (var context = env.Context())
                {
                    Assert.Equal(new long[] { 2, 1 }, context.GetMostFrequentUsedTemplateIds().ToArray());
                    Assert.Equal(2, context.GetEmailTemplateById(2).Usages);
                }
            }
        }

        [Fact]
        public void ABackupIsRestoredWithItsSettingsAndAFileTooSmallIsRefused()
        {
            using (var env = new TestEnvironment())
            {
                // The settings window's backup and restore buttons hand the file to BackupManager.
                var window = env.Resolve<SettingsWindowModel>();
                var backup = Path.Combine(env.Folder, "backup.sdf");
                Assert.True(window.BackupSettingsAndTemplates(backup));

                using (var context = env.Context())
                using (var transaction = context.BeginTransaction())
                {
                    context.DeleteEmailTemplate(1);
                    context.SaveChanges();
                    transaction.Commit();
                }
                var settings = env.Resolve<ISettingsService>();
                settings.SetSettingValue("User.Fullname", "Eva Example");

                var tooSmall = Path.Combine(env.Folder, "small.sdf");
                File.WriteAllBytes(tooSmall, new byte[1024]);
                Assert.False(window.RestoreSettingsAndTemplates(tooSmall));
                // The live database chosen as the backup cannot be copied once it is moved aside: it is put back.
                Assert.False(window.RestoreSettingsAndTemplates(env.Database.GetDatabaseFilePath()));
                using (var context = env.Context())
                {
                    Assert.False(context.ExistsEmailTemplate(1));
                }

                Assert.True(window.RestoreSettingsAndTemplates(backup));
                using (var context = env.Context())
                {
                    Assert.Equal(2, context.GetEmailTemplateById(1).EmailTemplateVariants.Count);
                }
                Assert.Equal("", settings.GetSettingValue<string>("User.Fullname"));
            }
        }

        internal static EmailTemplate NewTemplate(string title)
        {
            var template = new EmailTemplate { Title = title, ShortcutText = string.Empty };
            template.EmailTemplateVariants.Add(new EmailTemplateVariant
            {
                Language = "de-DE", Body = "Hallo $model.Firstname,", BodyHtml = "<p>Hallo</p>", BodyFormatAsEnum = TextFormat.PlainText
            });
            template.EmailTemplateVariants.Add(new EmailTemplateVariant
            {
                Language = "en-US", Body = "Hello", BodyHtml = "<p>Hello</p>", BodyFormatAsEnum = TextFormat.Html
            });
            return template;
        }
    }
}
