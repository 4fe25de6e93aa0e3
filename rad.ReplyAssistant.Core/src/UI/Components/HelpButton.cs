/*
 * A Telerik button that opens help when clicked: a topic set through the HelpTopic dependency
 * property selects that page, and otherwise the general help is shown.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components;

public class HelpButton : RadButton
{
    public static DependencyProperty HelpTopicProperty = DependencyProperty.Register(nameof(HelpTopic), typeof(string),
        typeof(HelpButton), new PropertyMetadata(null));

    public HelpButton()
    {
        DefaultStyleKey = typeof(HelpButton);
    }


    public string HelpTopic
    {
        get { return (string)GetValue(HelpTopicProperty); }
        set { SetValue(HelpTopicProperty, value); }
    }


    protected override void OnClick()
    {
        base.OnClick();
        // A null or empty topic falls through to the parameterless call; the return keeps both
        // calls from running on one click.
        if (!string.IsNullOrEmpty(HelpTopic))
        {
            HelpManager.ShowHelp(HelpTopic);
            return;
        }

        HelpManager.ShowHelp();
    }
}
