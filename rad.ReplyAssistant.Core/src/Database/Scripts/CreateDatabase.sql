-- Schema of database version 3, from the mapping attributes of the entities in Database/.
-- SQL Server Compact runs one statement per command: every statement is a batch of its own,
-- ended by a line holding only GO.

CREATE TABLE [DatabaseInformation] (
    [Version] BIGINT NOT NULL
)
GO

CREATE TABLE [EmailTemplateFolder] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [ParentFolderId] BIGINT NULL,
    [Title] NVARCHAR(1000) NOT NULL,
    [Position] SMALLINT NOT NULL,
    [IsExpanded] BIT NOT NULL,
    [Icon] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_EmailTemplateFolder] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_EmailTemplateFolder_EmailTemplateFolder] FOREIGN KEY ([ParentFolderId]) REFERENCES [EmailTemplateFolder] ([Id])
)
GO

-- SuggestionKeywords may be null (CanBeNull in the mapping): nothing but the seed data fills it.
CREATE TABLE [EmailTemplate] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [FolderId] BIGINT NOT NULL,
    [Title] NVARCHAR(1000) NOT NULL,
    [Icon] NTEXT NULL,
    [Position] INT NOT NULL,
    [ShortcutText] NVARCHAR(50) NOT NULL,
    [SuggestionKeywords] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    [Usages] BIGINT NOT NULL DEFAULT 0,
    [LastUsageTime] DATETIME NULL,
    CONSTRAINT [PK_EmailTemplate] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_EmailTemplate_EmailTemplateFolder] FOREIGN KEY ([FolderId]) REFERENCES [EmailTemplateFolder] ([Id])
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

-- Read by DatabaseContext.GetMostFrequentUsedTemplateIds for the last use of each template.
CREATE TABLE [EmailTemplateUsage] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [EmailTemplateId] BIGINT NOT NULL,
    [Created] DATETIME NOT NULL,
    CONSTRAINT [PK_EmailTemplateUsage] PRIMARY KEY ([Id])
)
GO

CREATE INDEX [IX_EmailTemplateUsage_EmailTemplateId] ON [EmailTemplateUsage] ([EmailTemplateId])
GO

CREATE TABLE [Setting] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(4000) NOT NULL,
    [Boolean] BIT NULL,
    [DateTime] DATETIME NULL,
    [Decimal] NUMERIC(24,6) NULL,
    [Integer] BIGINT NULL,
    [String] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_Setting] PRIMARY KEY ([Id])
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

CREATE TABLE [ContactNote] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [ContactEmailAddress] NVARCHAR(4000) NOT NULL,
    [Note] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_ContactNote] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [ConversationNote] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [ConversationId] NVARCHAR(4000) NOT NULL,
    [Note] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_ConversationNote] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [Greeting] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [Language] NVARCHAR(100) NOT NULL,
    [IsNameDetected] BIT NOT NULL,
    [GreetingFormPreference] NVARCHAR(100) NOT NULL,
    [SalutationFormalFemale] NTEXT NULL,
    [SalutationFormalMale] NTEXT NULL,
    [SalutationInformalFemale] NTEXT NULL,
    [SalutationInformalMale] NTEXT NULL,
    [ClosingFormal] NTEXT NULL,
    [ClosingInformal] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_Greeting] PRIMARY KEY ([Id])
)
GO
