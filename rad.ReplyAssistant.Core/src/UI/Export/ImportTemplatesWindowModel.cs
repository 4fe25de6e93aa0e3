/*
 * Lets the user pick email templates from an export file and merge them into a chosen template
 * folder. LoadExport reads the file through ExportManager and turns its folder tree into
 * ImportNodes for the view, with the root ticked and expanded, while Initialize points the target
 * at a folder that has no parent. ImportTemplates then walks the selected nodes under the root,
 * merges folders and templates into the database by title, and writes everything with one
 * SaveChanges inside a transaction. ImportTemplates reads importNodes, so it needs a successful
 * LoadExport first.
 */
using NLog;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Export;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;
using rad.ReplyAssistant.Core.UI.Templating;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Unity;
using rad.ReplyAssistant.Core.UI.Export.Nodes;

namespace rad.ReplyAssistant.Core.UI.Export
{
    public partial class ImportTemplatesWindowModel : ViewModel
    {
        static readonly Logging.Logger logger = Logging.LogManager.GetLogger(typeof (ImportTemplatesWindowModel));

        string exportFilePath;
        List<ImportNode> importNodes;
        /// <summary>
        /// Id of the folder that the export's root maps onto; set by Initialize or the
        /// TargetTemplateFolderId setter and looked up again in ImportTemplates.
        /// </summary>
        long targetTemplateFolderId;
        EditEmailTemplateWindowManager editEmailTemplateWindowManager;
        ExportManager exportManager;
        bool overrideExistingTemplates;

        [Dependency]
        public EditEmailTemplateWindowManager EditEmailTemplateWindowManager
        {
            get { return editEmailTemplateWindowManager; }
            set { editEmailTemplateWindowManager = value; }
        }

        public string ExportFilePath
        {
            get { return exportFilePath; }
            set 
            {
                if(value != exportFilePath)
                {
                    exportFilePath = value;
                    OnPropertyChanged(() => ExportFilePath);
                }
            }
        }

        [Dependency]
        public ExportManager ExportManager
        {
            get { return exportManager; }
            set { exportManager = value; }
        }

        public List<ImportNode> ImportNodes
        {
            get { return importNodes; }
            set 
            {
                if(value != importNodes)
                {
                    importNodes = value;
                    OnPropertyChanged(() => ImportNodes);
                }
            }
        }

        /// <summary>
        /// When true, a template whose title already exists in the same folder is replaced; when
        /// false, the imported one is skipped. Unlike the other settable properties, it raises no
        /// PropertyChanged.
        /// </summary>
        public bool OverrideExistingTemplates
        {
            get { return overrideExistingTemplates; }
            set { overrideExistingTemplates = value; }
        }

        public long TargetTemplateFolderId
        {
            get { return targetTemplateFolderId; }
            set
            {
                if(value != targetTemplateFolderId)
                {
                    targetTemplateFolderId = value;
                    OnPropertyChanged(() => TargetTemplateFolderId);
                }
            }
        }

        public void ImportTemplates()
        {
            // The enumerator is lazy, so importNodes is first read inside the foreach below, after
            // the target folder has been loaded.
            IEnumerable<ImportNode> importNodesEnumerator = GetImportNodesEnumerator();
            using (var dbContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // The folder is loaded through this same context so that the merged entities are
                // attached to it; First expects the stored id to exist.
                var folder = dbContext.EmailTemplateFolders.Where(f => f.Id == targetTemplateFolderId).First();
                foreach(ImportNode importNode in importNodesEnumerator)
                {
                    AssimilateImportNode(dbContext, importNode, folder);
                }
                // The inserts queued by InsertOnSubmit during the merge are written here in one
                // SaveChanges under one transaction.
                using(var transaction = dbContext.BeginTransaction(true))
                {
                    dbContext.SaveChanges();
                    transaction.Commit();
                }
            }
        }

        public void Initialize()
        {
            using (var dbContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // This writes the field directly, so no PropertyChanged is raised; the target
                // defaults to the first folder without a parent.
                targetTemplateFolderId = dbContext.EmailTemplateFolders.Where(f => f.ParentFolderId == null).First().Id;
            }
        }

        public void LoadExport()
        {
            PublicApi.Export.Export export = null;
            try
            {
                // A failure anywhere from reading the file to building the tree lands in the catch
                // below, and ImportNodes then keeps its previous value.
                export = ExportManager.LoadExportFromFile(exportFilePath);
                var rootImportNode = GetImportNodeFromExportFolder(export.RootFolder);
                rootImportNode.IsExpanded = true;
                rootImportNode.IsChecked = true;
                // Assigning a new list raises PropertyChanged, so the view picks up the new tree.
                ImportNodes = new List<ImportNode> { rootImportNode };
            }
            catch(Exception ex)
            {
                if (logger.IsEnabled(LogLevel.Error))
                {
                    logger.Log(LogLevel.Error, "Failed to import templates: ${0}", new object[] { ex });
                }
                var loc = LocalizationManager.Manager;
                var message = loc.GetString("NewReplyAssistantTemplatesCouldNotBeImportedMessage");
                var title = loc.GetString("NewReplyAssistantTemplatesCouldNotBeImportedTitle");
				ShowError(message, title);
            }  
        }

