/*
 * Backs a window that lets the user pick email templates from the database and save them to an
 * export file. Initialize reads the root folder from the injected database context and mirrors its
 * folders and templates as a tree of checkable nodes in ExportNodes, with the root ticked and
 * expanded. ExportTemplates asks for a file name, walks that tree through ExportNodesRecursive and
 * the Convert methods into the public export types, and hands the result to the injected
 * ExportManager. Both dependencies must be injected, and Initialize must run before
 * ExportTemplates, which reads the first entry of ExportNodes.
 */
using Unity;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Export;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Export.Nodes;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.Export
{
    public partial class ExportTemplatesWindowModel : ViewModel
    {
        /// <summary>
        /// Holds the node tree; after Initialize it has a single entry, the root folder node.
        /// </summary>
        private List<ExportNode> exportNodes;
        private IDatabaseContext databaseContext;
        private ExportManager exportManager;

        public ExportTemplatesWindowModel()
        {
        }

        #region Properties

        #region ExportNodes

        /// <summary>
        ///     A list of all export nodes (folders and templates)
        /// </summary>
        public List<ExportNode> ExportNodes
        {
            get
            {
                return exportNodes;
            }

            set
            {
                // Notification is raised only when a different list instance is assigned. Adding
                // to or removing from the current list raises nothing, so Initialize builds a new
                // list and assigns it whole.
                if (!ReferenceEquals(value, exportNodes))
                {
                    exportNodes = value;
                    OnPropertyChanged("ExportNodes");
                }
            }
        }

        #endregion ExportNodes

        #region DatabaseContext

        /// <summary>
        /// Filled by the Unity container through property injection when the container builds the
        /// model. Initialize reads folders from it and Dispose releases it.
        /// </summary>
        [Dependency]
        public IDatabaseContext DatabaseContext
        {
            get
            {
                return databaseContext;
            }

            set
            {
                databaseContext = value;
            }
        }

        #endregion DatabaseContext

        #region ExportManager

        /// <summary>
        /// Injected like DatabaseContext; ExportTemplates passes the finished export and the chosen
        /// file name to its SaveExport.
        /// </summary>
        [Dependency]
        public ExportManager ExportManager
        {
            get
            {
                return exportManager;
            }

            set
            {
                exportManager = value;
            }
        }

        #endregion ExportManager

        #endregion Properties

        #region Normal methods

        /// <summary>
        /// Releases only the database context and leaves the export manager alone. A context that
        /// was never injected is skipped.
        /// </summary>
        public override void Dispose()
        {
            if (DatabaseContext != null)
            {
                DatabaseContext.Dispose();
            }
        }

        public bool ExportTemplates()
        {
            var dialog = new SaveFileDialog();

            dialog.OverwritePrompt = true;
            // Builds one description|pattern pair in the format SaveFileDialog expects, where the
            // pattern is an asterisk followed by the extension resource. DefaultExt below supplies
            // the extension when the user types a name without one.
            dialog.Filter = Strings.ExportWindow_ExportFileFilter_Title + " |*" + Strings.ExportWindow_ExportFileExtension_Title;
            dialog.FileName = Strings.ExportWindow_ExportFileName_Title;
            dialog.DefaultExt = Strings.ExportWindow_ExportFileExtensionWithoutWildcard_Title;
            dialog.CheckPathExists = true;

            // Show the save file dialog and react appropriately if 'cancel' was clicked
            if (dialog.ShowDialog() != true)
            {
                // ShowDialog returns a nullable bool, so both false and null count as cancel and
                // nothing is written.
                return false;
            }

            var export = new PublicApi.Export.Export();

            var rootFolder = new PublicApi.Export.EmailTemplateFolder();
            // The file's root takes a localized title; the database root folder's title, icon and
            // position are not copied.
            rootFolder.Title = Strings.ExportWindow_EmailTemplates_Title;
            rootFolder.ChildFolders = new List<PublicApi.Export.EmailTemplateFolder>();
            rootFolder.Templates = new List<PublicApi.Export.EmailTemplate>();

            export.RootFolder = rootFolder;

            // Example: a root holding unticked folder A, which contains ticked template t1 and
            // unticked t2, plus an unticked template t3 at the root, yields only A. A is then
            // converted with t1 alone, and the root's Templates list stays empty. Folders are kept
            // even when unticked.
            var exportNodes = ExportNodesRecursive(null);

            // Cycle through all export nodes
            foreach (var exportNode in exportNodes)
            {
                if (exportNode is EmailTemplateFolderExportNode)
                {
                    var folder = ConvertEmailTemplateFolderExportNodeToEmailTemplateFolder((EmailTemplateFolderExportNode)exportNode);
                    rootFolder.ChildFolders.Add(folder);
                }
                else if (exportNode is EmailTemplateExportNode)
                {
                    var template = ConvertEmailTemplateExportNodeToEmailTemplate((EmailTemplateExportNode)exportNode);
                    rootFolder.Templates.Add(template);
                }
            }

            // An exception from saving reaches the caller; true is returned only after SaveExport
            // returns.
            ExportManager.SaveExport(export, dialog.FileName);

            return true;
        }

        public void Initialize()
        {
            EmailTemplateFolder templateFolder = null;
            ExportNode rootNode = null;
            List<ExportNode> rootNodes = null;

            // First throws if no folder lacks a parent; if several do, only the first one returned
            // is shown.
            templateFolder = DatabaseContext.EmailTemplateFolders.First(folder => folder.ParentFolderId == null);

            rootNode = CreateFolderNodeRecursive(templateFolder);

            // Only the root node's flags are set here; its descendants keep whatever the node
            // constructors give them.
            rootNode.IsChecked = true;
            rootNode.IsExpanded = true;

            rootNodes = new List<ExportNode>();
            rootNodes.Add(rootNode);
            ExportNodes = rootNodes;
        }

        /// <summary>
        /// Children are added folders first, then templates, each in the order the database
        /// collections enumerate them. The recursion goes as deep as the folder nesting.
        /// </summary>
        private ExportNode CreateFolderNodeRecursive(EmailTemplateFolder templateFolder)
        {
            EmailTemplateFolderExportNode templateFolderExportNode = null;

            // Init basic node stuff
            templateFolderExportNode = new EmailTemplateFolderExportNode(templateFolder);

            // Cycle all folders
            foreach (var childTemplateFolder in templateFolder.EmailTemplateFolders)
            {
                templateFolderExportNode.Children.Add(CreateFolderNodeRecursive(childTemplateFolder));
            }

            // Cycle all templates
            foreach (var template in templateFolder.EmailTemplates)
            {
                templateFolderExportNode.Children.Add(new EmailTemplateExportNode(template));
            }

            return templateFolderExportNode;
        }

        #endregion Normal methods

        #region Private methods

        /// <summary>
        /// Converts the folder with the tree beneath it, by the rule of ExportNodesRecursive:
        /// subfolders always, templates only when ticked.
        /// </summary>
        private PublicApi.Export.EmailTemplateFolder ConvertEmailTemplateFolderExportNodeToEmailTemplateFolder(EmailTemplateFolderExportNode exportNode)
        {
            EmailTemplateFolder emailTemplateFolder = exportNode.EmailTemplateFolder;
            var folder = new PublicApi.Export.EmailTemplateFolder();

            folder.Title = emailTemplateFolder.Title;
            folder.Icon = emailTemplateFolder.Icon;
            folder.Position = emailTemplateFolder.Position;

            foreach (var childNode in exportNode.Children)
            {
                if (childNode is EmailTemplateFolderExportNode)
                {
                    // Subfolders are taken whatever their tick state, each through a recursive
                    // call that filters its own templates.
                    folder.ChildFolders.Add(ConvertEmailTemplateFolderExportNodeToEmailTemplateFolder((EmailTemplateFolderExportNode)childNode));
                }
                else if (childNode is EmailTemplateExportNode && childNode.IsChecked == true)
                {
                    // The test is for equality with true, so any other IsChecked value leaves the
                    // template out of the file.
                    folder.Templates.Add(ConvertEmailTemplateExportNodeToEmailTemplate((EmailTemplateExportNode)childNode));
                }
            }

            return folder;
        }

        /// <summary>
        /// Every variant of the template is copied; there is no selection per variant.
        /// </summary>
        private PublicApi.Export.EmailTemplate ConvertEmailTemplateExportNodeToEmailTemplate(EmailTemplateExportNode exportNode)
        {
            EmailTemplate emailTemplate = null;
            PublicApi.Export.EmailTemplate template = null;
            PublicApi.Export.EmailTemplateVariant exportTemplateVariant = null;

            emailTemplate = exportNode.EmailTemplate;

            template = new PublicApi.Export.EmailTemplate();

            // Database ids are not written: the file keeps folder and template links by nesting
            // only.
            template.Title = emailTemplate.Title;
            template.Icon = emailTemplate.Icon;
            template.Position = emailTemplate.Position;
            template.ShortcutText = emailTemplate.ShortcutText;
            template.SuggestionKeywords = emailTemplate.SuggestionKeywords;
            template.Variants = new List<PublicApi.Export.EmailTemplateVariant>();

            foreach (var variant in emailTemplate.EmailTemplateVariants)
            {
                exportTemplateVariant = ConvertEmailTemplateVariantToExportEmailTemplateVariant(variant);

                template.Variants.Add(exportTemplateVariant);
            }

            return template;
        }

        private PublicApi.Export.EmailTemplateVariant ConvertEmailTemplateVariantToExportEmailTemplateVariant(Database.EmailTemplateVariant variant)
        {
            PublicApi.Export.EmailTemplateVariant templateVariant = null;

            templateVariant = new PublicApi.Export.EmailTemplateVariant();

            // The body format is taken from the enum form of the stored value, and both the HTML
            // and the plain body are copied, whichever format is set.
            templateVariant.BodyFormat = variant.BodyFormatAsEnum;
            templateVariant.BodyHtml = variant.BodyHtml;
            templateVariant.Body = variant.Body;
            templateVariant.Language = variant.Language;
            templateVariant.To = variant.To;
            templateVariant.Subject = variant.Subject;

            return templateVariant;
        }

        /// <summary>
        ///     Generate a flat list of all export nodes, which exist in the tree.
        /// </summary>
        /// <param name="currentNode">The root node of the tree</param>
        /// <returns>The generated flat list</returns>
        private IEnumerable<ExportNode> ExportNodesRecursive(ExportNode currentNode = null)
        {
            if (currentNode == null)
            {
                // With no node given, the children of the first top-level node are yielded (folders
                // always, templates only when ticked) and the tree is not descended further: the
                // root stands for the export's root folder, and a folder's conversion takes the
                // tree beneath it. Because this is an iterator, an unfilled ExportNodes only throws
                // once enumeration starts.
                foreach (var childNode in ExportNodes.First().Children)
                {
                    if (childNode is EmailTemplateFolderExportNode || childNode.IsChecked == true)
                    {
                        yield return childNode;
                    }
                }
            }
            else
            {
                // The given node is not yielded itself, only its descendants. Folders are yielded
                // whether ticked or not, but templates only when IsChecked is true, so unticked
                // templates drop out while their folders stay.
                if (currentNode is EmailTemplateFolderExportNode)
                {
                    foreach (var childNode in currentNode.Children)
                    {
                        if (childNode is EmailTemplateFolderExportNode)
                        {
                            yield return childNode;

                            // Each subfolder is yielded before its own contents, which gives a
                            // depth-first, parent-first flat order.
                            foreach (var childChildTemplateFolder in ExportNodesRecursive(childNode))
                            {
                                yield return childChildTemplateFolder;
                            }
                        }
                        else if (childNode is EmailTemplateExportNode)
                        {
                            if (childNode.IsChecked == true)
                            {
                                yield return childNode;
                            }
                        }
                    }
                }
            }
        }

        #endregion Private methods
    }
}
