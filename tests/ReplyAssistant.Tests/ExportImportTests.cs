using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using HarmonyLib;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Export;
using rad.ReplyAssistant.Core.UI.Export;
using Xunit;
using Api = rad.ReplyAssistant.Core.PublicApi.Export;

namespace ReplyAssistant.Tests
{
    public class ExportImportTests
    {
        static ExportImportTests()
        {
            // The template editors are WPF windows, which Mono lacks: the merge's call that closes an
            // open editor (none is open here) is left out.
            new Harmony("ReplyAssistant.Tests.Import").Patch(AccessTools.Method(typeof(ImportTemplatesWindowModel), "AssimilateImportNode"),
                transpiler: new HarmonyMethod(typeof(ExportImportTests), nameof(WithoutClosingEditors)));
        }

        private static IEnumerable<CodeInstruction> WithoutClosingEditors(IEnumerable<CodeInstruction> instructions)
        {
            var close = AccessTools.Method(typeof(ImportTemplatesWindowModel), "CloseEditWindow");
            foreach (var instruction in instructions)
            {
                if (!instruction.Calls(close))
                {
                    yield return instruction;
                    continue;
                }
                yield return new CodeInstruction(OpCodes.Pop) { labels = instruction.labels };
                yield return new CodeInstruction(OpCodes.Pop);
            }
        }

        private static Api.EmailTemplate Template(string title, string german, string english)
        {
            return new Api.EmailTemplate
            {
                Title = title, ShortcutText = title.ToLowerInvariant(), Position = 1,
                Variants = new List<Api.EmailTemplateVariant>
                {
                    new Api.EmailTemplateVariant { Language = "de-DE", Body = german, BodyHtml = "<p>" + german + "</p>", BodyFormat = TextFormat.Html, Subject = "Betreff" },
                    new Api.EmailTemplateVariant { Language = "en-US", Body = english, BodyHtml = "<p>" + english + "</p>", BodyFormat = TextFormat.PlainText }
                }
            };
        }

        private static void Import(string file, bool overriding = false)
        {
            var model = new ImportTemplatesWindowModel { ExportManager = new ExportManager(), ExportFilePath = file, OverrideExistingTemplates = overriding };
            model.Initialize();
            model.LoadExport();
            model.ImportTemplates();
        }

        [Fact]
        public void ExportedTemplatesComeBackEqualInAFreshDatabaseAndAReimportReplacesThemOnlyWhenOverriding()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var folder = new Api.EmailTemplateFolder { Title = "Vertrieb" };
                folder.Templates.Add(Template("Angebot", "Hallo $model.Firstname,\\lineanbei das Angebot.", "Hello"));
                folder.Templates.Add(Template("Absage", "Leider nein.", "Sorry, no."));
                var export = new Api.Export { RootFolder = new Api.EmailTemplateFolder { Title = "Export" } };
                export.RootFolder.ChildFolders.Add(folder);
                new ExportManager().SaveExport(export, file);

                using (var env = new TestEnvironment())
                {
                    Import(file);
                    Import(file);

                    using (var context = env.Context())
                    {
                        var imported = context.GetRootEmailTemplateFolder().EmailTemplateFolders.Single(f => f.Title == "Vertrieb");
                        Assert.Equal(new[] { "Absage", "Angebot" }, imported.EmailTemplates.Select(t => t.Title).OrderBy(t => t));
                        var offer = imported.EmailTemplates.Single(t => t.Title == "Angebot");
                        Assert.Equal("angebot", offer.ShortcutText);
                        var german = offer.EmailTemplateVariants.Single(v => v.Language == "de-DE");
                        Assert.Equal("Hallo $model.Firstname," + Environment.NewLine + "anbei das Angebot.", german.Body);
                        Assert.Equal("<p>Hallo $model.Firstname,\\lineanbei das Angebot.</p>", german.BodyHtml);
                        Assert.Equal(TextFormat.Html, german.BodyFormatAsEnum);
                        Assert.Equal("Betreff", german.Subject);
                        Assert.Equal(TextFormat.PlainText, offer.EmailTemplateVariants.Single(v => v.Language == "en-US").BodyFormatAsEnum);
                    }

                    // A changed template of the same title replaces the stored one only when overriding is chosen.
                    folder.Templates[0].Variants[0].Body = "Neu.";
                    new ExportManager().SaveExport(export, file);
                    Import(file);
                    Assert.StartsWith("Hallo", GermanOffer(env, out _));
                    Import(file, true);
                    Assert.Equal("Neu.", GermanOffer(env, out var count));
                    Assert.Equal(2, count);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static string GermanOffer(TestEnvironment env, out int templates)
        {
            using (var context = env.Context())
            {
                var imported = context.GetRootEmailTemplateFolder().EmailTemplateFolders.Single(f => f.Title == "Vertrieb");
                templates = imported.EmailTemplates.Count;
                return imported.EmailTemplates.Single(t => t.Title == "Angebot").EmailTemplateVariants.Single(v => v.Language == "de-DE").Body;
            }
        }

        [Fact]
        public void AFileThatIsNoExportIsRefusedWithTheLoadersMessage()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                File.WriteAllText(file, "<settings xmlns=\"http://example.com/other\"><a>1</a></settings>");
                var error = Assert.Throws<InvalidOperationException>(() => new ExportManager().LoadExportFromFile(file));
                Assert.Equal("The specified file is no ReplyAssistant export file", error.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
