/*
 * Holds LINQ to SQL queries compiled once into static delegates, so each call reuses the
 * translated SQL instead of rebuilding it. Each delegate takes a DatabaseContext plus filter
 * values. The folder and template queries let a caller walk a template tree: from the root folder,
 * through child folders by parent id, to the templates in each folder.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

namespace rad.ReplyAssistant.Core.Database
{
    public class CompiledQueries
    {
        /// <summary>
        /// Finds a greeting matching both language and the name-detected flag, or returns null when
        /// none does; with several matches, no ordering decides which one comes back.
        /// </summary>
        public static readonly Func<DatabaseContext, string, bool, Greeting> SalutationByLanguageAndIsNameDetectedQuery =
            CompiledQuery.Compile<DatabaseContext, string, bool, Greeting>(
                (@this, language, isNameDetected) => @this.GetTable<Greeting>().FirstOrDefault(row => row.Language == language && row.IsNameDetected == isNameDetected));

        /// <summary>
        /// Has no ordering, so which greeting counts as first is left to the database; returns null
        /// on an empty table.
        /// </summary>
        public static readonly Func<DatabaseContext, Greeting> FirstSalutationQuery =
            CompiledQuery.Compile<DatabaseContext, Greeting>(
                (@this) => @this.GetTable<Greeting>().FirstOrDefault());

        public static readonly Func<DatabaseContext, long, EmailTemplate> EmailTemplateByIdQuery =
            CompiledQuery.Compile<DatabaseContext, long, EmailTemplate>(
                (@this, id) => @this.GetTable<EmailTemplate>().FirstOrDefault(row => row.Id == id));

        public static readonly Func<DatabaseContext, long, EmailTemplateFolder> EmailTemplateFolderByIdQuery =
            CompiledQuery.Compile<DatabaseContext, long, EmailTemplateFolder>(
                (@this, id) => @this.GetTable<EmailTemplateFolder>().FirstOrDefault(row => row.Id == id));

        /// <summary>
        /// The rows are read from the context passed in, so that context must stay open until the
        /// sequence is enumerated.
        /// </summary>
        public static readonly Func<DatabaseContext, long, IEnumerable<EmailTemplateFolder>> EmailTemplateFoldersByParentFolderIdQuery =
            CompiledQuery.Compile<DatabaseContext, long, IEnumerable<EmailTemplateFolder>>(
                (@this, parentFolderId) => @this
                                               .GetTable<EmailTemplateFolder>()
                                               .Where(row => row.ParentFolderId == parentFolderId));

        public static readonly Func<DatabaseContext, long, IEnumerable<EmailTemplate>> EmailTemplatesByFolderIdQuery =
            CompiledQuery.Compile<DatabaseContext, long, IEnumerable<EmailTemplate>>(
                (@this, folderId) => @this
                                         .GetTable<EmailTemplate>()
                                         .Where(row => row.FolderId == folderId));

        /// <summary>
        /// The root is the folder with a null parent id; First throws InvalidOperationException
        /// when no such folder exists.
        /// </summary>
        public static readonly Func<DatabaseContext, EmailTemplateFolder> RootEmailTemplateQuery =
            CompiledQuery.Compile<DatabaseContext, EmailTemplateFolder>(
                (@this) => @this
                               .GetTable<EmailTemplateFolder>()
                               .First(row => row.ParentFolderId == null));
    }
}
