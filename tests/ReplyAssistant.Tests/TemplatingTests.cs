using System;
using System.Globalization;
using System.IO;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Templating.Fields;
using rad.ReplyAssistant.Core.Tools;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class TemplatingTests
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        private static EmailTemplateModel Model()
        {
            var model = new EmailTemplateModel
            {
                Firstname = "Anna", Lastname = "Müller", Gender = Gender.Female, Company = "Beispiel GmbH",
                MailReceiverAddress = "anna.mueller@example.com", CurrentDate = new DateTime(2024, 5, 17), CultureId = German
            };
            return model;
        }

        private static RenderedEmailTemplate Render(EmailTemplateVariant variant, EmailTemplateModel model, TextFormat format = TextFormat.PlainText)
        {
            return DependencyManager.Current.Resolve<TemplateService>().RenderEmailTemplate(variant, model, format, German);
        }

        [Fact]
        public void AGermanTemplateRendersModelValuesConditionsAndLoops()
        {
            using (new TestEnvironment())
            {
                DependencyManager.Current.Resolve<ISettingsService>().SetSettingValue("User.Fullname", "Eva Example");
                var model = Model();
                model.AdditionalValues["positionen"] = new[] { "Beratung", "Umsetzung" };
                var variant = new EmailTemplateVariant
                {
                    Language = "de-DE",
                    To = "$model.MailReceiverAddress",
                    Subject = "Ihr Angebot für $model.Company",
                    Body = "#if($model.Gender == \"Female\")Sehr geehrte Frau#{else}Sehr geehrter Herr#end $model.Lastname,\n" +
                           "Positionen: #foreach($p in $positionen)$p; #end\n" +
                           "Stand $model.CurrentDate.ToString(\"d\")\n$fullname"
                };

                var result = Render(variant, model);

                Assert.Empty(result.Errors);
                Assert.Equal("anna.mueller@example.com", result.To);
                Assert.Equal("Ihr Angebot für Beispiel GmbH", result.Subject);
                Assert.Equal("Sehr geehrte Frau Müller,\nPositionen: Beratung; Umsetzung; Stand 17.05.2024\nEva Example", result.Body);

                model.Gender = Gender.Male;
                Assert.StartsWith("Sehr geehrter Herr Müller,", Render(variant, model).Body);
            }
        }

        [Fact]
        public void AnHtmlVariantKeepsItsMarkupAndTheMarkersBecomeWhatTheTokensStandFor()
        {
            using (new TestEnvironment())
            {
                var model = Model();
                model.Fields.Add(new TextTemplateField("Kunde") { Value = "Firma Nord", IsFilled = true });
                var variant = new EmailTemplateVariant
                {
                    Body = "Hallo [$Kunde] x",
                    BodyHtml = "<p>Hallo <b>$model.Firstname</b>,[$nbsp]A[$columnmarker]B</p>\r\n<p>Zeile 2 [$Kunde]</p>\r\n"
                };

                var result = Render(variant, model, TextFormat.Html);

                Assert.Empty(result.Errors);
                Assert.False(result.IsCanceled);
                Assert.Equal("<p>Hallo <b>Anna</b>,&nbsp;A|B</p>\r\n<p>Zeile 2 Firma Nord</p>\r\n", result.Body);
                Assert.Equal("Hallo Firma Nord x", Render(variant, model).Body);
            }
        }

        // The keywords of TemplateKeywords, English or German, get the values of the mail answered,
        // of now, of the reply and of the user; those the model has no value for stay.
        [Fact]
        public void TemplateKeywordsAreReplacedWithTheValuesOfTheModel()
        {
            using (var env = new TestEnvironment())
            {
                env.Resolve<ISettingsService>().SetSettingValue("User.Fullname", "Eva Example");
                var model = env.Resolve<EmailService>().CreateEmailTemplateModel(new MailMessage
                {
                    FromEmailAddress = "anna.schmidt@beispiel-gmbh.de", FromName = "Anna Schmidt", ReceivedDate = new DateTime(2026, 3, 3, 9, 5, 0),
                    Subject = "Rückfrage", Body = "Sehr geehrter Herr Wagner,\r\nkönnen Sie mir die Rechnung erläutern?\r\nMit freundlichen Grüßen\r\nAnna Schmidt"
                });
                var variant = new EmailTemplateVariant { Body = "Hallo %FirstName%, danke für Ihre Mail vom %MailDatum%. Stand %AktuellesJahr%, Sprache %Language_Abbreviation%." };

                Assert.Equal($"Hallo Anna, danke für Ihre Mail vom 03.03.2026. Stand {DateTime.Now.Year}, Sprache de.", Render(variant, model).Body);

                var reply = env.Outlook.Receive("Anna Schmidt", "anna.schmidt@beispiel-gmbh.de", "Rückfrage", "Hallo").Reply();
                foreach (var name in new[] { "Rechnung.pdf", "Positionen.xlsx" })
                {
                    File.WriteAllText(Path.Combine(env.Folder, name), "x");
                    reply.Attachments.Add(Path.Combine(env.Folder, name));
                }
                model.MailItem = reply;
                model.CurrentDate = new DateTime(2003, 2, 9, 21, 7, 8, 9);
                variant.Body = "%MailZeit% %MailWeekday%|%CurrentDate% %AktuelleZeit% %CurrentWeekday% %CurrentDayOfWeek% %AktuellerTagDesMonats% " +
                               "%CurrentDayOfYear% %CurrentWeekOfYear% %CurrentMonthOfYear% %CurrentYearLong% %CurrentYearShort%|%CurrentHour% " +
                               "%CurrentHourLong% %CurrentHourShort% %CurrentHourOfDay% %AktuelleStundeDesTagesLang% %CurrentHourOfDayShort% " +
                               "%CurrentMinute% %CurrentSecond% %CurrentMillisecond%|%Anhangsnamen%|%AttachmentNamesLinebreak%|%VollerAbsenderName%|" +
                               "%Sprache%|%CompanyName% %Cursor% %Unbekannt%";

                Assert.Equal("09:05 Dienstag|09.02.2003 21:07 Sonntag 7 9 40 6 2 03 3|9 09 9 21 21 21 7 8 9|Rechnung.pdf, Positionen.xlsx|" +
                             "Rechnung.pdf" + Environment.NewLine + "Positionen.xlsx|Eva Example|" + German.NativeName + "|%CompanyName% %Cursor% %Unbekannt%",
                    Render(variant, model).Body);
            }
        }

        [Fact]
        public void ASyntaxErrorComesBackWithItsLine()
        {
            using (new TestEnvironment())
            {
                var variant = new EmailTemplateVariant { Body = "Hallo $model.Firstname,\nwie besprochen #end\nbis bald", Subject = "Betreff" };

                var result = Render(variant, Model());

                Assert.True(result.HasErrors);
                Assert.Contains("line 2", Assert.Single(result.Errors));
                Assert.Equal("Betreff", result.Subject);
            }
        }

        [Fact]
        public void FieldsInTheBodyCountEvenWhenTheSubjectHasNone()
        {
            using (new TestEnvironment())
            {
                var variant = new EmailTemplateVariant { Body = "Hallo $model.Firstname,", Subject = "Angebot" };

                var result = Render(variant, Model());

                Assert.True(result.HasFields);
                Assert.Equal("Hallo Anna,", result.Body);
            }
        }

        [Fact]
        public void TheTemplateApiFieldFunctionsAnswerTheValuesSetInTheModel()
        {
            using (new TestEnvironment())
            {
                var model = Model();
                model.Fields.Add(new TextTemplateField("Kunde") { Value = "Firma Nord", IsFilled = true });
                model.Fields.Add(new NumericTemplateField("Betrag") { Value = 1234.5, IsFilled = true });
                model.Fields.Add(new YesNoTemplateField("Eilig") { Value = true, IsFilled = true });
                model.Fields.Add(new DateTemplateField("Termin") { Value = new DateTime(2024, 12, 24), IsFilled = true });
                model.Fields.Add(new ChoiceTemplateField("Versand", new[] { "Post", "Bote" }) { Value = "Bote", IsFilled = true });
                var variant = new EmailTemplateVariant
                {
                    Body = "$template.TextField(\"Kunde\")|$template.NumericField(\"Betrag\", \"N2\")|" +
                           "#if($template.YesNoField(\"Eilig\"))eilig#end|$template.DateField(\"Termin\", \"dd.MM.yyyy\")|" +
                           "$template.ChoiceField(\"Versand\")|$template.GetFieldValue(\"Kunde\")|$template.NumericField(\"Fehlt\", \"N1\")"
                };

                var result = Render(variant, model);

                Assert.Empty(result.Errors);
                Assert.Equal("Firma Nord|1.234,50|eilig|24.12.2024|Bote|Firma Nord|0,0", result.Body);
            }
        }

        [Fact]
        public void TheEditorsSpellCheckWordListIsEmbeddedUnderTheNameItReads()
        {
            // EditEmailTemplateWindow.LoadDictionary asks for en-US, the core's culture being neutral.
            Assert.Equal("", typeof(ApplicationManager).Assembly.GetName().CultureInfo.Name);
            using (var reader = new StreamReader(ReflectionHelper.GetManifestRersourceStream<ApplicationManager>("Core.Res.dict_en-US.xdf")))
            {
                Assert.Contains("regards", reader.ReadToEnd().Split('\n'));
            }
        }
    }
}
