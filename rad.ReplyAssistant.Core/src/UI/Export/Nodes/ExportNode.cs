using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Base class used for building up a tree view during choosing email templates and
    ///   email template folders which should be exported.
    /// </summary>
    public abstract class ExportNode : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Readonly and never replaced, so bindings keep the same list; List&lt;T&gt; raises no
        /// change events, so fill it before the tree binds.
        /// </summary>
        private readonly List<ExportNode> _children = new List<ExportNode>();
        private bool? _isChecked;
        private bool _isRootNode;
        private bool _isExpanded;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        protected ExportNode()
        {
            // A bool? starts as null; setting false makes a new node unchecked instead.
            _isChecked = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Returns the child nodes.
        /// </summary>
        public List<ExportNode> Children
        {
            get { return _children; }
        }

        /// <summary>
        ///   Returns the icon <see cref="Uri" />.
        /// </summary>
        public abstract Uri IconUri { get; }

        /// <summary>
        ///   Gets or sets whether node is checked.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        ///   Returns whether node is a root node.
        /// </summary>
        public bool IsRootNode
        {
            get { return _isRootNode; }
            // This setter and the one for IsExpanded raise no PropertyChanged, so a bound view
            // only sees the value present when it reads the binding.
            set { _isRootNode = value; }
        }

        /// <summary>
        ///   Gets or sets whether node has been expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }

        /// <summary>
        ///   Returns the title.
        /// </summary>
        public abstract string Title { get; }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        ///   Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Methods

        /// <summary>
        ///   Called when a property changes.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first keeps a concurrent unsubscribe from leaving it null
            // between the check and the call.
            var propertyChanged = PropertyChanged;

            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
