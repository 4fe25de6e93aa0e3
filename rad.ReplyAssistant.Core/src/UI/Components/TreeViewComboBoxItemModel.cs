using System.Collections.ObjectModel;

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// One node shown by a TreeViewComboBox: a caption, whether it may be picked, and its child
  /// nodes.
  /// </summary>
  public class TreeViewComboBoxItemModel
  {
    private readonly ObservableCollection<TreeViewComboBoxItemModel> _items;

    public TreeViewComboBoxItemModel()
    {
      _items = new ObservableCollection<TreeViewComboBoxItemModel>();
    }

    public string Caption { get; set; }

    public bool Selectable { get; set; }

    public ObservableCollection<TreeViewComboBoxItemModel> Items
    {
      get
      {
        return _items;
      }
    }

    public override string ToString()
    {
      return Caption;
    }
  }
}
