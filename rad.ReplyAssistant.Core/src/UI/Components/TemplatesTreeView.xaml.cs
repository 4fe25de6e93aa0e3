/*
 * Shows stored email templates and their folders in a Telerik tree and lets the user create, edit,
 * duplicate, rename, delete and reorder them. Optional "suggested" and "most used" groups sit
 * above the root folder. The hosting window calls OnLoaded, which subscribes to setting changes
 * and DatabaseContext.EntitiesChanged and builds the tree from the database; OnClosed unsubscribes
 * and stores the folders' expanded flags. Each change opens its own IDatabaseContext, submits
 * inside a transaction and commits, and EntitiesChanged then rebuilds the tree unless
 * _canRefreshTreeView is false. Drag-and-drop, renames and expanded-state saves clear that flag
 * around their submit, because the tree already shows their result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.UI.Templating;
using rad.ReplyAssistant.Core.UI.Export;
using rad.ReplyAssistant.Core.Tools;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components
{
    public partial class TemplatesTreeView : UserControl
    {
        private static readonly Logger logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used to mark templates that have no variant for this culture. It has no change callback,
        /// so the marks change only on the next Refresh.
        /// </summary>
        public static DependencyProperty CultureProperty = DependencyProperty.Register(
            "Culture", typeof(CultureInfo), typeof(TemplatesTreeView), new PropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Written only from TreeView_OnSelectionChanged. It holds the selected item's template, or
        /// null when a folder, a group header or nothing is selected.
        /// </summary>
        public static DependencyProperty SelectedTemplateProperty = DependencyProperty.Register(
            "SelectedTemplate", typeof(EmailTemplate), typeof(TemplatesTreeView), new PropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Kept in step with the "ShowTopTemplates" setting. A change causes a full rebuild through
        /// OnShowTopTemplatesPropertyChanged, but only while _doRefresh is set.
        /// </summary>
        public static DependencyProperty ShowTopTemplatesProperty = DependencyProperty.Register(
            "ShowTopTemplates", typeof(bool), typeof(TemplatesTreeView), new PropertyMetadata(
                default(bool), OnShowTopTemplatesPropertyChanged));

        /// <summary>
        /// Has no change callback, so a new list appears only after the next full refresh. The
        /// suggestion items follow the order of the ids.
        /// </summary>
        public static DependencyProperty SuggestedTemplatesIdsProperty = DependencyProperty.Register(
            "SuggestedTemplatesIds", typeof(List<Int64>), typeof(TemplatesTreeView), new PropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// The top-level items bound to the tree, in this order: the suggestions group, the
        /// most-used group and the root folder item. Each group appears only when it has content
        /// and no search is active.
        /// </summary>
        private readonly ObservableCollection<TemplateTreeViewItem> _observableCollection;
        /// <summary>
        /// While false, DatabaseContextOnEntitiesChanged ignores changes. It is cleared during
        /// CompleteRefresh and around submits whose result the tree already shows, which stops
        /// those submits from causing a rebuild.
        /// </summary>
        private bool _canRefreshTreeView;
        /// <summary>
        /// True from OnLoaded until Disconnect. It gates the rebuild that a ShowTopTemplates change
        /// would otherwise trigger.
        /// </summary>
        private bool _doRefresh;
        private Int64? _lastSelectTime;
        /// <summary>
        /// Set by the search box. Any non-empty value, even whitespace, makes IsSearchActive true,
        /// and that changes how the next full rebuild builds the tree.
        /// </summary>
        private string _searchTerm;

        public event EventHandler<EventArgs> CreateTemplateFromSelection;
        public event EventHandler SelectedTemplateChanged;
        public event EventHandler<TemplateEventArgs> TemplateDoubleClicked;

        public TemplatesTreeView()
        {
            // Unity's BuildUp fills the [Dependency] properties, EditEmailTemplateWindowManager
            // and SettingsService.
            DependencyManager.Container.BuildUp(this);
            this.InitializeComponent();

            _canRefreshTreeView = true;

            DependencyManager.Container.BuildUp(this);

            // The collection is created once and bound here. Rebuilds clear and refill it rather
            // than replace it, so the binding stays in place.
            _observableCollection = new ObservableCollection<TemplateTreeViewItem>();
            this.treeView.ItemsSource = _observableCollection;
        }

        public CultureInfo Culture
        {
            get { return (CultureInfo) base.GetValue(TemplatesTreeView.CultureProperty); }
            set { base.SetValue(TemplatesTreeView.CultureProperty, value); }
        }

        [Dependency]
        public EditEmailTemplateWindowManager EditEmailTemplateWindowManager { get; set; }

        private bool IsSearchActive
        {
            get
            {
                return String.IsNullOrEmpty(_searchTerm) == false;
            }
        }

        /// <summary>
        /// The tree item selected by the user
        /// </summary>
        private TemplateTreeViewItem SelectedItem
        {
            get
            {
                return this.treeView.SelectedItem as TemplateTreeViewItem;
            }
        }

        public EmailTemplate SelectedTemplate
        {
            get { return (EmailTemplate) base.GetValue(TemplatesTreeView.SelectedTemplateProperty); }
            private set { base.SetValue(TemplatesTreeView.SelectedTemplateProperty, value); }
        }

        [Dependency]
        public SettingsService SettingsService { get; set; }

        public bool ShowTopTemplates
        {
            get { return (bool) base.GetValue(TemplatesTreeView.ShowTopTemplatesProperty); }
            set { base.SetValue(TemplatesTreeView.ShowTopTemplatesProperty, value); }
        }

        /// <summary>
        /// The ids of the templates that are suggested to the user
        /// </summary>
        public List<Int64> SuggestedTemplatesIds
        {
            get { return (List<Int64>) base.GetValue(TemplatesTreeView.SuggestedTemplatesIdsProperty); }
            set
            {
                base.SetValue(TemplatesTreeView.SuggestedTemplatesIdsProperty, value);
            }
        }

        /// <summary>
        /// Only the "ShowTopTemplates" setting is handled. Assigning it runs the property callback,
        /// which rebuilds the tree if the value changed and the control is loaded.
        /// </summary>
        private void SettingsServiceOnSettingChanged(object sender, SettingChangedEventArgs settingChangedEventArgs)
        {
            if (settingChangedEventArgs.SettingName == "ShowTopTemplates")
            {
                this.ShowTopTemplates = this.SettingsService.GetSettingValue<bool>("ShowTopTemplates");
            }
        }

        /// <summary>
        /// Do all of the necessary unhooking to free the memory of this class
        /// </summary>
        public void Disconnect()
        {
            // The handlers are removed first. The expanded flags are then saved while the tree
            // still holds its items, and clearing _doRefresh stops later ShowTopTemplates changes
            // from rebuilding.
            this.SettingsService.SettingChanged -= this.SettingsServiceOnSettingChanged;
            DatabaseContext.EntitiesChanged -= this.DatabaseContextOnEntitiesChanged;
            this.SaveExpandedState();
            _doRefresh = false;
        }

        /// <summary>
        /// A full refresh rebuilds every item from the database. Otherwise only the wrong-culture
        /// icons of the existing items are recalculated, which is enough after Culture changes.
        /// Both paths recompute the button states.
        /// </summary>
        public void Refresh(bool forceFullRefresh = false)
        {
            if (forceFullRefresh == true)
            {
                this.CompleteRefresh();
            }
            else
            {
                this.RefreshWrongCultureIcons();
            }
            this.UpdateButtonStates();
        }

        /// <summary>
        /// The folder id, or null, goes in the third slot of OpenEditWindow. The lambda receives
        /// the edit window; after a save it expands the saved template's folder, preferring the
        /// folder chosen in the window over the one passed in.
        /// </summary>
        private void OpenCreateTemplateWindow(EmailTemplateFolder folder)
        {
            EditEmailTemplateWindowManager.OpenEditWindow
                (
                    null, null, folder != null ? folder.Id : (Int64?) null, null,
                    dialogWindow =>
                    {
                        if (dialogWindow.IsTemplateSaved)
                        {
                            this.ExpandItem
                                (dialogWindow.FolderId.HasValue ? dialogWindow.FolderId.Value : folder.Id);
                        }
                    }
                );
        }

        /// <summary>
        /// Builds the item recursively for the folder and everything below it. All subfolders come
        /// first and all templates after them, each group sorted by Position, so subfolders always
        /// appear above templates whatever their position numbers.
        /// </summary>
        private TemplateTreeViewItem CreateTreeItem(EmailTemplateFolder templateFolder)
        {
            var item = new TemplateTreeViewItem(templateFolder);

            item.Header = templateFolder.Title;
            item.CanOpen = false;
            item.CanDropInside = true;
            item.CanDrag = true;
            item.CanDropBefore = true;
            item.CanDropAfter = true;
            item.HasContextMenu = true;
            item.CanDelete = true;
            item.CanRename = true;
            item.CanDuplicate = false;
            item.CanEdit = true;
            // The initial expansion comes from the stored flag that SaveExpandedState writes.
            item.IsExpanded = templateFolder.IsExpanded;

            foreach (var childTemplateFolder in templateFolder.EmailTemplateFolders.OrderBy(x => x.Position).ToList())
            {
                var childItem = this.CreateTreeItem(childTemplateFolder);
                // While searching, a subfolder whose item ended up with no children is left out,
                // so empty branches vanish. Templates are always added, and the folder passed in
                // is always returned, even if it is empty.
                if (!this.IsSearchActive || childItem.Children.Any())
                {
                    item.AddChild(childItem);
                }
            }

            foreach (var childTemplate in templateFolder.EmailTemplates.OrderBy(x => x.Position).ToList())
            {
                var childItem = this.CreateTreeItem(childTemplate);
                item.AddChild(childItem);
            }

            return item;
        }

        /// <summary>
        /// Builds a leaf item that can be opened and duplicated but can't take drops inside. The
        /// wrong-culture icon is set from the variants' languages against Culture.Name; with
        /// Culture null it stays off.
        /// </summary>
        private TemplateTreeViewItem CreateTreeItem(EmailTemplate template)
        {
            var item = new TemplateTreeViewItem(template);

            item.Header = template.Title;
            item.CanOpen = true;
            item.CanDropInside = false;
            item.CanDrag = true;
            item.CanDelete = true;
            item.CanRename = true;
            item.CanDropBefore = true;
            item.CanDropAfter = true;
            item.HasContextMenu = true;
            item.CanDuplicate = true;
            item.CanEdit = true;

            if (this.Culture != null)
            {
                if (template.EmailTemplateVariants.None(x => x.Language == this.Culture.Name))
                {
                    item.IcoWrongCultureVisible = true;
                }
            }

            return item;
        }

        /// <summary>
        /// Does nothing when the clipboard holds no text. Otherwise it opens a new-template editor
        /// with the clipboard text in the fourth slot and no folder.
        /// </summary>
        private void CreateTemplateFromClipboardMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            if (Clipboard.ContainsText() == false)
            {
                return;
            }

            EditEmailTemplateWindowManager.OpenEditWindow(null, null, null, Clipboard.GetText(), null);
        }

        /// <summary>
        /// The host handles CreateTemplateFromSelection and supplies the selection itself.
        /// </summary>
        private void CreateTemplateFromSelectionMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            this.OnCreateTemplateFromSelection();
        }

        private void CollapseAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.treeView.CollapseAll();
        }

        private void ExpandAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.treeView.ExpandAll();
        }

        /// <summary>
        /// Asks for the new folder's title, icon and parent (preset to the given folder) and stores
        /// it as the last child of that parent. The commit's EntitiesChanged rebuilds the tree.
        /// </summary>
        private void CreateFolder(EmailTemplateFolder parentFolder)
        {
            // The dialog is resolved from Unity and owned by the enclosing Window. ShowDialog
            // returning false or null both count as cancel.
            var window = DependencyManager.Container.Resolve<EditEmailTemplateFolderWindow>();
            window.Owner = this.FindParentByType<Window>();
            window.FolderParentFolderId = parentFolder != null ? parentFolder.Id : (Int64?) null;
            if (window.ShowDialog() != true)
            {
                return;
            }

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // Without a chosen parent the folder goes into the root folder.
                var parentFolderId = window.FolderParentFolderId ?? databaseContext.GetRootEmailTemplateFolder().Id;

                var folder = new EmailTemplateFolder();
                folder.Title = window.FolderTitle;
                folder.Icon = window.FolderIcon;
                folder.ParentFolderId = parentFolderId;
                // The position is taken before InsertOnSubmit, so the new folder is not counted
                // and lands at the end of its parent. For example, a parent with 2 subfolders and
                // 3 templates gives position 5.
                folder.Position = this.GetNextPosition(databaseContext, parentFolderId);
                databaseContext.EmailTemplateFolders.InsertOnSubmit(folder);

                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    databaseContext.SubmitChanges();
                    transaction.Commit();
                }

                // Expands the parent folder's item and all its ancestors in the tree as it stands
                // after the commit, so the new folder is visible.
                this.ExpandItem(parentFolderId);
            }
        }

        /// <summary>
        /// Copies the folder with its subfolders, templates and variants into the same parent, as
        /// its last child.
        /// </summary>
        private void DuplicateEmailTemplateFolder(EmailTemplateFolder folder)
        {
            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // The folder is loaded again in this context instead of using the tree's entity,
                // and CopyFolder then walks its child collections from here.
                var sourceFolder = databaseContext.EmailTemplateFolders.First(x => x.Id == folder.Id);
                var copy = CopyFolder(sourceFolder);
                copy.ParentFolderId = sourceFolder.ParentFolderId;
                // DuplicateMenuItem_OnClick requires CanEdit, and the root item has CanEdit false.
                // So no folder without a parent gets here, where ParentFolderId.Value would throw.
                copy.Position = this.GetNextPosition(databaseContext, sourceFolder.ParentFolderId.Value);
                databaseContext.EmailTemplateFolders.InsertOnSubmit(copy);

                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    databaseContext.SubmitChanges();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Copies the folder tree recursively into new, unsaved entities: titles, icons, positions,
        /// expanded flags, templates and every variant field listed. Ids and parent links are not
        /// copied. Children are attached through the new parent's collections, and only the top
        /// copy is passed to InsertOnSubmit.
        /// </summary>
        private static EmailTemplateFolder CopyFolder(EmailTemplateFolder sourceFolder)
        {
            var copy = new EmailTemplateFolder();
            copy.Title = sourceFolder.Title;
            copy.Icon = sourceFolder.Icon;
            copy.Position = sourceFolder.Position;
            copy.IsExpanded = sourceFolder.IsExpanded;

            foreach (var childFolder in sourceFolder.EmailTemplateFolders)
            {
                copy.EmailTemplateFolders.Add(CopyFolder(childFolder));
            }

            foreach (var template in sourceFolder.EmailTemplates)
            {
                var templateCopy = new EmailTemplate();
                templateCopy.Title = template.Title;
                templateCopy.Icon = template.Icon;
                templateCopy.Position = template.Position;
                templateCopy.ShortcutText = template.ShortcutText;
                templateCopy.SuggestionKeywords = template.SuggestionKeywords;
                foreach (var variant in template.EmailTemplateVariants)
                {
                    var variantCopy = new EmailTemplateVariant();
                    variantCopy.Body = variant.Body;
                    variantCopy.BodyHtml = variant.BodyHtml;
                    variantCopy.BodyFormat = variant.BodyFormat;
                    variantCopy.Language = variant.Language;
                    variantCopy.GreetingForm = variant.GreetingForm;
                    variantCopy.Subject = variant.Subject;
                    variantCopy.To = variant.To;
                    templateCopy.EmailTemplateVariants.Add(variantCopy);
                }

                copy.EmailTemplates.Add(templateCopy);
            }

            return copy;
        }

        /// <summary>
        /// Edits the folder's title, icon and parent; the folder and its subfolders are left out of
        /// the parent choices.
        /// </summary>
        private void EditEmailTemplateFolder(EmailTemplateFolder folder)
        {
            var window = DependencyManager.Container.Resolve<EditEmailTemplateFolderWindow>();
            window.Owner = this.FindParentByType<Window>();
            window.FolderId = folder.Id;
            window.FolderTitle = folder.Title;
            window.FolderIcon = folder.Icon;
            window.FolderParentFolderId = folder.ParentFolderId;
            window.ParentFolderComboBox.ExcludedFoldersIds = new List<long> { folder.Id };
            if (window.ShowDialog() != true)
            {
                return;
            }

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var storedFolder = databaseContext.EmailTemplateFolders.First(x => x.Id == folder.Id);
                storedFolder.Title = window.FolderTitle;
                storedFolder.Icon = window.FolderIcon;
                // The folder moves only when a parent was chosen and it differs from the current
                // one. It then goes to the end of the new parent. For example, a parent with 4
                // children gives position 4. The old siblings are not renumbered here;
                // SavePositions renumbers them after the next drag.
                if (window.FolderParentFolderId.HasValue && window.FolderParentFolderId != storedFolder.ParentFolderId)
                {
                    storedFolder.ParentFolderId = window.FolderParentFolderId;
                    storedFolder.Position = this.GetNextPosition(databaseContext, window.FolderParentFolderId.Value);
                }

                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    databaseContext.SubmitChanges();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Folders and templates share one position counter within a folder (see SavePositions),
        /// so the next position is their count.
        /// </summary>
        private int GetNextPosition(IDatabaseContext databaseContext, long folderId)
        {
            // This relies on positions running 0 to n-1 without gaps. Folders are counted through
            // ParentFolderId and templates through FolderId.
            return databaseContext.EmailTemplateFolders.Count(x => x.ParentFolderId == folderId)
                   + databaseContext.EmailTemplates.Count(x => x.FolderId == folderId);
        }

        /// <summary>
        /// Called by the hosting window when it has loaded: follows the settings and the stored
        /// templates from now on and fills the tree. Disconnect (OnClosed) undoes it.
        /// </summary>
        public void OnLoaded()
        {
            // ShowTopTemplates is set before _doRefresh becomes true, so its callback does not
            // rebuild. The single explicit Refresh(true) builds the tree once.
            this.SettingsService.SettingChanged += this.SettingsServiceOnSettingChanged;
            DatabaseContext.EntitiesChanged += this.DatabaseContextOnEntitiesChanged;
            this.ShowTopTemplates = this.SettingsService.GetSettingValue<bool>("ShowTopTemplates");
            _doRefresh = true;
            this.Refresh(true);
        }

        /// <summary>
        /// Called by the hosting window when it has closed.
        /// </summary>
        public void OnClosed()
        {
            this.Disconnect();
        }

        /// <summary>
        /// Edit needs one editable item selected; delete needs a deletable one among the selection.
        /// </summary>
        private void UpdateButtonStates()
        {
            // Edit looks at the primary selected item only, while delete looks at the whole
            // multi-selection.
            var selectedItem = this.SelectedItem;
            this.editItemButton.IsEnabled = selectedItem != null && selectedItem.CanEdit;
            this.deleteItemsButton.IsEnabled = this.treeView.SelectedItems.OfType<TemplateTreeViewItem>().Any(x => x.CanDelete);
        }

        /// <summary>
        /// Runs after the DatabaseContext is submitted, rebuilds the tree view when templates have changed
        /// </summary>
        private void DatabaseContextOnEntitiesChanged(object sender, EntitiesChangedEventArgs args)
        {
            if (_canRefreshTreeView)
            {
                // Only changes to folders, templates or variants matter. The expanded flags are
                // saved first because the rebuild reads IsExpanded from the database. That save
                // clears _canRefreshTreeView itself, so it does not re-enter this handler.
                if (args.Changes.Any(x => x.Entity is EmailTemplateFolder || x.Entity is EmailTemplate || x.Entity is EmailTemplateVariant))
                {
                    this.SaveExpandedState();
                    this.Refresh(true);
                }
            }
        }

        private void DeleteItemsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var cmdMsg = new LocString();
            cmdMsg.Key = "CMsg";
            cmdMsg.DefaultText = "Weet je zeker dat je deze items wilt verwijderen? Alle items binnen een folder worden verwijderd.";
            var message = cmdMsg.ToString();

            var cmdCaption = new LocString();
            cmdCaption.Key = "CMsg";
            cmdCaption.DefaultText = "bevestigen";

            // OK is the default button. Any other result cancels, and nothing is deleted.
            if (MessageBox.Show(message, cmdCaption.ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) != MessageBoxResult.OK)
            {
                return;
            }

            // The selection is copied into a list before anything is deleted, so the loop works on
            // the items the user confirmed.
            var selectedItems = this.treeView.SelectedItems.OfType<TemplateTreeViewItem>().ToList();

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // The root folder is the one with no parent. The loop compares ids against it so
                // the root is never deleted.
                var rootFolder = databaseContext.EmailTemplateFolders.First(x => x.ParentFolderId == null);

                // Every deletion shares one transaction and one SubmitChanges, so the whole
                // selection is removed together or not at all.
                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    foreach (var item in selectedItems)
                    {
                        // is selected item a template
                        if (item.EmailTemplate != null)
                        {
                            // The template's edit window is closed before the row is deleted, so
                            // no editor stays open on a removed template.
                            EditEmailTemplateWindowManager.CloseEditWindow(item.EmailTemplate.Id);
                            databaseContext.DeleteEmailTemplate(item.EmailTemplate.Id);
                        }
                        // is selected item a folder
                        else if (item.EmailTemplateFolder != null)
                        {
                            // the root folder can't be removed
                            if (item.EmailTemplateFolder.Id != rootFolder.Id)
                            {
                                // Every template anywhere inside the folder is collected, and its
                                // edit window is closed before the folder is deleted.
                                var templateIds = databaseContext.GetTemplatesIdsContainedInFolder(item.EmailTemplateFolder.Id).ToList();
                                foreach (var templateId in templateIds)
                                {
                                    EditEmailTemplateWindowManager.CloseEditWindow(templateId);
                                }

                                databaseContext.DeleteEmailTemplateFolder(item.EmailTemplateFolder.Id);
                            }
                        }
                    }

                    databaseContext.SubmitChanges();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// A template is duplicated through the edit window, where the user saves the copy. A
        /// folder is copied straight into the database.
        /// </summary>
        private void DuplicateMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            var templateTreeViewItem = this.SelectedItem;
            if (templateTreeViewItem != null)
            {
                if (templateTreeViewItem.CanEdit)
                {
                    if (templateTreeViewItem.EmailTemplate != null)
                    {
                        this.DuplicateEmailTemplate(templateTreeViewItem.EmailTemplate);
                        return;
                    }

                    if (templateTreeViewItem.EmailTemplateFolder != null)
                    {
                        this.DuplicateEmailTemplateFolder(templateTreeViewItem.EmailTemplateFolder);
                    }
                }
            }
        }

        /// <summary>
        /// The template id goes in the second slot of OpenEditWindow, while EditEmailTemplateItem
        /// passes it in the first.
        /// </summary>
        private void DuplicateEmailTemplate(EmailTemplate template)
        {
            EditEmailTemplateWindowManager.OpenEditWindow(null, template.Id, null, null, null);
        }

        private void EditEmailTemplateItem(EmailTemplate item)
        {
            EditEmailTemplateWindowManager.OpenEditWindow(item.Id, null, null, null, null);
        }

        private void EditItemButton_OnClick(object sender, RoutedEventArgs e)
        {
            var templateTreeViewItem = this.SelectedItem;
            if (templateTreeViewItem != null)
            {
                if (templateTreeViewItem.CanEdit)
                {
                    if (templateTreeViewItem.EmailTemplate != null)
                    {
                        this.EditEmailTemplateItem(templateTreeViewItem.EmailTemplate);
                        return;
                    }

                    if (templateTreeViewItem.EmailTemplateFolder != null)
                    {
                        this.EditEmailTemplateFolder(templateTreeViewItem.EmailTemplateFolder);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the whole hierarchy for the folder's item. If it is not in the tree, the null
        /// result makes the overload below do nothing.
        /// </summary>
        private void ExpandItem(long folderId)
        {
            var allItems = _observableCollection.FlattenHierarchy(x => x.Children).ToList();
            var item = allItems.FirstOrDefault(x => x.EmailTemplateFolder != null && x.EmailTemplateFolder.Id == folderId);
            this.ExpandItem(item);
        }

        /// <summary>
        /// Walks up through Parent and expands every ancestor, so the item becomes visible.
        /// </summary>
        private void ExpandItem(TemplateTreeViewItem item)
        {
            while (item != null)
            {
                item.IsExpanded = true;
                item = item.Parent;
            }
        }

        private void ExportTemplatesButton_OnClick(object sender, RoutedEventArgs e)
        {
            var exportTemplatesWindow = DependencyManager.Container.Resolve<ExportTemplatesWindow>();
            exportTemplatesWindow.Owner = this.FindParentByType<Window>();
            exportTemplatesWindow.ShowDialog();
        }

        /// <summary>
        /// Bubbles up the tree to find the nearest folder
        /// </summary>
        private EmailTemplateFolder FindParentFolder(TemplateTreeViewItem templateTreeViewItem)
        {
            if (templateTreeViewItem == null)
            {
                return null;
            }

            if (templateTreeViewItem.EmailTemplateFolder != null)
            {
                return templateTreeViewItem.EmailTemplateFolder;
            }
            else if (templateTreeViewItem.Parent != null)
            {
                return this.FindParentFolder(templateTreeViewItem.Parent);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the item of the root folder in the tree view
        /// </summary>
        private TemplateTreeViewItem FindRootFolder()
        {
            // Only top-level items are checked, and the root folder's item is the one whose folder
            // has no ParentFolderId.
            return _observableCollection.FirstOrDefault(x => x.EmailTemplateFolder != null && !x.EmailTemplateFolder.ParentFolderId.HasValue);
        }

        private void ImportTemplatesButton_OnClick(object sender, RoutedEventArgs e)
        {
            var importTemplatesWindow = DependencyManager.Container.Resolve<ImportTemplatesWindow>();
            importTemplatesWindow.Owner = this.FindParentByType<Window>();
            importTemplatesWindow.ShowDialog();
        }

        /// <summary>
        /// The new folder goes into the folder that contains the selection. With nothing selected,
        /// or no folder found, CreateFolder falls back to the root folder.
        /// </summary>
        private void NewFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            EmailTemplateFolder parentFolder = null;

            var selectedItem = this.SelectedItem;
            if (selectedItem != null)
            {
                parentFolder = this.FindParentFolder(selectedItem);
            }

            // add folder
            this.CreateFolder(parentFolder);
        }

        /// <summary>
        /// The new template is placed in the folder that contains the selection. With no folder
        /// found, the editor gets no folder id.
        /// </summary>
        private void NewTemplateButton_OnClick(object sender, RoutedEventArgs e)
        {
            EmailTemplateFolder parentFolder = null;

            var selectedItem = this.SelectedItem;
            if (selectedItem != null)
            {
                parentFolder = this.FindParentFolder(selectedItem);
            }

            // add template
            this.OpenCreateTemplateWindow(parentFolder);
        }

        private void OnCreateTemplateFromSelection()
        {
            var eventHandler = this.CreateTemplateFromSelection;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Ignored before OnLoaded and after Disconnect, so no rebuild happens while the control is
        /// not connected.
        /// </summary>
        private void OnShowTopTemplatesChanged()
        {
            if (_doRefresh == false)
            {
                return;
            }

            this.Refresh(true);
        }

        private void OnTemplateDoubleClicked(long id)
        {
            var handler = this.TemplateDoubleClicked;
            if (handler != null)
            {
                handler(this, new TemplateEventArgs(id));
            }
        }

        /// <summary>
        /// Stores the expanded state of the folders in the database
        /// </summary>
        private void SaveExpandedState()
        {
            // Only folders whose item expansion differs from the entity held by the tree are
            // loaded in this context and updated. If none differ, SubmitChanges has nothing to
            // write.
            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var folderItems = _observableCollection.FlattenHierarchy(x => x.Children).Where(x => x.EmailTemplateFolder != null).ToList();
                foreach (var item in folderItems)
                {
                    if (item.IsExpanded != item.EmailTemplateFolder.IsExpanded)
                    {
                        var folder = databaseContext.EmailTemplateFolders.FirstOrDefault(x => x.Id == item.EmailTemplateFolder.Id);
                        if (folder != null)
                        {
                            folder.IsExpanded = item.IsExpanded;
                        }
                    }
                }

                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    // Cleared around the submit so the EntitiesChanged it causes does not rebuild
                    // the tree this method has just read.
                    _canRefreshTreeView = false;
                    databaseContext.SubmitChanges();
                    transaction.Commit();
                    _canRefreshTreeView = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree view from the database
        /// </summary>
        private void CompleteRefresh()
        {
            // The scroll position is read before the items are cleared and restored after they are
            // rebuilt, so the view does not jump back to the top.
            double? verticalOffset = null;
            if (this.treeView.ScrollViewer != null)
            {
                verticalOffset = this.treeView.ScrollViewer.VerticalOffset;
            }

            // Stays false for the whole rebuild, so database events raised while it reads are
            // ignored.
            _canRefreshTreeView = false;

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                _observableCollection.Clear();

                // Both groups are skipped during a search, so only the filtered folder tree is
                // shown.
                if (!this.IsSearchActive)
                {
                    if (this.SuggestedTemplatesIds != null)
                    {
                        if (this.SuggestedTemplatesIds.Any())
                        {
                            var suggestionsItem = new TemplateTreeViewItem();
                            var suggestionsHeader = new LocString();
                            suggestionsHeader.Key = "SuggestedTemplates";
                            suggestionsHeader.DefaultText = "Suggested templates";
                            suggestionsItem.Header = suggestionsHeader.ToString();
                            suggestionsItem.ToolTip = "Suggested templates";

                            foreach (var templateId in this.SuggestedTemplatesIds)
                            {
                                var template = databaseContext.GetEmailTemplateById(templateId);
                                var templateItem = this.CreateTreeItem(template);
                                // Group entries are copies of templates that also sit in their
                                // folders. They can't be dragged, renamed, deleted or used as drop
                                // targets, which keeps positions and folder links unchanged.
                                templateItem.CanOpen = true;
                                templateItem.CanDropInside = false;
                                templateItem.CanDrag = false;
                                templateItem.CanEdit = true;
                                templateItem.CanDuplicate = true;
                                templateItem.CanDropBefore = false;
                                templateItem.CanDropAfter = false;
                                templateItem.HasContextMenu = true;
                                templateItem.CanRename = false;
                                templateItem.CanDelete = false;

                                if (this.Culture != null)
                                {
                                    if (template.EmailTemplateVariants.None(x => x.Language == this.Culture.Name))
                                    {
                                        templateItem.IcoWrongCultureVisible = true;
                                    }
                                }

                                suggestionsItem.Children.Add(templateItem);
                            }

                            suggestionsItem.IsExpanded = true;
                            _observableCollection.Add(suggestionsItem);
                        }
                    }
                }

                if (this.ShowTopTemplates)
                {
                    if (!this.IsSearchActive)
                    {
                        // At most ten ids are used, in the order the database returns them. With
                        // none, the group is not added.
                        var topTemplateIds = databaseContext.GetMostFrequentUsedTemplateIds().Take(10).ToList();
                        if (topTemplateIds.Any())
                        {
                            var topTemplatesItem = new TemplateTreeViewItem();
                            topTemplatesItem.ToolTip = "Most used templates";
                            var topTemplatesHeader = new LocString();
                            topTemplatesHeader.Key = "TopTemplates";
                            topTemplatesHeader.DefaultText = "Most used templates";
                            topTemplatesItem.Header = topTemplatesHeader.ToString();
                            topTemplatesItem.IsExpanded = true;

                            foreach (var templateId in topTemplateIds)
                            {
                                var template = databaseContext.GetEmailTemplateById(templateId);
                                var templateItem = this.CreateTreeItem(template);
                                templateItem.CanOpen = true;
                                templateItem.CanDropInside = false;
                                templateItem.CanDrag = false;
                                templateItem.CanEdit = true;
                                templateItem.CanDuplicate = true;
                                templateItem.CanDropBefore = false;
                                templateItem.CanDropAfter = false;
                                templateItem.HasContextMenu = true;
                                templateItem.CanRename = false;
                                templateItem.CanDelete = false;
                                topTemplatesItem.Children.Add(templateItem);
                            }

                            _observableCollection.Add(topTemplatesItem);
                        }
                    }
                }

                var rootFolder = databaseContext.GetRootEmailTemplateFolder();
                var rootItem = this.CreateTreeItem(rootFolder);
                // The root item can take drops inside but can't be moved, renamed, deleted or
                // edited, and it is always shown expanded.
                rootItem.Header = rootFolder.Title;
                rootItem.CanDropAfter = false;
                rootItem.CanDropBefore = false;
                rootItem.CanRename = false;
                rootItem.CanDelete = false;
                rootItem.CanDrag = false;
                rootItem.CanEdit = false;
                rootItem.IsExpanded = true;
                _observableCollection.Add(rootItem);

                if (this.IsSearchActive)
                {
                    // Everything is expanded during a search so every match is visible.
                    this.treeView.ExpandAll();
                }
            }

            if (verticalOffset.HasValue)
            {
                this.treeView.ScrollViewer.ScrollToVerticalOffset(verticalOffset.Value);
            }

            // Set to the current time in ticks after each full rebuild.
            _lastSelectTime = DateTime.Now.Ticks;
            _canRefreshTreeView = true;
        }

        /// <summary>
        /// Updates the wrong culture icons of the templates in the tree view
        /// </summary>
        private void RefreshWrongCultureIcons()
        {
            // Updates only template items, in place, without reading the database. For example,
            // with Culture "de-DE" and variants "en-US" and "nl-NL", the icon is shown; with
            // Culture null, every icon is cleared.
            var templateItems = _observableCollection.FlattenHierarchy(x => x.Children).Where(x => x.EmailTemplate != null).ToList();
            foreach (var item in templateItems)
            {
                if (this.Culture != null)
                {
                    item.IcoWrongCultureVisible = !item.EmailTemplate.EmailTemplateVariants.Any(x => x.Language == this.Culture.Name);
                }
                else
                {
                    item.IcoWrongCultureVisible = false;
                }
            }
        }

        private void SearchTextBox_OnSearchTextChanged(object sender, EventArgs e)
        {
            // The term is pushed to every existing item, and no rebuild happens here.
            // IsSearchActive affects only the next full rebuild.
            _searchTerm = this.searchTextBox.SearchText;
            foreach (var item in _observableCollection.FlattenHierarchy(x => x.Children))
            {
                item.SearchTerm = _searchTerm;
            }
        }

        private void TreeView_OnDragEnded(object sender, RadTreeViewDragEndedEventArgs e)
        {
            // Runs after Telerik has already moved the items. Positions are written from the root
            // folder item down, so the group items are never saved.
            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                using (var transaction = databaseContext.BeginTransaction(true))
                {
                    var rootItem = this.FindRootFolder();
                    this.SavePositions(rootItem, databaseContext);
                    // The tree already shows the new order, and SavePositions updates the tree's
                    // entities too, so the rebuild is suppressed.
                    _canRefreshTreeView = false;
                    databaseContext.SubmitChanges();
                    transaction.Commit();
                    _canRefreshTreeView = true;
                }
            }
        }

        /// <summary>
        /// The edited header becomes the stored title of the folder or template. The refresh is
        /// suppressed because the item already shows the new text.
        /// </summary>
        private void TreeView_OnEdited(object sender, RadTreeViewItemEditedEventArgs e)
        {
            var treeViewItem = e.OriginalSource as RadTreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }

            var item = treeViewItem.DataContext as TemplateTreeViewItem;
            if (item == null)
            {
                return;
            }

            if (item.EmailTemplateFolder != null)
            {
                using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                {
                    using (var transaction = databaseContext.BeginTransaction(true))
                    {
                        var folder = databaseContext.EmailTemplateFolders.First(x => x.Id == item.EmailTemplateFolder.Id);
                        folder.Title = item.Header;
                        _canRefreshTreeView = false;
                        databaseContext.SubmitChanges();
                        transaction.Commit();
                        _canRefreshTreeView = true;
                    }
                }
            }

            if (item.EmailTemplate != null)
            {
                using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                {
                    using (var transaction = databaseContext.BeginTransaction(true))
                    {
                        var template = databaseContext.EmailTemplates.First(x => x.Id == item.EmailTemplate.Id);
                        template.Title = item.Header;
                        _canRefreshTreeView = false;
                        databaseContext.SubmitChanges();
                        transaction.Commit();
                        _canRefreshTreeView = true;
                    }
                }
            }
        }

        private void TreeView_OnItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            // The event is marked handled before any check, so it stops here even when nothing is
            // opened.
            e.Handled = true;

            var treeViewItem = e.OriginalSource as RadTreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }

            var item = treeViewItem.DataContext as TemplateTreeViewItem;
            if (item == null)
            {
                return;
            }

            // Folders have CanOpen false, so only template items raise TemplateDoubleClicked with
            // their id.
            if (!item.CanOpen)
            {
                return;
            }

            if (item.EmailTemplate != null)
            {
                this.OnTemplateDoubleClicked(item.EmailTemplate.Id);
            }
        }

        /// <summary>
        /// Setting Handled cancels the drop. A drop with no target is always cancelled. Otherwise
        /// the drop position is checked against the target's flags; for example, dropping before
        /// the root item, or inside a template, is cancelled.
        /// </summary>
        private void TreeView_OnPreviewDragEnded(object sender, RadTreeViewDragEndedEventArgs e)
        {
            if (e.TargetDropItem == null)
            {
                e.Handled = true;
                return;
            }

            var item = e.TargetDropItem.DataContext as TemplateTreeViewItem;
            // Targets that are not TemplateTreeViewItem are not cancelled here.
            if (item == null)
            {
                return;
            }

            if (e.DropPosition == DropPosition.Before)
            {
                if (!item.CanDropBefore)
                {
                    e.Handled = true;
                }
            }

            if (e.DropPosition == DropPosition.After)
            {
                if (!item.CanDropAfter)
                {
                    e.Handled = true;
                }
            }

            if (e.DropPosition == DropPosition.Inside && !item.CanDropInside)
            {
                e.Handled = true;
            }
        }

        private void TreeView_OnPreviewDragStarted(object sender, RadTreeViewDragEventArgs e)
        {
            // Only the first dragged item's CanDrag is checked. That blocks, for example, dragging
            // from the suggestion groups or dragging the root item.
            var item = e.DraggedItems.OfType<TemplateTreeViewItem>().FirstOrDefault();
            if (item == null)
            {
                return;
            }

            if (!item.CanDrag)
            {
                e.Handled = true;
            }
        }

        private void TreeView_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedTemplateChanged is raised on every selection change, even when the template
            // stays the same.
            this.UpdateButtonStates();

            var item = this.SelectedItem;
            if (item != null && item.EmailTemplate != null)
            {
                this.SelectedTemplate = item.EmailTemplate;
            }
            else
            {
                this.SelectedTemplate = null;
            }

            this.OnSelectedTemplateChanged();
        }

        /// <summary>
        /// Stores the position and parent folder of the children of the given folder item
        /// </summary>
        private void SavePositions(TemplateTreeViewItem item, IDatabaseContext databaseContext)
        {
            // Positions are numbered from 0 across folders and templates together, in display
            // order. For example, [Folder A, Template X, Template Y] become 0, 1 and 2. Only rows
            // whose position or parent changed are loaded and updated, and the method recurses
            // into each subfolder.
            if (item.EmailTemplateFolder == null)
            {
                return;
            }

            var folder = item.EmailTemplateFolder;
            var position = 0;

            foreach (var child in item.Children)
            {
                if (child.EmailTemplate != null)
                {
                    var childTemplate = child.EmailTemplate;
                    var changed = childTemplate.Position != position || childTemplate.FolderId != folder.Id;
                    if (changed)
                    {
                        // The tree holds entities from a context that is already disposed. The row
                        // is loaded again in this context so SubmitChanges sees the update, and the
                        // tree's entity takes the new values too, as the tree is not rebuilt.
                        var template = databaseContext.EmailTemplates.First(x => x.Id == childTemplate.Id);
                        template.Position = position;
                        template.FolderId = folder.Id;
                        childTemplate.Position = position;
                        childTemplate.FolderId = folder.Id;
                    }
                }
                else if (child.EmailTemplateFolder != null)
                {
                    var childFolder = child.EmailTemplateFolder;
                    var changed = childFolder.Position != position || childFolder.ParentFolderId != folder.Id;
                    if (changed)
                    {
                        var templateFolder = databaseContext.EmailTemplateFolders.First(x => x.Id == childFolder.Id);
                        templateFolder.Position = position;
                        templateFolder.ParentFolderId = folder.Id;
                        childFolder.Position = position;
                        childFolder.ParentFolderId = folder.Id;
                    }

                    this.SavePositions(child, databaseContext);
                }

                position += 1;
            }
        }

        /// <summary>
        /// The static callback routes the change to the instance it was raised on.
        /// </summary>
        private static void OnShowTopTemplatesPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var templateTree = dependencyObject as TemplatesTreeView;
            if (templateTree == null)
            {
                return;
            }

            templateTree.OnShowTopTemplatesChanged();
        }

        /// <summary>
        /// Derived classes can override this; the handler is copied to a local before it is checked
        /// and invoked.
        /// </summary>
        protected virtual void OnSelectedTemplateChanged()
        {
            var handler = this.SelectedTemplateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
