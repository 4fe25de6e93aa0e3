using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Контекст данных для работы с базой данных.
    /// </summary>
    public interface IDatabaseContext : IDisposable
    {
        TextWriter Log { get; set; }

        /// <summary>
        /// This is the LINQ to SQL load options type, which a DataContext accepts only before its
        /// first query runs.
        /// </summary>
        DataLoadOptions LoadOptions { get; set; }

        /// <summary>
        /// Включить или выключить режим трекинга. true - трекинг включен, false - статические объекты без трекинга.
        /// </summary>
        bool ObjectTrackingEnabled { get; set; }
        
        /// <summary>
        /// Таблица контактных партнеров.
        /// </summary>
        IDatabaseTable<ContactInfo> ContactInfos { get; }

        /// <summary>
        /// Таблица заметок о контактных партнерах.
        /// </summary>
        IDatabaseTable<ContactNote> ContactNotes { get; }

        /// <summary>
        /// Таблица заметок о переписке.
        /// </summary>
        IDatabaseTable<ConversationNote> ConversationNotes { get; }

        IDatabaseTable<EmailTemplateFolder> EmailTemplateFolders { get; }

        IDatabaseTable<EmailTemplateVariant> EmailTemplateVariants { get; }

        IDatabaseTable<EmailTemplate> EmailTemplates { get; }

        IDatabaseTable<Greeting> Greetings { get; }

        /// <summary>
        /// Таблица настроек приложения.
        /// </summary>
        IDatabaseTable<Setting> Settings { get; }

        /// <summary>
        /// The flag defaults to true, so callers that leave it out get the commit event.
        /// </summary>
        IDatabaseTransaction BeginTransaction(bool fireOnTransactionCommitedEvent = true);
        
        /// <summary>
        /// Удалить шаблон.
        /// </summary>
        /// <param name="templateId"> Идентификатор шаблона. </param>
        void DeleteEmailTemplate(long templateId);

        void DeleteEmailTemplateFolder(long folderId);

        bool ExistsEmailTemplate(long templateId);

        /// <summary>
        /// Вернуть состояние объекта относительно контекста.
        /// </summary>
        /// <param name="entity"> Объект для опроса состояния. </param>
        EntityState GetEntityState(Entity entity);

        /// <summary>
        /// This ranking relies on usage recorded through UpdateTemplateUsage.
        /// </summary>
        IEnumerable<long> GetMostFrequentUsedTemplateIds();

        bool IsStandardTemplate(long templateId);

        /// <summary>
        /// Writes the inserts and deletes queued through the tables' InsertOnSubmit and
        /// DeleteOnSubmit.
        /// </summary>
        void SaveChanges();

        /// <summary>
        /// The same as SaveChanges, under the name most callers use.
        /// </summary>
        void SubmitChanges();

        void UpdateTemplateUsage(long templateId);

        /// <summary>
        /// The greeting is chosen by language and by whether the recipient's name is known.
        /// </summary>
        Greeting GetGreeting(String language, bool isNameKnown);

        Greeting GetFirstGreeting();

        EmailTemplate GetEmailTemplateById(long id);

        EmailTemplateFolder GetRootEmailTemplateFolder();

        EmailTemplateFolder GetEmailTemplateFolderById(long id);

        IEnumerable<EmailTemplateFolder> GetEmailTemplateFoldersByParentFolderId(long parentFolderId);

        IEnumerable<EmailTemplate> GetEmailTemplatesByFolderId(long folderId);

        IEnumerable<long> GetTemplatesIdsContainedInFolder(long folderId);
    }
}
