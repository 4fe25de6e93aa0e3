using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Commons.Collections;
using Unity;
using NVelocity.App;
using NVelocity.Exception;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.PublicApi.Templating;
using rad.ReplyAssistant.Core.PublicApi.Templating.Directives;
using rad.ReplyAssistant.Core.Templating.Fields;
using rad.ReplyAssistant.Core.Tools;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace rad.ReplyAssistant.Core.Templating
{
   public partial class TemplateService
   {
      private static readonly Logger mLog = LogManager.GetLogger(typeof(TemplateService));
      private bool mNVelocityInitialized;
      private VelocityEngine mVelocityEngine;
      private readonly Regex mParagraphLineFeedRegex = new Regex(@"(<\/p>([\r\n])+)");
      private readonly Regex mTemplateFieldListRegex = new Regex(@"\[\$([^\]]+)\]");
      private readonly Regex mTemplateKeywordRegex = new Regex(@"%[^%\s]+%");
      private readonly TemplateKeywords mTemplateKeywords = new TemplateKeywords();
      /// <summary>
      /// Matches $a.b where a does not start with mail, model, resp, reply or template and has no
      /// underscore; $customer.Name matches, while $mailbox.X and $my_field.Name do not.
      /// </summary>
      private readonly Regex mMissingSubProperty = new Regex(@"\$(?!(?:mail|model|resp|reply|template))(?!\w*_)(\w+)\.(\w+)");
      /// <summary>
      /// Same as the detection pattern, but the second name must also be free of underscores, so
      /// $customer.first_name is left untouched.
      /// </summary>
      private readonly Regex mMissingSubPropertyFix = new Regex(@"\$(?!(?:mail|model|resp|reply|template))(?!\w*_)(\w+)\.(?!\w+_)(\w+)", RegexOptions.Compiled);
      [Dependency]
      public ISettingsService SettingsService { get; set; }
      /// <summary>
      /// Replacement templatecode that might contain html-code
      /// </summary>
      public string DeHtmlTemplateCode(string template)
      {
         InitNVelocityIfNeeded();
         // The lookbehind skips [$ field tokens; only $names directly followed by an encoded "<"
         // are passed through DeHtmlEncode.
         template = Regex.Replace(template, @"(?<!\[)\$[0-9a-zA-Z_\-\.]+(?=&lt;)", match => HtmlTools.DeEntitizeHtml(match.Value), RegexOptions.IgnoreCase | RegexOptions.Compiled);
         template = Regex.Replace(template, @"[0-9a-zA-Z_\-]+\.[0-9a-zA-Z_\-]+(?=&lt;)", match => HtmlTools.DeEntitizeHtml(match.Value), RegexOptions.Compiled);
         // Covers ${name and !{name; the closing brace is only looked ahead at, so it is not part
         // of the match.
         template = Regex.Replace(template, @"[\$\!][\{][0-9a-zA-Z_\-\.]+(?=[\}])", match => HtmlTools.DeEntitizeHtml(match.Value), RegexOptions.Compiled);
         return template;
      }
      public RenderedEmailTemplate RenderEmailTemplate(EmailTemplateVariant templateVariant,
                                                       EmailTemplateModel model,
                                                       TextFormat textFormat,
                                                       CultureInfo culture)
      {
         InitNVelocityIfNeeded();
         var result = new RenderedEmailTemplate();
         result.InitVariant(model);
         var priorCulture = Thread.CurrentThread.CurrentCulture;
         var priorUICulture = Thread.CurrentThread.CurrentUICulture;
         try
         {
            // Formatting during rendering follows the requested culture; the finally block
            // restores both thread cultures even when the format check throws.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            string textTemplate;
            if (textFormat == TextFormat.Html)
            {
               textTemplate = templateVariant.BodyHtml;
               textTemplate = DeHtmlTemplateCode(textTemplate);
            }
            else if (textFormat == TextFormat.PlainText)
            {
               textTemplate = templateVariant.Body;
            }
            else
            {
               throw new ArgumentOutOfRangeException("textFormat");
            }
            // Body, header and subject are joined only to detect fields across all three; the
            // parts are still rendered separately below.
            var code = textTemplate + Environment.NewLine +
                       templateVariant.To + Environment.NewLine +
                       templateVariant.Subject;
            code = FixMissingSubPropertyFieldNamesInTokens(code);
            code = ReplaceTokensWithPropertyValue(code);
            if (HasFields(code))
            {
               if (HasFieldList(code))
               {
                  // When the specification needs no content, HasFields is cleared here so the
                  // rendering block below runs.
                  var contentRequired = TryReadTemplateSpecification(code, model, out var canceled);
                  result.IsCanceled = canceled;
                  if (!contentRequired)
                  {
                     result.HasFields = false;
                  }
               }
            }
            // While HasFields stays set, or when the fields dialog was cancelled, the three parts are
            // left unrendered.
            if (!result.HasFields && !result.IsCanceled)
            {
               var bodyResult = RenderTemplate(textTemplate, model);
               result.Body = bodyResult.RenderedTemplate;
               result.HasFields = bodyResult.HasFields;
               result.Errors.AddRange(bodyResult.Errors);

               // Only the body render may call TryReadTemplateSpecification; header and subject
               // never do. HasFields is kept when any of the three parts has fields, so a body
               // with fields still counts when the header and subject have none.
               var headerResult = RenderTemplate(templateVariant.To, model, showFielsDialog: false);
               result.To = headerResult.RenderedTemplate;
               result.HasFields |= headerResult.HasFields;
               result.Errors.AddRange(headerResult.Errors);

               var subjectResult = RenderTemplate(templateVariant.Subject, model, showFielsDialog: false);
               result.Subject = subjectResult.RenderedTemplate;
               result.HasFields |= subjectResult.HasFields;
               result.Errors.AddRange(subjectResult.Errors);
            }
         }
         finally
         {
            Thread.CurrentThread.CurrentCulture = priorCulture;
            Thread.CurrentThread.CurrentUICulture = priorUICulture;
         }

         // Errors from all three parts are logged once, after the thread cultures are back.
         if (result.Errors.Any() && mLog.IsWarnEnabled)
         {
            mLog.Warn("Errors in active Email-Template: {0}", templateVariant);
            foreach (var error in result.Errors)
            {
               mLog.Warn(error);
            }
         }
         return result;
      }

      #region Internal methods

      public TemplateRenderResult RenderTemplate(string template, EmailTemplateModel model, bool showFielsDialog = true)
      {
         var result = new TemplateRenderResult(template);

         // Null or empty input gives an empty string without touching the engine.
         if (string.IsNullOrEmpty(template))
         {
            result.RenderedTemplate = string.Empty;
         }
         else
         {
            template = FixMissingSubPropertyFieldNamesInTokens(template);
            template = ReplaceTemplateKeywords(template, model);
            // Text without either marker skips token replacement and NVelocity and is returned
            // after the sub-property fix and the keywords only.
            if (HasFields(template))
            {
               result.HasFields = true;
               template = ReplaceTokensWithPropertyValue(template);
               if (showFielsDialog)
               {
                  if (HasFieldList(template))
                  {
                     TryReadTemplateSpecification(template, model, out var canceled);
                     result.IsCanceled = canceled;
                  }
               }
               // A [$_list.X] marker comes out as X, a [$name] field token as the value of the field of that name.
               template = mTemplateFieldListRegex.Replace(template, match => match.Groups[1].Value.StartsWith("_list.", StringComparison.Ordinal)
                  ? match.Groups[1].Value.Substring("_list.".Length)
                  : Convert.ToString(model.Fields.FirstOrDefault(field => field.Name == match.Groups[1].Value)?.Value));
               InitNVelocityIfNeeded();
               var parseResult = ProcessTemplate(template, model);
               result.Errors.AddRange(parseResult.Errors);
               result.RenderedTemplate = parseResult.Result;
            }
            else
            {
               result.RenderedTemplate = template;
            }
         }

         return result;
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Initializes the nVelocity(velocity for .Net), if it didn't happen already.
      /// </summary>
      private void InitNVelocityIfNeeded()
      {
         // The flag is set only after Init succeeds, so a failed Init is retried on the next call.
         if (mNVelocityInitialized)
         {
            return;
         }

         InitNVelocity();
      }

      /// <summary>
      /// Replaces tokens(like [$template]) with their actual values.
      /// </summary>
      private string ReplaceTokensWithPropertyValue(string template)
      {
         // Group 1 is the whole match, so "</p>\r\n" becomes "[$_list.</p>\r\n]"; a run of several
         // line breaks stays inside one token.
         template = mParagraphLineFeedRegex.Replace(template, match => string.Format("[$_list.{0}]", match.Groups[1].Value));
         template = template.Replace("[$nbsp]", "&nbsp;");
         template = template.Replace("[$columnmarker]", "|");

         return template;
      }

      /// <summary>
      /// Replaces the keywords of TemplateKeywords (%FirstName%, %Vorname%, ...) with their values
      /// from the model, dates and numbers in the current culture. Unknown keywords, and those whose
      /// value the model does not hold, stay as they are; so does %Cursor%, which the insertion handles.
      /// </summary>
      private string ReplaceTemplateKeywords(string template, EmailTemplateModel model)
      {
         return mTemplateKeywordRegex.Replace(template, match => mTemplateKeywords.ExistsLocalizedKeyword(match.Value)
            ? GetTemplateKeywordValue(mTemplateKeywords.GetKeyword(match.Value), model) ?? match.Value
            : match.Value);
      }

      /// <summary>
      /// The value of an English keyword. Long means two digits, Short no leading zero; Hour is the
      /// 12-hour clock (0 to 11) and HourOfDay runs from 0 to 23, as in Java's Calendar.
      /// </summary>
      private string GetTemplateKeywordValue(string keyword, EmailTemplateModel model)
      {
         var now = model.CurrentDate;
         var received = model.ReceivedDate;
         var format = CultureInfo.CurrentCulture.DateTimeFormat;
         switch (keyword)
         {
            case "%FirstName%": return model.Firstname;
            case "%LastName%": return model.Lastname;
            case "%FullName%": return model.Fullname;
            case "%EmailAddress%": return model.MailReceiverAddress;
            case "%CompanyName%": return model.Company;
            case "%MailDate%": return received?.ToString("d");
            case "%MailTime%": return received?.ToString("t");
            case "%MailWeekday%": return received?.ToString("dddd");
            case "%CurrentDate%": return now.ToString("d");
            case "%CurrentTime%": return now.ToString("t");
            case "%CurrentWeekday%": return now.ToString("dddd");
            case "%CurrentDayOfWeek%": return ((now.DayOfWeek - format.FirstDayOfWeek + 7) % 7 + 1).ToString();
            case "%CurrentDayOfMonth%": return now.Day.ToString();
            case "%CurrentDayOfYear%": return now.DayOfYear.ToString();
            case "%CurrentWeekOfYear%": return format.Calendar.GetWeekOfYear(now, format.CalendarWeekRule, format.FirstDayOfWeek).ToString();
            case "%CurrentMonthOfYear%": return now.Month.ToString();
            case "%CurrentYear%": return now.Year.ToString();
            case "%CurrentYearLong%": return (now.Year % 100).ToString("00");
            case "%CurrentYearShort%": return (now.Year % 100).ToString();
            case "%CurrentHour%":
            case "%CurrentHourShort%": return (now.Hour % 12).ToString();
            case "%CurrentHourLong%": return (now.Hour % 12).ToString("00");
            case "%CurrentHourOfDay%":
            case "%CurrentHourOfDayShort%": return now.Hour.ToString();
            case "%CurrentHourOfDayLong%": return now.Hour.ToString("00");
            case "%CurrentMinute%": return now.Minute.ToString();
            case "%CurrentSecond%": return now.Second.ToString();
            case "%CurrentMillisecond%": return now.Millisecond.ToString();
            case "%AttachmentNames%": return GetAttachmentNames(model.MailItem, ", ");
            case "%AttachmentNamesLinebreak%": return GetAttachmentNames(model.MailItem, Environment.NewLine);
            case "%FullSenderName%": return SettingsService.GetSettingValue<string>(Constants.SettingFullname);
            case "%Language%": return model.CultureId?.NativeName;
            case "%Language_Abbreviation%": return model.CultureId?.TwoLetterISOLanguageName;
            default: return null;
         }
      }

      /// <summary>
      /// The file names of the mail's attachments, joined by the separator; null without a mail.
      /// </summary>
      private static string GetAttachmentNames(MailItem mailItem, string separator)
      {
         if (mailItem == null)
         {
            return null;
         }
         var attachments = mailItem.Attachments;
         try
         {
            // Attachments is 1-based; each attachment is released once its name is read.
            return string.Join(separator, Enumerable.Range(1, attachments.Count).Select(i =>
            {
               var attachment = attachments[i];
               try
               {
                  return attachment.FileName;
               }
               finally
               {
                  Marshal.ReleaseComObject(attachment);
               }
            }).ToList());
         }
         finally
         {
            Marshal.ReleaseComObject(attachments);
         }
      }

      /// <summary>
      /// Creates a new context, that contains all of our objects, that we want to use in
      /// the template.
      /// </summary>
      private NVelocity.Context.IContext CreateNewContext(EmailTemplateModel model)
      {
         var context = new TemplateContext();
         context.Put(Constants.TemplateModelRepresentation, model);
         context.Put(Constants.TemplateResponseRepresentation, model.Response);
         context.Put(Constants.TemplateReplyRepresentation, model.Reply);
         context.Put(Constants.TemplateMailRepresentation, model.MailItem);
         context.Put(Constants.TemplateRepresentation, new TemplateApi(model));

         context.Put("date", model.CurrentDate);
         context.Put("html", model.Html);
         context.Put("esc", model.EscTool);
         context.Put("institution", SettingsService.GetSettingValue<string>(Constants.SettingInstitution));
         context.Put("department", SettingsService.GetSettingValue<string>(Constants.SettingDepartment));
         context.Put("fullname", SettingsService.GetSettingValue<string>(Constants.SettingFullname));
         context.Put("list", model.ValuesByList);
         // ActiveContact must be non-null, or building the context throws.
         context.Put("currentcontact", model.ActiveContact.Fullname);
         context.Put("_outlook", model.Outlook);
         context.Put("_response", model.Replies);

         context.Put("_mail", model.Replies);

         context.Put("_reply", new ReplySections(model));
         // Additional properties are put last, after the fixed entries.
         foreach (var pair in model.AdditionalValues)
         {
            context.Put(pair.Key, pair.Value);
         }

         return context;
      }

      /// <summary>
      /// Detects if template specification is required
      /// by the available tokens
      /// </summary>
      private bool HasFieldList(string template)
      {
         // Either a [$...] list token or a bare sub-property token requires a specification.
         return mTemplateFieldListRegex.IsMatch(template) || mMissingSubProperty.IsMatch(template);
      }

      /// <summary>
      /// Detects if the template needs fields to be filled in
      /// </summary>
      private bool HasFields(string template)
      {
         return template.Contains(Constants.TemplateFieldListMarker) || template.Contains(Constants.TemplatePropertyMarker);
      }

      /// <summary>
      /// Sets up all our required tools, that we use in the template.
      /// </summary>
      private void InitNVelocity()
      {
         mVelocityEngine = new VelocityEngine();
         var runtimeProperties = new ExtendedProperties();
         runtimeProperties.SetProperty("file.resource.loader.path", null);
         var tempList = new ArrayList();
         tempList.Add(Constants.TemplateModelRepresentation);
         tempList.Add(Constants.TemplateResponseRepresentation);
         tempList.Add(Constants.TemplateReplyRepresentation);
         tempList.Add(Constants.TemplateMailRepresentation);
         tempList.Add(Constants.TemplateRepresentation);
         runtimeProperties.SetProperty("velocimacro.library", tempList);
         // The template directives, by type name separated by ';'.
         runtimeProperties.SetProperty("userdirective", string.Join(";", new[]
         {
            typeof(AddAttachmentDirective), typeof(AddToDirective), typeof(ChangeSubjectDirective),
            typeof(ChangeToDirective), typeof(VisualBasicCodeDirective)
         }.Select(type => type.AssemblyQualifiedName)));
         mVelocityEngine.Init(runtimeProperties);
         mNVelocityInitialized = true;
      }

      /// <summary>
      /// Process the template. Some first minor fixes, that we need to
      /// have. And then building the html-body; that contains the result of
      /// the nvelocity based rendering.
      /// </summary>
      private TemplateParseResult ProcessTemplate(string template, EmailTemplateModel model)
      {
         var result = new TemplateParseResult();

         try
         {
            using (var sw = new StringWriter())
            {
               var context = CreateNewContext(model);
               // "template.vm" is only the log name NVelocity uses in its messages; no file is
               // loaded.
               mVelocityEngine.Evaluate(context, sw, "template.vm", template);
               result.Result = sw.ToString();
            }
         }
         catch (ParseErrorException ex)
         {
            result.Errors.Add(ex.Message);
            if (mLog.IsErrorEnabled)
            {
               mLog.Warn("Error parsing template: ", ex);
            }
         }

         return result;
      }

      /// <summary>
      /// Reads the fields the template asks for: every [$name] token names a text field of the
      /// model, unless the model already has a field of that name. Tokens whose name starts with
      /// an underscore, such as the [$_list.] markers, are no fields. Fields of the template that
      /// are not filled yet are asked for in the fields dialog, which marks them filled when it
      /// closes, so later calls for the same model do not ask again. Returns whether the template
      /// required content from the user; canceled tells whether the user cancelled the dialog.
      /// </summary>
      private bool TryReadTemplateSpecification(string template, EmailTemplateModel model, out bool canceled)
      {
         canceled = false;
         var contentRequired = false;
         foreach (var name in mTemplateFieldListRegex.Matches(template).Cast<Match>().Select(match => match.Groups[1].Value).Distinct())
         {
            if (name.StartsWith("_", StringComparison.Ordinal))
            {
               continue;
            }
            var field = model.Fields.FirstOrDefault(existing => existing.Name == name);
            if (field == null)
            {
               field = new TextTemplateField(name);
               model.Fields.Add(field);
            }
            contentRequired |= !field.IsFilled;
         }
         if (contentRequired)
         {
            canceled = !ShowFieldsDialog(model);
         }
         return contentRequired;
      }

      /// <summary>
      /// Kept apart from TryReadTemplateSpecification, so that only a render that really asks
      /// for fields needs WPF.
      /// </summary>
      private static bool ShowFieldsDialog(EmailTemplateModel model)
      {
         var dialog = new UI.Templating.Fields.EmailTemplateFieldsDialog { EmailTemplateModel = model };
         return dialog.ShowDialog() == true;
      }

      /// <summary>
      /// Looks for situations where fieldnames are used as part of tokens or
      /// are directly expressed as property of the context.
      /// </summary>
      private string FixMissingSubPropertyFieldNamesInTokens(string template)
      {
         template = mMissingSubPropertyFix.Replace(template, match =>
         {
            if (Constants.TemplateKeywords.Contains(match.Groups[1].Value))
            {
               // Known keywords are rewritten to the form b">value</ built from the captured
               // names; unknown first names keep the original token.
               return string.Format("{0}\">{1}</", match.Groups[2].Value, Constants.TemplateKeywords[match.Groups[1].Value]);
            }
            return match.Value;
         });
         // This runs after the regex pass, so the I_hid keyword value is turned back into the
         // literal I_hid even where the pass above just produced it.
         template = template.Replace(Constants.TemplateKeywords["I_hid"], "I_hid");
         return template;
      }

      #endregion
   }
}
