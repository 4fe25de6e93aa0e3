// Stand-in for FlexCel: a cell format (only its number format) and the formatting of a cell value with an Excel
// number format as a sheet shows it, in the current culture, handed on to ExcelNumberFormat.
using System.Drawing;
using System.Globalization;
using ExcelNumberFormat;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    public class TFlxFormat
    {
        public TFlxFormat(string format)
        {
            Format = format;
        }

        /// <summary>The number format, e.g. "General", "0.00" or "dd/mm/yyyy".</summary>
        public string Format { get; private set; }
    }

    public static class TFlxNumberFormat
    {
        /// <summary>The value as text with the format; ExcelNumberFormat uses no colors, so color stays as it is.</summary>
        public static string FormatValue(object value, string format, ref Color color, XlsFile workbook)
        {
            return new NumberFormat(format).Format(value, CultureInfo.CurrentCulture);
        }
    }
}
