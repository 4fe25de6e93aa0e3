// Stand-in for FlexCel: a workbook read from an .xls or .xlsx file, handed on to ExcelDataReader. Sheets, rows and
// columns count from 1, as in FlexCel. The whole workbook is read when the file is opened. A cell's format index
// (its "XF") is the place of its number format in this workbook's list of the formats its cells use (0: General).
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public class XlsFile
    {
        private sealed class Cell
        {
            public object Value;
            public int Format;
        }

        private readonly List<List<Cell[]>> _sheets = new List<List<Cell[]>>();
        private readonly List<string> _formats = new List<string> { "General" };
        private int _activeSheet = 1;

        public XlsFile(string fileName)
        {
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var rows = new List<Cell[]>();
                    while (reader.Read())
                    {
                        var row = new Cell[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            object value = reader.GetValue(i);
                            if (value != null)
                                row[i] = new Cell { Value = value, Format = FormatIndex(reader.GetNumberFormatString(i)) };
                        }
                        rows.Add(row);
                    }
                    _sheets.Add(rows);
                } while (reader.NextResult());
            }
        }

        /// <summary>The sheet that the cell methods read, from 1.</summary>
        public int ActiveSheet
        {
            get { return _activeSheet; }
            set
            {
                if (value < 1 || value > _sheets.Count)
                    throw new ArgumentOutOfRangeException("value", string.Format("The workbook has {0} sheets.", _sheets.Count));
                _activeSheet = value;
            }
        }

        /// <summary>The last row of the sheet (from 1) that has a value.</summary>
        public int GetRowCount(int sheet)
        {
            if (sheet < 1 || sheet > _sheets.Count)
                throw new ArgumentOutOfRangeException("sheet", string.Format("The workbook has {0} sheets.", _sheets.Count));
            var rows = _sheets[sheet - 1];
            for (int row = rows.Count; row > 0; row--)
            {
                if (LastColumn(rows[row - 1]) > 0)
                    return row;
            }
            return 0;
        }

        /// <summary>The last column (from 1) of the active sheet's row that has a value.</summary>
        public int ColCountInRow(int row)
        {
            var rows = _sheets[_activeSheet - 1];
            return row >= 1 && row <= rows.Count ? LastColumn(rows[row - 1]) : 0;
        }

        /// <summary>The value of a cell of the active sheet (null when empty); XF gets its format index.</summary>
        public object GetCellValue(int row, int col, ref int XF)
        {
            var cell = GetCell(row, col);
            XF = cell == null ? 0 : cell.Format;
            return cell == null ? null : cell.Value;
        }

        public int GetCellFormat(int row, int col)
        {
            var cell = GetCell(row, col);
            return cell == null ? 0 : cell.Format;
        }

        public TFlxFormat GetFormat(int XF)
        {
            return new TFlxFormat(_formats[XF]);
        }

        private Cell GetCell(int row, int col)
        {
            var rows = _sheets[_activeSheet - 1];
            if (row < 1 || row > rows.Count || col < 1 || col > rows[row - 1].Length)
                return null;
            return rows[row - 1][col - 1];
        }

        private static int LastColumn(Cell[] row)
        {
            for (int col = row.Length; col > 0; col--)
            {
                if (row[col - 1] != null)
                    return col;
            }
            return 0;
        }

        private int FormatIndex(string format)
        {
            if (string.IsNullOrEmpty(format))
                return 0;
            int index = _formats.IndexOf(format);
            if (index < 0)
            {
                _formats.Add(format);
                index = _formats.Count - 1;
            }
            return index;
        }
    }
}
