/*
 * Backs a dialog editing a template field's name and its list of choices, which bound views follow
 * through the collection's own change events.
 */
using System.Collections.ObjectModel;

namespace rad.ReplyAssistant.Core.UI.Templating.Fields
{
  public class EmailTemplateChoiceFieldDialogModel : Model.ViewModel
  {
    private readonly ObservableCollection<FieldChoice> myChoices;
    private string          myFieldName;


    public EmailTemplateChoiceFieldDialogModel()
    {
      myChoices = new ObservableCollection<FieldChoice>();
    }

    public ObservableCollection<FieldChoice> Choices
    {
      get { return myChoices; }
    }

    public string FieldName
    {
      get { return myFieldName; }
      set
      {
        // Skipping equal values avoids redundant change notifications.
        if (value == myFieldName) return;
        myFieldName = value;
        OnPropertyChanged("FieldName");
      }
    }

    public void AddChoice()
    {
      myChoices.Add(new FieldChoice());
    }

    public void RemoveChoice(FieldChoice choice)
    {
      // Does nothing when the choice isn't in the list.
      myChoices.Remove(choice);
    }
  }
}
