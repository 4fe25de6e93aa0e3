/*
 * Presents email template folders as a tree inside a drop-down and keeps a nullable folder id in
 * step with the chosen tree item. UpdateItems loads the root folder through a database context
 * resolved from the container. It wraps that folder, together with the excluded id list, as the
 * single top-level item and then calls SynchronizeSelectedItem. Setting SelectedTemplateFolderId
 * searches the flattened hierarchy for the matching item and assigns it to the base SelectedItem.
 * A user pick travels back through the OnSelectionChanged override, which writes the picked item's
 * id, and the isInternalChange flag set around program-driven updates decides whether that
 * write-back happens.
 */
using Licensing;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components
{
  public class EmailTemplateFolderComboBox : TreeViewComboBox
  {
    public static DependencyProperty SelectedTemplateFolderIdProperty = DependencyProperty.Register(StringTable.ReadString(22824), typeof (long?), typeof (EmailTemplateFolderComboBox), new PropertyMetadata((object) null, new PropertyChangedCallback(OnSelectedTemplateIdPropertyChanged)));
    public static DependencyProperty ExcludedFoldersIdsProperty = DependencyProperty.Register(StringTable.ReadString(22873), typeof (List<long>), typeof (EmailTemplateFolderComboBox), new PropertyMetadata((object) null, new PropertyChangedCallback(OnExcludedFoldersIdsPropertyChanged)));
    /// <summary>
    /// Separate from the base class's private flag of the same name; only this class's
    /// OnSelectionChanged reads it.
    /// </summary>
    private bool isInternalChange;
    /// <summary>
    /// Holds the top-level item models that SynchronizeSelectedItem searches, so it must be rebuilt
    /// before the selection is resynced.
    /// </summary>
    private List<EmailTemplateFolderComboBoxItemModel> items;

    public EmailTemplateFolderComboBox()
    {
      DefaultStyleKey = typeof (EmailTemplateFolderComboBox);
      this.items = new List<EmailTemplateFolderComboBoxItemModel>();
    }

    public List<long> ExcludedFoldersIds
    {
      get
      {
        try
        {
          return (List<long>) this.GetValue(ExcludedFoldersIdsProperty);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportDisposeFailure(ex, this);
          throw;
        }
      }
      set
      {
        try
        {
          this.SetValue(ExcludedFoldersIdsProperty, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    private static void OnExcludedFoldersIdsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      EmailTemplateFolderComboBox templateFolderComboBox = null;
      try
      {
        templateFolderComboBox = dependencyObject as EmailTemplateFolderComboBox;
        if (templateFolderComboBox == null)
          return;
        templateFolderComboBox.OnExcludedFoldersIdsChanged();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, dependencyObject, dependencyPropertyChangedEventArgs, templateFolderComboBox);
        throw;
      }
    }

    private void OnExcludedFoldersIdsChanged()
    {
      try
      {
        // A change of the excluded list rebuilds the whole item list from the database rather than
        // patching the affected nodes.
        this.UpdateItems();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportDisposeFailure(ex, this);
        throw;
      }
    }

    public long? SelectedTemplateFolderId
    {
      get
      {
        try
        {
          return (long?) this.GetValue(SelectedTemplateFolderIdProperty);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportDisposeFailure(ex, this);
          throw;
        }
      }
      set
      {
        try
        {
          this.SetValue(SelectedTemplateFolderIdProperty, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    private static void OnSelectedTemplateIdPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      EmailTemplateFolderComboBox templateFolderComboBox = null;
      try
      {
        templateFolderComboBox = dependencyObject as EmailTemplateFolderComboBox;
        if (templateFolderComboBox == null)
          return;
        templateFolderComboBox.SynchronizeSelectedItem();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, dependencyObject, dependencyPropertyChangedEventArgs, templateFolderComboBox);
        throw;
      }
    }

    public override void OnApplyTemplate()
    {
      try
      {
        base.OnApplyTemplate();
        // In the designer no database load is attempted, so the control shows no items there.
        if (DesignerProperties.GetIsInDesignMode(this))
          return;
        this.UpdateItems();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportDisposeFailure(ex, this);
        throw;
      }
    }

    public void UpdateItems()
    {
      IDatabaseContext databaseContext = null;
      EmailTemplateFolder parentFolder = null;
      try
      {
        // The flag is set from one table entry before the rebuild and reset from another after
        // ItemsSource is assigned, so OnSelectionChanged can tell this reassignment apart from a
        // user pick.
        this.isInternalChange = ConstantTable.GetInt(2984) != 0;
        this.items = new List<EmailTemplateFolderComboBoxItemModel>();
        databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>();
        try
        {
          // First throws when no folder has a null parent id, and that exception is reported and
          // rethrown. Only this root becomes a top-level item; deeper folders are reached through
          // its Items.
          parentFolder = databaseContext.EmailTemplateFolders.First<EmailTemplateFolder>(arg => arg.ParentFolderId == null);
          this.items.Add(new EmailTemplateFolderComboBoxItemModel(parentFolder, this.ExcludedFoldersIds));
        }
        finally
        {
          // The context serves only the root query and is disposed even when First throws.
          if (databaseContext != null)
            databaseContext.Dispose();
        }
        this.ItemsSource = this.items;
        this.isInternalChange = ConstantTable.GetInt(2996) != 0;
        // A resync is needed because the previous SelectedItem belongs to the discarded list; for
        // example, with id 7 selected, the new model whose Id is 7 is looked up and assigned.
        this.SynchronizeSelectedItem();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, this, databaseContext, parentFolder);
        throw;
      }
    }

    private void SynchronizeSelectedItem()
    {
      EmailTemplateFolderComboBoxItemModel boxItemModel = null;
      try
      {
        // Assigning SelectedItem below re-enters OnSelectionChanged through the base property
        // callback; the flag set here and reset afterwards governs whether that call writes the id
        // back to SelectedTemplateFolderId.
        this.isInternalChange = ConstantTable.GetInt(3000) != 0;
        if (!this.SelectedTemplateFolderId.HasValue)
        {
          this.SelectedItem = null;
        }
        else
        {
          // Searches every level, using GetChildFolders to reach children; if no item has the id,
          // FirstOrDefault gives null and the selection is cleared.
          IEnumerable<EmailTemplateFolderComboBoxItemModel> allFolders = this.items.FlattenHierarchy<EmailTemplateFolderComboBoxItemModel>(GetChildFolders);
          boxItemModel = allFolders.FirstOrDefault<EmailTemplateFolderComboBoxItemModel>(this.IsSelectedFolder);
          this.SelectedItem = boxItemModel;
        }
        this.isInternalChange = ConstantTable.GetInt(3004) != 0;
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportLoadException(ex, this, boxItemModel);
        throw;
      }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      EmailTemplateFolderComboBoxItemModel boxItemModel = null;
      try
      {
        base.OnSelectionChanged(e);
        // Skips the write-back while SynchronizeSelectedItem or UpdateItems is driving the change,
        // according to the flag's current value.
        if (this.isInternalChange)
          return;
        boxItemModel = this.SelectedItem as EmailTemplateFolderComboBoxItemModel;
        // A cleared selection, or an item that is not a folder model, sets the id to null.
        if (boxItemModel != null)
          this.SelectedTemplateFolderId = new long?(boxItemModel.Id);
        else
          this.SelectedTemplateFolderId = new long?();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, this, e, boxItemModel);
        throw;
      }
    }

    private static IEnumerable<EmailTemplateFolderComboBoxItemModel> GetChildFolders(EmailTemplateFolderComboBoxItemModel item)
    {
      try
      {
        // OfType drops any child that is not a folder model, so such children and their subtrees
        // are never searched.
        return item.Items.OfType<EmailTemplateFolderComboBoxItemModel>();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportDisposeFailure(ex, item);
        throw;
      }
    }

    private bool IsSelectedFolder(EmailTemplateFolderComboBoxItemModel item)
    {
      try
      {
        long folderId = item.Id;
        long? selectedFolderId = this.SelectedTemplateFolderId;
        // GetValueOrDefault turns a null selection into 0, so HasValue is what rejects a folder
        // with Id 0 when nothing is selected; with selection 5, an item with Id 5 returns true.
        if (folderId == selectedFolderId.GetValueOrDefault())
          return selectedFolderId.HasValue;
        // Mismatched ids return the table value.
        return ConstantTable.GetInt(3008) != 0;
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportLoadException(ex, this, item);
        throw;
      }
    }
  }
}
