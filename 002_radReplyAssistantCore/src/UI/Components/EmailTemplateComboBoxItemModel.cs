#region File Imports

using System.Linq;
using rad.ReplyAssistant.Core.Database;

#endregion

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// One tree node for a folder or a template. Folders hold their children, and templates are
  /// leaves.
  /// </summary>
  public class EmailTemplateComboBoxItemModel
    : TreeViewComboBoxItemModel
  {
    private readonly long? _templateId;

    public EmailTemplateComboBoxItemModel(EmailTemplate template)
    {
      // Only templates with an id can be picked.
      Selectable = template.TemplateId.HasValue;
      _templateId = template.TemplateId;
      // A blank title gives a null caption.
      Caption = string.IsNullOrWhiteSpace(template.Title.Current)
        ? null
        : template.Title.Current;
    }

    public EmailTemplateComboBoxItemModel(EmailTemplateFolder folder)
    {
      // The root folder cannot be picked. This constructor never sets _templateId, so every folder
      // reports a null TemplateId.
      Selectable = folder.ParentFolderId.HasValue;

      Caption = string.IsNullOrWhiteSpace(folder.Title.Current)
        ? null
        : folder.Title.Current;


      // And add all child folders.
      foreach (var childFolder in from child in folder.EmailTemplateFolders
                                  orderby child.SortOrder
                                  select child)
      {
        // Child folders come before templates, and each group is ordered by SortOrder.
        Items.Add(new EmailTemplateComboBoxItemModel(childFolder));
      }

      // And all child templates.
      foreach (var template in from item in folder.EmailTemplates
                               orderby item.SortOrder
                               select item)
      {
        Items.Add(new EmailTemplateComboBoxItemModel(template));
      }

    }

    public long? TemplateId
    {
      get
      {
        return _templateId;
      }
    }
  }
}