        /// <summary>
        /// Kept out of LoadExport for the same reason as CloseEditWindow: only the message box needs
        /// PresentationFramework when it is compiled.
        /// </summary>
        static void ShowError(string message, string title)
        {
				MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private ImportNode GetImportNodeFromExportFolder(PublicApi.Export.EmailTemplateFolder folder)
        {
            // The recursion is depth first, with child folders added before templates, so each
            // node's children follow the export folder's own order.
            var folderNode = new EmailTemplateFolderImportNode(folder);
            foreach (var subFolder in folder.ChildFolders)
            {
                folderNode.Children.Add(GetImportNodeFromExportFolder(subFolder));
            }
            foreach (var template in folder.Templates)
            {
                folderNode.Children.Add(new EmailTemplateImportNode(template));
            }
            return folderNode;
        }

        private void AssimilateImportNode(IDatabaseContext dbContext, ImportNode importNode, EmailTemplateFolder parentFolder)
        {
            if(importNode is EmailTemplateImportNode)
            {
                var templateImportNode = (EmailTemplateImportNode)importNode;
                var translatedTemplate = ExportManager.CreateTemplate(templateImportNode.EmailTemplate);
                // Matching is by exact title within the parent folder only. For example, importing
                // "Welcome" into a folder that already holds "Welcome" leaves the old one
                // untouched unless OverrideExistingTemplates is true.
                var otherTemplate = parentFolder.EmailTemplates.FirstOrDefault(t => t.Title == templateImportNode.EmailTemplate.Title);
                if (otherTemplate != null)
                {
                    if (OverrideExistingTemplates)
                    {
                        // Any open editor for the old template is closed before that template is
                        // deleted.
                        CloseEditWindow(otherTemplate.Id);
                        dbContext.DeleteEmailTemplate(otherTemplate.Id);
                        // The new template is added both to the folder's collection and to the
                        // context's insert queue, so it is linked to this folder when saved.
                        parentFolder.EmailTemplates.Add(translatedTemplate);
                        dbContext.EmailTemplates.InsertOnSubmit(translatedTemplate);
                    }
                }
                else
                {
                    parentFolder.EmailTemplates.Add(translatedTemplate);
                    dbContext.EmailTemplates.InsertOnSubmit(translatedTemplate);
                }
            }
            // Folders merge by title. If the export has "Sales" and the parent already has
            // "Sales", the children go into the existing folder and no second "Sales" is created.
            if(importNode is EmailTemplateFolderImportNode)
            {
                var folderImportNode = (EmailTemplateFolderImportNode)importNode;
                var folder = parentFolder.EmailTemplateFolders.FirstOrDefault(f => f.Title == folderImportNode.EmailTemplateFolder.Title);
                if (folder != null)
                {
                    // Children are merged whatever their IsChecked state; only the root's direct
                    // children are filtered, by GetImportNodesEnumerator.
                    foreach (ImportNode folderSubNode in folderImportNode.Children)
                    {
                        AssimilateImportNode(dbContext, folderSubNode, folder);
                    }
                    return;
                }
                // No folder with that title exists, so a new one is created from the export,
                // attached to the parent and queued for insert before its children are merged into
                // it.
                var translatedFolder = ExportManager.CreateFolder(folderImportNode.EmailTemplateFolder);
                parentFolder.EmailTemplateFolders.Add(translatedFolder);
                dbContext.EmailTemplateFolders.InsertOnSubmit(translatedFolder);
                foreach (ImportNode folderSubNode in folderImportNode.Children)
                {
                    // Children are passed translatedFolder as their parent, so their title lookups
                    // start in the new, empty folder and every template is added.
                    AssimilateImportNode(dbContext, folderSubNode, translatedFolder);
                }
            }
        }

        /// <summary>
        /// Kept out of AssimilateImportNode: the editor windows are WPF, so only this method, not
        /// the whole merge, needs PresentationFramework when it is compiled.
        /// </summary>
        void CloseEditWindow(long templateId)
        {
            EditEmailTemplateWindowManager.CloseEditWindow(templateId);
        }

        /// <summary>
        /// Only an IsChecked of exactly true passes.
        /// </summary>
        static bool IsTicked(EmailTemplateImportNode node)
        {
            return node.IsChecked == true;
        }

        /// <summary>
        /// The export's root folder stands for the target folder and is not imported itself; its
        /// subfolders and templates are, a subfolder unless unticked, a template only when ticked.
        /// </summary>
        IEnumerable<ImportNode> GetImportNodesEnumerator()
        {
            foreach (ImportNode rootNode in importNodes)
            {
                foreach (ImportNode node in rootNode.Children)
                {
                    // A template passes only through IsTicked, while a folder passes when its
                    // IsChecked is true or null.
                    if (node is EmailTemplateImportNode ? IsTicked((EmailTemplateImportNode)node) : node.IsChecked != false)
                    {
                        yield return node;
                    }
                }
            }
        }
    }
}
