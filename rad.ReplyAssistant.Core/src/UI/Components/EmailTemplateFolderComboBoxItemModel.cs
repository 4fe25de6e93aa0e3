#region File Imports

using System.Collections.Generic;
using System.Linq;
using rad.ReplyAssistant.Core.Database;

#endregion

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// One folder node of the EmailTemplateFolderComboBox: the folder-only counterpart of
  /// EmailTemplateComboBoxItemModel. Folders whose id is excluded are left out with their
  /// subfolders.
  /// </summary>
  public class EmailTemplateFolderComboBoxItemModel
    : TreeViewComboBoxItemModel
  {
    private readonly long _id;

    public EmailTemplateFolderComboBoxItemModel(EmailTemplateFolder folder, List<long> excludedIds)
    {
      _id = folder.Id;
      Selectable = true;
      Caption = string.IsNullOrWhiteSpace(folder.Title)
        ? null
        : folder.Title;

      foreach (var childFolder in from child in folder.EmailTemplateFolders
                                  orderby child.Position
                                  select child)
      {
        if (excludedIds != null && excludedIds.Contains(childFolder.Id))
        {
          continue;
        }

        Items.Add(new EmailTemplateFolderComboBoxItemModel(childFolder, excludedIds));
      }
    }

    public long Id
    {
      get
      {
        return _id;
      }
    }
  }
}
