using rad.ReplyAssistant.Core.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Unity;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// SQL CE database context creator.
    /// </summary>
    public partial class DatabaseContext
        : DataContext, IDatabaseContext
    {
        private static readonly MappingSource mappingSource = new AttributeMappingSource();
        private ChangeSet changeSetToProcess;
        private static long? lastCommitedChangesTime = null;
        private static long? lastTemplateChangesTime = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseContext"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public DatabaseContext(string connectionString)
            : base(connectionString, mappingSource)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseContext"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public DatabaseContext(IDbConnection connection)
            : base(connection, mappingSource)
        {

        }

        /// <summary>
        /// Gets the last changes time.
        /// </summary>
        /// <value>
        /// The last changes time.
        /// </value>
        public static long? LastTemplateChangeTime
        {
            get { return lastTemplateChangesTime; }
        }

        /// <summary>
        /// Occurs when entities have been saved to database.
        /// </summary>
        public static event EventHandler<EntitiesChangedEventArgs> EntitiesChanged;

        /// <summary>
        /// Gets the last commited changes time.
        /// </summary>
        /// <value>
        /// The last commited changes time.
        /// </value>
        public static long? LastCommitedChangedTime
        {
            get { return lastCommitedChangesTime; }
        }

        /// <summary>
        /// Gets or sets the settings service.
        /// </summary>
        /// <value>
        /// The settings service.
        /// </value>
        [Dependency]
        public ISettingsService SettingsService { get; set; }

        #region IDatabaseContext Members

        #region Methods


        private static void RiseEntitiesChanged(IEnumerable<EntityChange> changes)
        {
            var handler = EntitiesChanged;

            if (handler != null)
            {
                handler(null, new EntitiesChangedEventArgs(changes));
            }
        }

        /// <summary>
        /// Begins the transaction.
        /// </summary>
        /// <returns><see cref="IDatabaseTransaction"/></returns>
        public IDatabaseTransaction BeginTransaction(bool fireOnTransactionCommitedEvent = true)
        {
            SqlCeTransaction transaction = (SqlCeTransaction)this.Connection.BeginTransaction();
            this.Transaction = transaction;

            return new DatabaseTransaction(transaction, this, fireOnTransactionCommitedEvent);
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplateFolder"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<EmailTemplateFolder> EmailTemplateFolders
        {
            get { return new DatabaseTable<EmailTemplateFolder>(this.GetTable<EmailTemplateFolder>()); }
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplate"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<EmailTemplate> EmailTemplates
        {
            get { return new DatabaseTable<EmailTemplate>(this.GetTable<EmailTemplate>()); }
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplateVariant"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<EmailTemplateVariant> EmailTemplateVariants
        {
            get { return new DatabaseTable<EmailTemplateVariant>(this.GetTable<EmailTemplateVariant>()); }
        }

        /// <summary>
        /// Gets the <see cref="Setting"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<Setting> Settings
        {
            get { return new DatabaseTable<Setting>(this.GetTable<Setting>()); }
        }

        /// <summary>
        /// Gets the <see cref="ContactInfo"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<ContactInfo> ContactInfos
        {
            get { return new DatabaseTable<ContactInfo>(this.GetTable<ContactInfo>()); }
        }

        /// <summary>
        /// Gets the <see cref="ConversationNote"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<ConversationNote> ConversationNotes
        {
            get { return new DatabaseTable<ConversationNote>(this.GetTable<ConversationNote>()); }
        }

        /// <summary>
        /// Gets the <see cref="ContactNote"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<ContactNote> ContactNotes
        {
            get { return new DatabaseTable<ContactNote>(this.GetTable<ContactNote>()); }
        }

        /// <summary>
        /// Gets the <see cref="Greeting"/> entity set.
        /// </summary>
        public virtual IDatabaseTable<Greeting> Greetings
        {
            get { return new DatabaseTable<Greeting>(this.GetTable<Greeting>()); }
        }

        /// <summary>
        /// Checks if template is present in the database.
        /// </summary>
        public virtual bool ExistsEmailTemplate(long templateId)
        {
            using (var command = (SqlCeCommand)this.Connection.CreateCommand())
            {
                command.CommandText = "select count(*) from EmailTemplate where Id = @Id";
                command.Parameters.AddWithValue("@Id", templateId);

                return (int)command.ExecuteScalar() == 1;
            }
        }

        System.Data.Linq.DataLoadOptions IDatabaseContext.LoadOptions
        {
            get { return LoadOptions; }
            set { LoadOptions = value; }
        }

        System.IO.TextWriter IDatabaseContext.Log
        {
            get { return Log; }
            set { Log = value; }
        }

        bool IDatabaseContext.ObjectTrackingEnabled
        {
            get { return ObjectTrackingEnabled; }
            set { ObjectTrackingEnabled = value; }
        }

        /// <summary>
        /// Updates the template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        public virtual void UpdateTemplateUsage(long templateId)
        {
            EmailTemplate template = null;
            IDatabaseTransaction transaction = null;
            if (!this.ExistsEmailTemplate(templateId))
            {
                return;
            }

            template = this.EmailTemplates.FirstOrDefault(e => e.Id == templateId);

            if (template != null)
            {
                template.Usages = template.Usages + 1;
                template.LastUsageTime = DateTime.UtcNow;
                transaction = BeginTransaction(SettingsService.VersioningFeature);
                try
                {
                    this.SubmitChanges();
                    transaction.Commit();
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                }


            }
        }

        /// <summary>
        /// Gets the most frequent used template ids.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Command needs to be finished before second call.")]
        public virtual IEnumerable<long> GetMostFrequentUsedTemplateIds()
        {
            var usages = new List<TemplateUsage>();

            long totalUsages = 0;

            DateTime? firstUsageDate = null;

            using (var command = this.Connection.CreateCommand())
            {
                command.CommandText = @"select sum(Usages), min(LastUsageTime) from EmailTemplate";

                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var usagesObject = reader.GetValue(0);
                        if (usagesObject is long)
                        {
                            totalUsages = (long)usagesObject;
                        }
                        var minDateObject = reader.GetValue(1);
                        if (minDateObject is DateTime)
                        {
                            firstUsageDate = (DateTime?)minDateObject;
                        }
                    }
                }
            }

            if (totalUsages > 0)
            {
                using (var command = this.Connection.CreateCommand())
                {
                    command.CommandText = @"select EmailTemplate.Id, EmailTemplate.Usages, max(EmailTemplateUsage.Created) 
                                            from EmailTemplate left join EmailTemplateUsage
                                            on EmailTemplateUsage.EmailTemplateId = EmailTemplate.Id
                                            group by EmailTemplate.Id, EmailTemplate.Usages";

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var usage = new TemplateUsage();
                            usage.EmailTemplateId = reader.GetInt64(0);
                            usage.Usages = reader.GetInt64(1);

                            var lastUsageDateObject = reader.GetValue(2);
                            if (lastUsageDateObject is DateTime)
                            {
                                usage.LastUsageTime = (DateTime?)lastUsageDateObject;
                            }

                            usages.Add(usage);
                        }
                    }
                }
            }


            return usages.OrderByDescending(d => CalculateUsageFactor(d, firstUsageDate, totalUsages)).Select(d => d.EmailTemplateId);
        }

        /// <summary>
        /// The template's share of all usages, weighted up to twice by how recently it was last
        /// used: a template last used at the first recorded usage keeps its share, one used just now
        /// counts double.
        /// </summary>
        private static double CalculateUsageFactor(TemplateUsage usage, DateTime? firstUsageDate, long totalUsages)
        {
            double factor = (double)usage.Usages / totalUsages;

            if (usage.LastUsageTime.HasValue && firstUsageDate.HasValue)
            {
                double totalDays = (DateTime.UtcNow - firstUsageDate.Value).TotalDays;
                if (totalDays > 0)
                {
                    double recency = (usage.LastUsageTime.Value - firstUsageDate.Value).TotalDays / totalDays;
                    factor *= 1 + Math.Max(0, Math.Min(1, recency));
                }
            }

            return factor;
        }

        /// <summary>
        /// Checks if the template is one of the standard templates for new mails, replies and
        /// forwards chosen in the settings.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        public virtual bool IsStandardTemplate(long templateId)
        {
            return SettingsService.GetSettingValue<long?>("StandardNewMailTemplateId") == templateId
                || SettingsService.GetSettingValue<long?>(Constants.Settings.Persistent.Reply) == templateId
                || SettingsService.GetSettingValue<long?>(Constants.Settings.Persistent.Forward) == templateId;
        }

        /// <summary>
        /// Saves changed entities to the database.
        /// NOTE: This method cannot be called in an transaction. 
        /// Use EmailTemplateDAOBase.BeginTransaction(), wrap your code inside a 
        /// try-catch-block and call transaction.Commit() if everything
        /// executed successfuly, Rollback() otherwise.
        /// </summary>
        public void SaveChanges()
        {
            if (this.Transaction == null)
            {
                throw new InvalidOperationException("Cannot Save Changes without a transaction");
            }
            this.changeSetToProcess = this.GetChangeSet();
            this.SubmitChanges();
        }

        /// <summary>
        /// Callers reach SaveChanges through the interface under this name; DataContext's own
        /// SubmitChanges would skip recording the changes for the EntitiesChanged event.
        /// </summary>
        void IDatabaseContext.SubmitChanges()
        {
            this.SaveChanges();
        }

        internal void ProcessPendingChanges()
        {
            if (this.changeSetToProcess == null)
            {
                return;
            }

            var changes = this.changeSetToProcess.Inserts.OfType<Entity>().Select(d => new EntityChange(d, EntityChangeType.Insert))
                .Concat(this.changeSetToProcess.Updates.OfType<Entity>().Select(d => new EntityChange(d, EntityChangeType.Update))).Concat(this.changeSetToProcess.Deletes.OfType<Entity>().Select(d => new EntityChange(d, EntityChangeType.Delete))).ToList();

            RiseEntitiesChanged(changes);

            this.changeSetToProcess = null;

            lastCommitedChangesTime = DateTime.Now.Ticks;

            if (changes.Any(c => c.Entity is EmailTemplateFolder || c.Entity is EmailTemplate || c.Entity is EmailTemplateVariant))
            {
                lastTemplateChangesTime = DateTime.Now.Ticks;
            }
        }

        /// <summary>
        /// Deletes the email template folder data.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        public void DeleteEmailTemplateFolder(long folderId)
        {
            var folder = this.EmailTemplateFolders.Where(f => f.Id == folderId).First();

            //Delete templates
            foreach (var template in folder.EmailTemplates)
            {
                EmailTemplates.DeleteOnSubmit(template);

                foreach (var variant in template.EmailTemplateVariants)
                {
                    this.EmailTemplateVariants.DeleteOnSubmit(variant);
                }
            }

            //Delete folders
            EmailTemplateFolders.DeleteOnSubmit(folder);

            foreach (var childFolder in folder.EmailTemplateFolders)
            {
                this.DeleteEmailTemplateFolder(childFolder.Id);
            }
        }


        public IEnumerable<long> GetTemplatesIdsContainedInFolder(long folderId)
        {
            var folder = this.EmailTemplateFolders.Where(f => f.Id == folderId).First();

            foreach (var template in folder.EmailTemplates)
            {
                yield return template.Id;
            }

            foreach (var childFolder in folder.EmailTemplateFolders)
            {
                foreach (var subId in this.GetTemplatesIdsContainedInFolder(childFolder.Id))
                {
                    yield return subId;
                }

            }

        }

        /// <summary>
        /// Deletes the email template data.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        public void DeleteEmailTemplate(long templateId)
        {
            var template = this.EmailTemplates.Where(t => t.Id == templateId).First();

            EmailTemplates.DeleteOnSubmit(template);

            foreach (var variant in template.EmailTemplateVariants)
            {
                this.EmailTemplateVariants.DeleteOnSubmit(variant);
            }
        }

        /// <summary>
        /// Gets the state of the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The entity state.</returns>
        public EntityState GetEntityState(Entity entity)
        {
            ChangeSet changeSet = this.GetChangeSet();

            if (changeSet.Deletes.Contains(entity))
            {
                return EntityState.Deleted;
            }
            else if (changeSet.Inserts.Contains(entity))
            {
                return EntityState.Added;
            }
            else if (changeSet.Updates.Contains(entity))
            {
                return EntityState.Modified;
            }
            else
            {
                return EntityState.NotModified;
            }
        }

        /// <summary>
        /// Gets greeting matching the settings.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="isNameKnown">if set to <c>true</c> [is name known].</param>
        /// <returns>Greeting or null.</returns>
        public Greeting GetGreeting(string language, bool isNameKnown)
        {
            return CompiledQueries.SalutationByLanguageAndIsNameDetectedQuery(this, language, isNameKnown);
        }

        /// <summary>
        /// Gets the first greeting in the database.
        /// </summary>
        /// <returns>The first found greeting, or null.</returns>
        public Greeting GetFirstGreeting()
        {
            return CompiledQueries.FirstSalutationQuery(this);
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplate"/> entity with a specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Found <see cref="EmailTemplate"/> entity or <c>null</c>.</returns>
        public EmailTemplate GetEmailTemplateById(long id)
        {
            return CompiledQueries.EmailTemplateByIdQuery(this, id);
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplateFolder"/> entity with a specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Found <see cref="EmailTemplateFolder"/> entity or <c>null</c>.</returns>
        public EmailTemplateFolder GetEmailTemplateFolderById(long id)
        {
            return CompiledQueries.EmailTemplateFolderByIdQuery(this, id);
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplateFolder"/> entities that match the specified parent folder id.
        /// </summary>
        /// <param name="parentFolderId">The parent folder id.</param>
        /// <returns>Found <see cref="EmailTemplateFolder"/> entities.</returns>
        public IEnumerable<EmailTemplateFolder> GetEmailTemplateFoldersByParentFolderId(long parentFolderId)
        {
            return CompiledQueries.EmailTemplateFoldersByParentFolderIdQuery(this, parentFolderId);
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplate"/> entities that match the specified folder id.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <returns>Found <see cref="EmailTemplateFolder"/> entities.</returns>
        public IEnumerable<EmailTemplate> GetEmailTemplatesByFolderId(long folderId)
        {
            return CompiledQueries.EmailTemplatesByFolderIdQuery(this, folderId);
        }

        /// <summary>
        /// Gets the root <see cref="EmailTemplateFolder"/> entity.
        /// </summary>        
        public EmailTemplateFolder GetRootEmailTemplateFolder()
        {
            return CompiledQueries.RootEmailTemplateQuery(this);
        }

        #endregion

        #endregion

        private sealed class TemplateUsage
        {
            public long EmailTemplateId { get; set; }

            public DateTime? LastUsageTime { get; set; }

            public long Usages { get; set; }
        }
    }
}
