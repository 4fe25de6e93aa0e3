/*
 * Builds a tree of nodes from an email template folder, recursing through child folders and adding
 * templates as leaves. Only template nodes carry an id, so folder nodes report a null TemplateId.
 */
#region File Imports

using System.Linq;
using rad.ReplyAssistant.Core.Database;

#endregion

namespace rad.ReplyAssistant.Core.UI.Components
{
  public class EmailTemplateComboBoxItemModel
    : TreeViewComboBoxItemModel
  {
    private readonly long? _templateId;

    public EmailTemplateComboBoxItemModel(EmailTemplate template)
    {
      // Only an Id of 0 blocks selection; a negative id such as -1 stays selectable.
      Selectable = template.Id != 0;
      _templateId = template.Id;
      // A blank or whitespace-only title becomes a null caption.
      Caption = string.IsNullOrWhiteSpace(template.Title)
        ? null
        : template.Title;
    }

    public EmailTemplateComboBoxItemModel(EmailTemplateFolder folder)
    {
      // The root folder has no parent, so it cannot be picked.
      Selectable = folder.ParentFolderId.HasValue;

      Caption = string.IsNullOrWhiteSpace(folder.Title)
        ? null
        : folder.Title;


      // And add all child folders.
      foreach (var childFolder in from child in folder.EmailTemplateFolders
                                  orderby child.Position
                                  select child)
      {
        // Child folders come before templates, and each group is ordered by Position.
        Items.Add(new EmailTemplateComboBoxItemModel(childFolder));
      }

      // And all child templates.
      foreach (var template in from item in folder.EmailTemplates
                               orderby item.Position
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
