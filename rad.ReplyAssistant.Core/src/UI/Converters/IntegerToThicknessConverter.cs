/*
 * A binding converter that turns an integer into a Thickness with one nonzero side, picked by
 * Direction, whose length is the integer times Scale. Direction starts as Right and Scale as zero,
 * and values that are not integers are returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Converters;

public class IntegerToThicknessConverter : IValueConverter
{
    public IntegerToThicknessConverter()
    {
        Direction = Direction.Right;
    }

    private Direction direction;

    public Direction Direction
    {
        get => direction;
        set => direction = value;
    }

    private int scale;

    public int Scale
    {
        get => scale;
        set => scale = value;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int i)
        {
            // For example, with Scale 10 and a value of 3 the length is 30; if Scale is left at 0,
            // every result is a zero thickness.
            var length = i * Scale;
            switch (Direction)
            {
                case Direction.Left:
                    return new Thickness(length, 0, 0, 0);
                case Direction.Up:
                    return new Thickness(0, length, 0, 0);
                case Direction.Right:
                    // Thickness takes left, top, right, bottom in that order, so Right fills only
                    // the third argument, giving Thickness(0, 0, 30, 0) for a length of 30.
                    return new Thickness(0, 0, length, 0);
                case Direction.Down:
                    return new Thickness(0, 0, 0, length);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
