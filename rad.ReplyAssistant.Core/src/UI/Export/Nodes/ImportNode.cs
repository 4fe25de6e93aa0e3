/*
 * Holds one node of the import tree. Subclasses supply its icon and title, and each node owns a
 * mutable list of child nodes plus check, root and expansion flags.
 */
namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion

    public abstract partial class ImportNode
    {
        #region Fields

        private readonly List<ImportNode> _children;
        /// <summary>
        /// Nullable so a node can be checked, unchecked or indeterminate; SetIsChecked stores the
        /// value as given and changes no child or parent.
        /// </summary>
        private bool? _isChecked;
        private bool _isRootNode;
        private bool _isExpanded;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportNode"/> class.
        /// </summary>
        protected ImportNode()
        {
            _children = new List<ImportNode>();
            // Every node starts ticked, so a freshly loaded tree counts as fully selected for
            // import.
            this.SetIsChecked( true);
        }

        #endregion

        #region Properties

        public abstract Uri IconUri { get; }
        public abstract string Title { get; }
        /// <summary>
        /// Returns the live list, so callers add children by changing it; the list itself is never
        /// replaced.
        /// </summary>
        public List<ImportNode> Children { get { return _children; } }
        public bool? IsChecked { get { return _isChecked; } set { this.SetIsChecked( value); } }

        public bool IsRootNode
        {
            get { return _isRootNode; }
            set { _isRootNode = value; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }

        #endregion

        #region Methods

        public void SetIsChecked( bool? isChecked)
        {
            _isChecked = isChecked;
        }

        #endregion
    }
}
