/*
 * Models one node of a template tree for a WPF view. A node wraps an EmailTemplate, an
 * EmailTemplateFolder, or neither when built with the parameterless constructor, and it holds its
 * child nodes and a link back to its parent. It also exposes display state and permission flags
 * for the tree control. Children sit in an ObservableCollection whose default collection view is
 * filtered by the node's own search text, so UpdateFiltering or SearchTerm hides non-matching
 * direct children without removing them. Title, IconUri, IconOpacity and IsExpanded raise
 * PropertyChanged through a lock-free event, and every member logs any exception through
 * LogEx.Error and rethrows it with its stack intact.
 */
namespace rad.ReplyAssistant.Core.UI.Components
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Data;

    using rad.ReplyAssistant.Core.Database;

    #endregion

    /// <summary>
    /// Nodes are linked into a tree through AddChild, which sets Parent and fills Children
    /// together. The Can* and Header members below forward to the Allow* and Title members, so both
    /// sets of names read and write the same state.
    /// </summary>
    public class TemplateTreeViewItem : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Readonly, so the default view created over it in the constructor stays this node's view
        /// for its whole life. Items may still be added or removed.
        /// </summary>
        private readonly ObservableCollection<TemplateTreeViewItem> _children;

        /// <summary>
        /// Set only by the EmailTemplate constructor. It is null for folder nodes and for nodes
        /// built with the parameterless constructor.
        /// </summary>
        private readonly EmailTemplate _emailTemplate;

        /// <summary>
        /// Set only by the EmailTemplateFolder constructor and null otherwise, so at most one of
        /// the two model references is non-null.
        /// </summary>
        private readonly EmailTemplateFolder _emailTemplateFolder;

        private string _iconUri;

        private double _iconOpacity;

        private bool _isExpanded;

        private string _title;

        /// <summary>
        /// Backing delegate for the PropertyChanged event. It is written only by the
        /// compare-and-swap loops in the event's add and remove accessors and is read once per
        /// raise in OnPropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// The Allow* flags start as false and raise no PropertyChanged when set, so a node permits
        /// nothing until a flag is set.
        /// </summary>
        private bool _allowAddChildFolder;

        private bool _allowAddChildTemplate;

        private bool _allowDelete;

        private bool _allowDoubleClick;

        private bool _allowDrag;

        private bool _allowDropAfter;

        private bool _allowDropBefore;

        private bool _allowDropInside;

        private bool _allowEdit;

        private bool _allowRename;

        /// <summary>
        /// Set by AddChild to the node that added this one. It stays null for a root or for a node
        /// added straight through Children.
        /// </summary>
        private TemplateTreeViewItem _parent;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Every other constructor chains here, so each node has its children collection and filter
        /// before any model object is stored.
        /// </summary>
        public TemplateTreeViewItem()
        {
            _children = new ObservableCollection<TemplateTreeViewItem>();

            // GetDefaultView returns the one shared default view of _children. The filter set
            // here therefore applies to every binding of that collection, and ChildrenView returns
            // this same view on every call.
            var itemsView = this.ChildrenView;
            // The lambda captures this, so each node's view filters its own children by its own
            // _searchFilterText. The cast holds because the collection is typed to
            // TemplateTreeViewItem.
            itemsView.Filter += item => { return this.MatchesFilter((TemplateTreeViewItem)item); };

            // Icons start fully opaque. Later changes go through IconOpacity and notify.
            _iconOpacity = 1.0;
        }

        /// <summary>
        /// Template node: EmailTemplateFolder stays null. A null argument is stored as it is.
        /// </summary>
        public TemplateTreeViewItem(EmailTemplate emailTemplate)
            : this()
        {
            _emailTemplate = emailTemplate;
        }

        /// <summary>
        /// Folder node: EmailTemplate stays null.
        /// </summary>
        public TemplateTreeViewItem(EmailTemplateFolder emailTemplateFolder)
            : this()
        {
            _emailTemplateFolder = emailTemplateFolder;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null title renders as "[TemplateTreeViewItem: _title=]".
        /// </summary>
        public override string ToString()
        {
            try
            {
                return $"[TemplateTreeViewItem: _title={_title}]";
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this);
                throw;
            }
        }

        /// <summary>
        /// Stores the term, then refreshes the view so the filter reruns over every direct child.
        /// Grandchildren are filtered only when their own node is given a term. Example: with
        /// children "Reply" and "Thanks" and the term "Th", only "Thanks" is left in ChildrenView
        /// while Children still holds both. A null or empty term shows both again.
        /// </summary>
        public void UpdateFiltering(string searchText)
        {
            try
            {
                this._searchFilterText = searchText;
                // Must follow the assignment above, because Refresh calls MatchesFilter for each
                // child and MatchesFilter reads _searchFilterText.
                this.ChildrenView.Refresh();
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, searchText);
                throw;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A plain stored flag: setting it raises no PropertyChanged. The same holds for every
        /// Allow* property up to AllowRename.
        /// </summary>
        public bool AllowAddChildFolder
        {
            get
            {
                try
                {
                    return _allowAddChildFolder;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowAddChildFolder = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowAddChildTemplate
        {
            get
            {
                try
                {
                    return _allowAddChildTemplate;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowAddChildTemplate = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDelete
        {
            get
            {
                try
                {
                    return _allowDelete;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDelete = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDoubleClick
        {
            get
            {
                try
                {
                    return _allowDoubleClick;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDoubleClick = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDrag
        {
            get
            {
                try
                {
                    return _allowDrag;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDrag = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDropAfter
        {
            get
            {
                try
                {
                    return _allowDropAfter;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDropAfter = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDropBefore
        {
            get
            {
                try
                {
                    return _allowDropBefore;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDropBefore = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowDropInside
        {
            get
            {
                try
                {
                    return _allowDropInside;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowDropInside = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowEdit
        {
            get
            {
                try
                {
                    return _allowEdit;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowEdit = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public bool AllowRename
        {
            get
            {
                try
                {
                    return _allowRename;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _allowRename = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the filtered view for display, unlike Children, which always lists every child
        /// whatever the search text.
        /// </summary>
        public ICollectionView ChildrenView
        {
            get
            {
                try
                {
                    return CollectionViewSource.GetDefaultView(_children);
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// The unfiltered collection. Adding to it directly skips AddChild, so the new node's
        /// Parent stays unset, but the view still applies the filter to that node.
        /// </summary>
        public ObservableCollection<TemplateTreeViewItem> Children
        {
            get
            {
                try
                {
                    return _children;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Both model references are read-only and fixed at construction. Callers can test which
        /// one is non-null to tell template nodes from folder nodes.
        /// </summary>
        public EmailTemplate EmailTemplate
        {
            get
            {
                try
                {
                    return _emailTemplate;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }
        }

        public EmailTemplateFolder EmailTemplateFolder
        {
            get
            {
                try
                {
                    return _emailTemplateFolder;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the new string differs from the stored one by ordinal
        /// value, so assigning the same URI again notifies nothing.
        /// </summary>
        public string IconUri
        {
            get
            {
                try
                {
                    return _iconUri;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _iconUri)
                    {
                        _iconUri = value;
                        this.OnPropertyChanged(nameof(this.IconUri));
                    }
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        public double IconOpacity
        {
            get
            {
                try
                {
                    return _iconOpacity;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    // Exact double comparison: setting 1.0 over 1.0 notifies nothing, while any
                    // change, however small, notifies. NaN never equals itself, so assigning NaN
                    // notifies every time.
                    if (value != _iconOpacity)
                    {
                        _iconOpacity = value;
                        this.OnPropertyChanged(nameof(this.IconOpacity));
                    }
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Notifies only on a real change, so setting true on an already expanded node raises no
        /// event.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                try
                {
                    return _isExpanded;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _isExpanded)
                    {
                        _isExpanded = value;
                        this.OnPropertyChanged(nameof(this.IsExpanded));
                    }
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// A plain reference with no notification and no check. Assigning it does not move the node
        /// between the Children collections of different parents.
        /// </summary>
        public TemplateTreeViewItem Parent
        {
            get
            {
                try
                {
                    return _parent;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _parent = value;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Title is also the text that MatchesFilter tests. Changing a title raises PropertyChanged
        /// but does not rerun the parent's filter, so the parent's view reflects the new title only
        /// after its next Refresh, for example through UpdateFiltering.
        /// </summary>
        public string Title
        {
            get
            {
                try
                {
                    return _title;
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (value != _title)
                    {
                        _title = value;
                        this.OnPropertyChanged(nameof(this.Title));
                    }
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        #endregion

        #region Names used by TemplatesTreeView

        /// <summary>
        /// Alias of Title. Setting Header stores into Title and raises PropertyChanged under the
        /// name "Title", not "Header".
        /// </summary>
        public string Header
        {
            get { return this.Title; }
            set { this.Title = value; }
        }

        /// <summary>
        /// Stored on its own, tied to no Allow* field, and raises no PropertyChanged.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Alias of AllowDoubleClick. Each Can* property below likewise forwards to the Allow*
        /// property of the matching name, so both names share one field.
        /// </summary>
        public bool CanOpen
        {
            get { return this.AllowDoubleClick; }
            set { this.AllowDoubleClick = value; }
        }

        public bool CanDrag
        {
            get { return this.AllowDrag; }
            set { this.AllowDrag = value; }
        }

        public bool CanDropInside
        {
            get { return this.AllowDropInside; }
            set { this.AllowDropInside = value; }
        }

        public bool CanDropBefore
        {
            get { return this.AllowDropBefore; }
            set { this.AllowDropBefore = value; }
        }

        public bool CanDropAfter
        {
            get { return this.AllowDropAfter; }
            set { this.AllowDropAfter = value; }
        }

        public bool CanDelete
        {
            get { return this.AllowDelete; }
            set { this.AllowDelete = value; }
        }

        public bool CanRename
        {
            get { return this.AllowRename; }
            set { this.AllowRename = value; }
        }

        public bool CanEdit
        {
            get { return this.AllowEdit; }
            set { this.AllowEdit = value; }
        }

        /// <summary>
        /// CanDuplicate and HasContextMenu have no Allow* counterpart. They are plain
        /// auto-properties without notification.
        /// </summary>
        public bool CanDuplicate { get; set; }

        public bool HasContextMenu { get; set; }

        /// <summary>
        /// Set when the template has no variant in the tree's culture.
        /// </summary>
        public bool IcoWrongCultureVisible { get; set; }

        /// <summary>
        /// Filters this node's children by the term (see UpdateFiltering).
        /// </summary>
        public string SearchTerm
        {
            // Write-only: there is no getter, and the term is kept only in _searchFilterText.
            set { this.UpdateFiltering(value); }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// The hand-written accessors keep _propertyChanged consistent when handlers are added or
        /// removed from several threads at once, without taking a lock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                try
                {
                    var propertyChangedEventHandler = this._propertyChanged;
                    PropertyChangedEventHandler current;
                    do
                    {
                        current = propertyChangedEventHandler;
                        var updated = (PropertyChangedEventHandler)Delegate.Combine(current, value);
                        // CompareExchange stores updated only if the field still holds current,
                        // and it returns whatever the field held. If another thread changed the
                        // field in between, the returned value differs, so the loop rebuilds the
                        // combined delegate from that newer list and retries. Adding the same
                        // handler twice subscribes it twice.
                        propertyChangedEventHandler = Interlocked.CompareExchange(ref this._propertyChanged, updated, current);
                    }
                    while (propertyChangedEventHandler != current);
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }

            remove
            {
                try
                {
                    var propertyChangedEventHandler = this._propertyChanged;
                    PropertyChangedEventHandler current;
                    do
                    {
                        current = propertyChangedEventHandler;
                        // Delegate.Remove drops the last occurrence of value. Removing a handler
                        // that is not subscribed leaves the list unchanged, and removing the only
                        // handler leaves null.
                        var updated = (PropertyChangedEventHandler)Delegate.Remove(current, value);
                        propertyChangedEventHandler = Interlocked.CompareExchange(ref this._propertyChanged, updated, current);
                    }
                    while (propertyChangedEventHandler != current);
                }
                catch (Exception ex)
                {
                    LogEx.Error(ex, this, value);
                    throw;
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Links a child both ways. A null child throws NullReferenceException at the Parent
        /// assignment, which is logged and rethrown. The same child added twice appears twice, and
        /// a child taken from another node is not removed from that node.
        /// </summary>
        public void AddChild(TemplateTreeViewItem child)
        {
            try
            {
                // Parent is set before the add, so handlers of the collection's change event
                // already see the link. The add also makes the view run MatchesFilter on the new
                // child, so its Title is tested at once against any active search text.
                child.Parent = this;
                _children.Add(child);
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, child);
                throw;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// In this class it is raised by the setters of Title, IconUri, IconOpacity and IsExpanded.
        /// Each setter calls it after updating its field, so handlers read the new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = default(PropertyChangedEventHandler);

            try
            {
                // Reading the field once into a local means that a handler removed on another
                // thread between the null check and the call cannot turn it null. An exception
                // from any handler is logged with the handler list and rethrown to the setter that
                // raised it.
                handler = this._propertyChanged;
                handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, propertyName, handler);
                throw;
            }
        }

        #endregion

        #region Fields

        /// <summary>Текст в фильтре</summary>
        /// <remarks>Задается со стороны UI</remarks>
        private string _searchFilterText;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the unfiltered Children of the given node, not its view. A null node throws
        /// NullReferenceException, which is logged and rethrown.
        /// </summary>
        private static IEnumerable<TemplateTreeViewItem> GetChildren(TemplateTreeViewItem item)
        {
            try
            {
                return item.Children;
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, item);
                throw;
            }
        }

        /// <summary>
        /// This is an ordinal, case-sensitive substring test of the child's Title against this
        /// node's search text. A null or empty search text, the state until UpdateFiltering is
        /// called, matches every child (otherwise no child could be added before a search). A null
        /// Title throws NullReferenceException, which is logged and rethrown. Example: "Re"
        /// matches "Reply" but not "reply".
        /// </summary>
        private bool MatchesFilter(TemplateTreeViewItem child)
        {
            try
            {
                return string.IsNullOrEmpty(_searchFilterText) || child.Title.Contains(_searchFilterText);
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, child);
                throw;
            }
        }

        #endregion
    }
}
