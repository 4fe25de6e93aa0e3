#region File Imports

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Tools;

#endregion

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  ///   Implements the <see cref="EmailTemplateComboBox" /> control.
  /// </summary>
  public class EmailTemplateComboBox
    : TreeViewComboBox
  {
    /// <summary>
    ///   Identifies the <see cref="AllowEmpty" /> dependency property.
    /// </summary>
    public static DependencyProperty AllowEmptyProperty;

    /// <summary>
    ///   Identifies the <see cref="SelectedTemplateId" /> dependency property.
    /// </summary>
    public static DependencyProperty SelectedTemplateIdProperty;

    /// <summary>
    /// True while items or the selection are set in code. Both selection handlers then return
    /// early, so rebuilding the list or restoring a selection never writes back into
    /// SelectedTemplateId.
    /// </summary>
    private bool _isUpdatingSelection;

    private List<EmailTemplateComboBoxItemModel> _items;
    private readonly EmailTemplateComboBoxItemModel _emptyComboBoxItem;

    /// <summary>
    ///   Creates a new instance of the <see cref="EmailTemplateComboBox" /> class.
    /// </summary>
    public EmailTemplateComboBox()
    {
      // Looks up the default style keyed by this type rather than the base control's style.
      DefaultStyleKey = typeof(EmailTemplateComboBox);

      _items = new List<EmailTemplateComboBoxItemModel>();


      // Create the "none" option value.
      var emptyOptionTemplate = new EmailTemplate();
      var locString = new LocString();
      locString.Key = "CommandSkip";
      emptyOptionTemplate.Title = locString.Value;
      // The preview check accepts only items with an id, so the "none" item needs one. Choosing it
      // sets SelectedTemplateId to -1, not null.
      emptyOptionTemplate.Id = -1;
      // Built once per instance and reused on every UpdateItems call.
      _emptyComboBoxItem = new EmailTemplateComboBoxItemModel(emptyOptionTemplate);
    }


    /// <summary>
    ///   Initializes the <see cref="EmailTemplateComboBox" /> type.
    /// </summary>
    static EmailTemplateComboBox()
    {
      SelectedTemplateIdProperty = DependencyProperty.Register(
        "SelectedTemplateId",
        typeof(long?),
        typeof(EmailTemplateComboBox),
        new PropertyMetadata(null, OnSelectedTemplateIdPropertyChanged)
      );

      // There is no change callback, so a new AllowEmpty value only shows after the next
      // UpdateItems.
      AllowEmptyProperty = DependencyProperty.Register(
        "AllowEmpty",
        typeof(bool),
        typeof(EmailTemplateComboBox),
        new PropertyMetadata(false)
      );
    }


    /// <summary>
    ///   Gets or sets whether to allow an empty value for the combobox selection.
    /// </summary>
    public bool AllowEmpty
    {
      get
      {
        return (bool)GetValue(AllowEmptyProperty);
      }
      set
      {
        SetValue(AllowEmptyProperty, value);
      }
    }


    /// <summary>
    ///   Gets or sets the nullable selected <see cref="EmailTemplate.TemplateId" />.
    /// </summary>
    public long? SelectedTemplateId
    {
      get
      {
        return (long?)GetValue(SelectedTemplateIdProperty);
      }
      set
      {
        SetValue(SelectedTemplateIdProperty, value);
      }
    }


    /// <summary>
    ///   Called when the <see cref="SelectedTemplateIdProperty" /> property is changed.
    /// </summary>
    /// <param name="dependencyObject">
    ///   The <see cref="DependencyObject" /> whose property is changing.
    /// </param>
    /// <param name="dependencyPropertyChangedEventArgs">
    ///   The <see cref="DependencyPropertyChangedEventArgs" /> related to the property change event.
    /// </param>
    private static void OnSelectedTemplateIdPropertyChanged(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var cb = dependencyObject as EmailTemplateComboBox;

      if (cb == null)
      {
        return;
      }

      // This may run before any items are loaded. The list is then empty and the selection is
      // cleared.
      cb._UpdateSelectedItem();
    }


    /// <summary>
    ///   Called when the <see cref="EmailTemplateComboBox" /> should be updated.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Don't bother doing anything additional in design mode.
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        return;
      }

      // Items are reloaded from the database each time the template is applied.
      UpdateItems();
    }


    /// <summary>
    ///   Updates the <see cref="EmailTemplateComboBox" />'s <see cref="EmailTemplateComboBoxItemModel" />'s
    ///   and corresponding <see cref="TreeViewComboBoxItemModel" />.
    /// </summary>
    public void UpdateItems()
    {
      IDatabaseContext db = null;
      EmailTemplateFolder rootFolder = null;

      // Replacing ItemsSource clears the selection. Without the flag, OnSelectionChanged would
      // then set the bound id to null.
      _isUpdatingSelection = true;

      _items = new List<EmailTemplateComboBoxItemModel>();

      // The item model reads child folders and templates recursively in its constructor, so the
      // whole tree is built before the context is disposed. First throws when no folder lacks a
      // parent, so the database must hold a root folder.
      using (db = DependencyManager.Container.Resolve<IDatabaseContext>())
      {
        // Add the root folder to the _items collection.
        rootFolder = db.EmailTemplateFolders.First(c => c.ParentFolderId == null); 
        _items.Add(new EmailTemplateComboBoxItemModel(rootFolder));
      }

      if (AllowEmpty)
      {
        // Inserted at index 0 so "none" is listed above the root folder.
        _items.Insert(0, _emptyComboBoxItem);
      }


      ItemsSource = _items;

      _isUpdatingSelection = false;

      // Reselects the item for the current SelectedTemplateId among the new items.
      _UpdateSelectedItem();
    }


    /// <summary>
    ///   Update the <see cref="EmailTemplateComboBox" />'s selected <see cref="EmailTemplateComboBoxItemModel" />
    ///   to be the one corresponding to the <see cref="SelectedTemplateId" />.
    /// </summary>
    private void _UpdateSelectedItem()
    {
      EmailTemplateComboBoxItemModel selectedItem = null;

      _isUpdatingSelection = true;

      // Determine which item should be selected.
      if (!SelectedTemplateId.HasValue)
      {
        SelectedItem = null;
      }
      else
      {
        // Searches every level of the tree, including the "none" item. If nothing matches, the
        // selection is cleared but SelectedTemplateId keeps its value.
        selectedItem =
          _items.FlattenHierarchy(item => item.Items.OfType<EmailTemplateComboBoxItemModel>())
            .FirstOrDefault(item => item.TemplateId == SelectedTemplateId);
        SelectedItem = selectedItem;
      }

      _isUpdatingSelection = false;
    }


    /// <summary>
    ///   Method invoked when the selected item is about to change.
    /// </summary>
    /// <param name="e">
    ///   A <see cref="SelectionChangedEventArgs" /> related to the selection change.
    /// </param>
    protected override void OnPreviewSelectionChanged(SelectionChangedEventArgs e)
    {
      EmailTemplateComboBoxItemModel selectedItem = null;

      base.OnPreviewSelectionChanged(e);

      // Check if we are currently updating the available selections.
      if (_isUpdatingSelection)
      {
        return;
      }

      // Check if the new item selection is valid.
      //
      // Valid combinations include:
      // - Empty/new selection
      // - Selection is a valid data item
      selectedItem = e.AddedItems.OfType<EmailTemplateComboBoxItemModel>().FirstOrDefault();
      if (selectedItem != null)
      {
        // Items without an id, such as folders, are rejected by marking the event handled.
        if (!selectedItem.TemplateId.HasValue)
        {
          e.Handled = true;
        }
      }
    }


    /// <summary>
    ///   Method invoked when the selected item has changed.
    /// </summary>
    /// <param name="e">
    ///   A <see cref="SelectionChangedEventArgs" /> related to the selection change.
    /// </param>
    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      EmailTemplateComboBoxItemModel selectedItem = null;

      base.OnSelectionChanged(e);

      // Check if we are currently updating the available selections.
      if (_isUpdatingSelection)
      {
        return;
      }

      // Check if a valid item was selected.
      selectedItem = SelectedItem as EmailTemplateComboBoxItemModel;
      if (selectedItem != null)
      {
        // Update the control's selection value.
        if (selectedItem.TemplateId.HasValue)
        {
          SelectedTemplateId = selectedItem.TemplateId.Value;
          return;
        }
      }

      // Reached for folders, for a cleared selection and for items of another type.
      SelectedTemplateId = null;
    }
  }
}
