-- Seed data of a new database (version 3), run after CreateDatabase.sql in the same transaction.
-- Salutations, closings and template texts are Velocity templates: $model is the
-- EmailTemplateModel of the mail (Firstname, Lastname, Salutation, Closing, ...), $fullname,
-- $institution and $department come from the User.* settings.

INSERT INTO [DatabaseInformation] ([Version]) VALUES (3)
GO

-- The root folder (Id 1) and a folder of sample templates (Id 2) beneath it.
INSERT INTO [EmailTemplateFolder] ([ParentFolderId], [Title], [Position], [IsExpanded], [Icon]) VALUES (NULL, N'Templates', 0, 1, NULL)
GO
INSERT INTO [EmailTemplateFolder] ([ParentFolderId], [Title], [Position], [IsExpanded], [Icon]) VALUES (1, N'Beispiele / Examples', 0, 1, NULL)
GO

-- Greetings for German and English, for a recipient whose name is known and for one whose name
-- is not. The informal salutations leave out a first name that is not known (a last name alone
-- counts as a known name).
INSERT INTO [Greeting] ([Language], [IsNameDetected], [GreetingFormPreference], [SalutationFormalFemale], [SalutationFormalMale], [SalutationInformalFemale], [SalutationInformalMale], [ClosingFormal], [ClosingInformal])
VALUES (N'de-DE', 1, N'LikeSenderInDoubtFormal', N'Sehr geehrte Frau $model.Lastname,', N'Sehr geehrter Herr $model.Lastname,', N'Hallo#if($model.Firstname) $model.Firstname#end,', N'Hallo#if($model.Firstname) $model.Firstname#end,', N'Mit freundlichen Grüßen
$fullname', N'Viele Grüße
$fullname')
GO
INSERT INTO [Greeting] ([Language], [IsNameDetected], [GreetingFormPreference], [SalutationFormalFemale], [SalutationFormalMale], [SalutationInformalFemale], [SalutationInformalMale], [ClosingFormal], [ClosingInformal])
VALUES (N'de-DE', 0, N'LikeSenderInDoubtFormal', N'Sehr geehrte Damen und Herren,', N'Sehr geehrte Damen und Herren,', N'Hallo,', N'Hallo,', N'Mit freundlichen Grüßen
$fullname', N'Viele Grüße
$fullname')
GO
INSERT INTO [Greeting] ([Language], [IsNameDetected], [GreetingFormPreference], [SalutationFormalFemale], [SalutationFormalMale], [SalutationInformalFemale], [SalutationInformalMale], [ClosingFormal], [ClosingInformal])
VALUES (N'en-US', 1, N'LikeSenderInDoubtFormal', N'Dear Ms. $model.Lastname,', N'Dear Mr. $model.Lastname,', N'Hi#if($model.Firstname) $model.Firstname#end,', N'Hi#if($model.Firstname) $model.Firstname#end,', N'Kind regards
$fullname', N'Best wishes
$fullname')
GO
INSERT INTO [Greeting] ([Language], [IsNameDetected], [GreetingFormPreference], [SalutationFormalFemale], [SalutationFormalMale], [SalutationInformalFemale], [SalutationInformalMale], [ClosingFormal], [ClosingInformal])
VALUES (N'en-US', 0, N'LikeSenderInDoubtFormal', N'Dear Sir or Madam,', N'Dear Sir or Madam,', N'Hello,', N'Hello,', N'Kind regards
$fullname', N'Best wishes
$fullname')
GO

-- Default settings.
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'DisplayFirstStartWindow', 1)
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'InspectorLayout', N'BottomSubpane')
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'CheckForUpdatesOnStartup', 1)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'ShowMissingAttachmentWarning', 1)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'RemoveRedundantReplyPrefixes', 1)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'ShowInDialog', 0)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'ShowTopTemplates', 1)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'VersioningFeature', 1)
GO
INSERT INTO [Setting] ([Name], [Boolean]) VALUES (N'MailInspector.TemplatesTreeView.EnableInFocusBadge', 1)
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'EditorFontFamilyName', N'Calibri')
GO
INSERT INTO [Setting] ([Name], [Decimal]) VALUES (N'EditorFontSize', 11)
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'PublicVersionsOfIgnoredUpdates', N'')
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'User.Firstname', N'')
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'User.Lastname', N'')
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'User.Fullname', N'')
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'User.Institution', N'')
GO
INSERT INTO [Setting] ([Name], [String]) VALUES (N'User.Department', N'')
GO

