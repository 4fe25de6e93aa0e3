-- Version 1 to 2: the tables Template, Recipient and TemplateMessage are renamed to EmailTemplate,
-- ContactInfo and EmailTemplateVariant. This script creates the new tables with the columns of the
-- old ones, in the same order; DatabaseMigratorV1ToV2 then copies the rows across.

CREATE TABLE [EmailTemplate] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [FolderId] BIGINT NOT NULL,
    [Title] NVARCHAR(1000) NOT NULL,
    [Icon] NTEXT NULL,
    [Position] INT NOT NULL,
    [ShortcutText] NVARCHAR(50) NOT NULL,
    [SuggestionKeywords] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_EmailTemplate] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_EmailTemplate_EmailTemplateFolder] FOREIGN KEY ([FolderId]) REFERENCES [EmailTemplateFolder] ([Id])
)
GO

CREATE TABLE [ContactInfo] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [EmailAddress] NVARCHAR(4000) NOT NULL,
    [Firstname] NVARCHAR(4000) NULL,
    [Lastname] NVARCHAR(4000) NULL,
    [Fullname] NVARCHAR(4000) NULL,
    [Gender] NVARCHAR(100) NULL,
    [GreetingForm] NVARCHAR(100) NOT NULL,
    [Language] NVARCHAR(20) NOT NULL,
    [Salutation] NTEXT NULL,
    [Closing] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_ContactInfo] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [EmailTemplateVariant] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [EmailTemplateId] BIGINT NOT NULL,
    [Language] NVARCHAR(20) NOT NULL,
    [GreetingForm] NVARCHAR(100) NULL,
    [Subject] NVARCHAR(4000) NULL,
    [To] NVARCHAR(4000) NULL,
    [Body] NTEXT NOT NULL,
    [BodyHtml] NTEXT NOT NULL,
    [BodyFormat] NVARCHAR(100) NOT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_EmailTemplateVariant] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_EmailTemplateVariant_EmailTemplate] FOREIGN KEY ([EmailTemplateId]) REFERENCES [EmailTemplate] ([Id])
)
GO

UPDATE [DatabaseInformation] SET [Version] = 2
GO
