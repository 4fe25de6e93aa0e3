using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components;

/// <summary>
/// A button that shows an image, the RadButton counterpart of IconToggleButton.
/// </summary>
public class IconButton : RadButton
{
    public IconButton()
    {
        DefaultStyleKey = typeof(IconButton);
    }

    public static DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource),
        typeof(IconButton), new PropertyMetadata(null, OnIconPropertyChanged));

    public ImageSource Icon
    {
        get => (ImageSource)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// As in IconToggleButton, each Icon change rebuilds Content.
    /// </summary>
    private static void OnIconPropertyChanged(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is not IconButton iconButton) return;
        iconButton.SetContent();
    }

    private void SetContent()
    {
        var image = new Image();
        image.Source = Icon;
        image.Stretch = Stretch.None;
        Content = image;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        SetContent();
    }
}