-- Sample templates (Ids 1 and 2) in the folder of examples, each with a German and an English
-- variant.
INSERT INTO [EmailTemplate] ([FolderId], [Title], [Icon], [Position], [ShortcutText], [SuggestionKeywords], [Usages], [LastUsageTime]) VALUES (2, N'Danke für Ihre Nachricht / Thank you for your message', NULL, 0, N'danke', N'Danke,Nachricht,thanks,message', 0, NULL)
GO
INSERT INTO [EmailTemplateVariant] ([EmailTemplateId], [Language], [GreetingForm], [Subject], [To], [Body], [BodyHtml], [BodyFormat])
VALUES (1, N'de-DE', NULL, NULL, NULL, N'$model.Salutation

vielen Dank für Ihre Nachricht. Ich kümmere mich darum und melde mich in Kürze bei Ihnen.

$model.Closing', N'<p>$model.Salutation</p>
<p>vielen Dank für Ihre Nachricht. Ich kümmere mich darum und melde mich in Kürze bei Ihnen.</p>
<p>$model.Closing</p>', N'PlainText')
GO
INSERT INTO [EmailTemplateVariant] ([EmailTemplateId], [Language], [GreetingForm], [Subject], [To], [Body], [BodyHtml], [BodyFormat])
VALUES (1, N'en-US', NULL, NULL, NULL, N'$model.Salutation

Thank you for your message. I will look into it and get back to you shortly.

$model.Closing', N'<p>$model.Salutation</p>
<p>Thank you for your message. I will look into it and get back to you shortly.</p>
<p>$model.Closing</p>', N'PlainText')
GO
INSERT INTO [EmailTemplate] ([FolderId], [Title], [Icon], [Position], [ShortcutText], [SuggestionKeywords], [Usages], [LastUsageTime]) VALUES (2, N'Terminvorschlag / Proposing a meeting', NULL, 1, N'termin', N'Termin,Besprechung,meeting,appointment', 0, NULL)
GO
INSERT INTO [EmailTemplateVariant] ([EmailTemplateId], [Language], [GreetingForm], [Subject], [To], [Body], [BodyHtml], [BodyFormat])
VALUES (2, N'de-DE', NULL, N'Terminvorschlag', NULL, N'$model.Salutation

gerne würde ich das mit Ihnen in einem kurzen Gespräch besprechen. Passt Ihnen ein Termin in den nächsten Tagen, vormittags um 10 Uhr?

$model.Closing', N'<p>$model.Salutation</p>
<p>gerne würde ich das mit Ihnen in einem kurzen Gespräch besprechen. Passt Ihnen ein Termin in den nächsten Tagen, <b>vormittags um 10 Uhr</b>?</p>
<p>$model.Closing</p>', N'Html')
GO
INSERT INTO [EmailTemplateVariant] ([EmailTemplateId], [Language], [GreetingForm], [Subject], [To], [Body], [BodyHtml], [BodyFormat])
VALUES (2, N'en-US', NULL, N'Proposing a meeting', NULL, N'$model.Salutation

I would be glad to talk this over with you in a short call. Would one of the next few days at 10 am suit you?

$model.Closing', N'<p>$model.Salutation</p>
<p>I would be glad to talk this over with you in a short call. Would one of the next few days <b>at 10 am</b> suit you?</p>
<p>$model.Closing</p>', N'Html')
GO
