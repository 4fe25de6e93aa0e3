/*
 * Maps a bool binding source to a UI Automation ToggleState and back, so a bool or null property
 * can drive a three-state toggle. Null becomes Indeterminate, true becomes On and false becomes
 * Off; ConvertBack reverses this, and Indeterminate turns back into null.
 */
using System;
using System.Globalization;
using System.Windows.Automation;
using System.Windows.Data;

namespace rad.ReplyAssistant.Core.UI.Converters
{
    public class BooleanToToggleStateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( value == null ) { return ToggleState.Indeterminate; }
            if ( value is bool ) return ( ( bool )value ) ? ToggleState.On : ToggleState.Off;
            // Values that are neither null nor bool pass through unchanged rather than failing.
            return value;
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( value is ToggleState )
            {
                var state = ( ToggleState )value;
                switch ( state )
                {
                    case ToggleState.Off:
                        return false;
                    case ToggleState.On:
                        return true;
                    case ToggleState.Indeterminate:
                        return null;
                    default:
                        // Only reached for a ToggleState outside its three named members, such as
                        // an integer cast to the enum.
                        throw new ArgumentOutOfRangeException();
                }
            }
            return value;
        }

        #endregion
    }
}
