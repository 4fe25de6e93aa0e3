/*
 * A Telerik toggle button whose content is an image built from the Icon dependency property and
 * shown at its own size. The image is rebuilt both when Icon changes and when the template is
 * applied, so the content follows the current icon either way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components;

public class IconToggleButton : RadToggleButton
{
    public IconToggleButton()
    {
        DefaultStyleKey = typeof(IconToggleButton);
    }

    public static DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource),
        typeof(IconToggleButton), new PropertyMetadata(null, OnIconPropertyChanged));

    public ImageSource Icon
    {
        get => (ImageSource)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    private static void OnIconPropertyChanged(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        // The change callback is static, so the sender is cast back to reach the instance whose
        // content must be rebuilt.
        if (dependencyObject is not IconToggleButton iconToggleButton) return;
        iconToggleButton.SetContent();
    }

    private void SetContent()
    {
        var image = new Image();
        image.Source = Icon;
        // Stretch.None draws the image at its source size instead of scaling it to fill the
        // button.
        image.Stretch = Stretch.None;
        Content = image;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        SetContent();
    }
}
