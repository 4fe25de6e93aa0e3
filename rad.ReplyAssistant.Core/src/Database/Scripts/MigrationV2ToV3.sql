-- Version 2 to 3: the usage statistics of the templates and the conversation notes.

ALTER TABLE [EmailTemplate] ADD [Usages] BIGINT NOT NULL DEFAULT 0
GO

ALTER TABLE [EmailTemplate] ADD [LastUsageTime] DATETIME NULL
GO

CREATE TABLE [EmailTemplateUsage] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [EmailTemplateId] BIGINT NOT NULL,
    [Created] DATETIME NOT NULL,
    CONSTRAINT [PK_EmailTemplateUsage] PRIMARY KEY ([Id])
)
GO

CREATE INDEX [IX_EmailTemplateUsage_EmailTemplateId] ON [EmailTemplateUsage] ([EmailTemplateId])
GO

CREATE TABLE [ConversationNote] (
    [Id] BIGINT IDENTITY(1,1) NOT NULL,
    [ConversationId] NVARCHAR(4000) NOT NULL,
    [Note] NTEXT NULL,
    [Version] ROWVERSION NOT NULL,
    CONSTRAINT [PK_ConversationNote] PRIMARY KEY ([Id])
)
GO

UPDATE [DatabaseInformation] SET [Version] = 3
GO
