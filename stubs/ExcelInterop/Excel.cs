// STAND-IN for Microsoft Excel's interop assembly (Microsoft.Office.Interop.Excel), not Excel.
// Excel is a host program that is not on this machine and no registry serves its interop
// assembly. This small assembly carries only the types and members that BrileRa.clsExcelInterop
// (and whoever hands it a worksheet) calls. A workbook is an .xlsx file: Open reads its sheets'
// values and merged ranges into memory; values, number formats, fonts, alignment, borders and
// merges are held there per cell and can be read back; Save writes the values and the merged
// ranges into the .xlsx (formats stay in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }
    public enum XlLineStyle { xlContinuous = 1 }
    public enum XlBorderWeight { xlThin = 2 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlVAlign { xlVAlignCenter = -4108 }

    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }
    }

    /// <summary>The members of Application (a member cannot carry its own type's name, hence this base).</summary>
    public class _Application
    {
        public Workbooks Workbooks { get; protected set; }
        public Application Application { get { return (Application)this; } }
        /// <summary>
        /// These settings are only stored, and nothing in this stub reads them. In Excel they
        /// switch events, screen redraw, recalculation, prompts and the status bar, so here Quit
        /// and Merge never prompt, even with DisplayAlerts left true.
        /// </summary>
        public bool EnableEvents = true;
        public bool ScreenUpdating = true;
        public XlCalculation Calculation = XlCalculation.xlCalculationAutomatic;
        public bool DisplayAlerts = true;
        public bool DisplayStatusBar = true;

        /// <summary>The window of the workbook opened last; null when none is open.</summary>
        public Window ActiveWindow
        {
            get { return Workbooks.open.Count == 0 ? null : new Window(Workbooks.open[Workbooks.open.Count - 1]); }
        }

        /// <summary>Closes every open workbook without saving.</summary>
        public void Quit()
        {
            Workbooks.open.Clear();
        }
    }

    public class Window
    {
        internal readonly Workbook workbook;
        internal Window(Workbook wb) { workbook = wb; }

        /// <summary>Makes its workbook the active (last) one; there is no screen to show it on.</summary>
        public void Activate()
        {
            List<Workbook> open = workbook.app.Workbooks.open;
            open.Remove(workbook);
            open.Add(workbook);
        }
    }

    public class Workbooks
    {
        internal readonly Application app;
        internal readonly List<Workbook> open = new List<Workbook>();
        internal Workbooks(Application a) { app = a; }

        /// <summary>
        /// Every argument but Filename is ignored here, so ReadOnly or Password change nothing;
        /// Excel applies them.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            Workbook wb = new Workbook(app, Path.GetFullPath(Filename));
            open.Add(wb);
            return wb;
        }
    }

    public class Workbook
    {
        internal readonly Application app;
        internal string fullName;
        internal readonly List<Worksheet> sheets = new List<Worksheet>();
        internal bool saved = true;

        internal Workbook(Application a, string path)
        {
            app = a;
            fullName = path;
            // A missing file gives FileNotFoundException here; Excel's Open reports it as a COM
            // exception.
            if (!File.Exists(path))
                throw new FileNotFoundException("Không tìm thấy tệp " + path, path);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, false))
            {
                WorkbookPart wbPart = doc.WorkbookPart;
                foreach (X.Sheet s in wbPart.Workbook.Descendants<X.Sheet>())
                {
                    Worksheet sheet = new Worksheet(this, s.Name);
                    sheets.Add(sheet);
                    WorksheetPart part = (WorksheetPart)wbPart.GetPartById(s.Id);
                    foreach (X.Cell c in part.Worksheet.Descendants<X.Cell>())
                    {
                        int r, col;
                        Worksheet.ParseAddress(c.CellReference, out r, out col);
                        object v = null;
                        if (c.DataType != null && c.DataType.Value == X.CellValues.SharedString)
                            v = wbPart.SharedStringTablePart.SharedStringTable.Elements<X.SharedStringItem>().ElementAt(int.Parse(c.CellValue.Text)).InnerText;
                        else if (c.DataType != null && c.DataType.Value == X.CellValues.InlineString)
                            v = c.InlineString.InnerText;
                        else if (c.DataType != null && c.DataType.Value == X.CellValues.Boolean)
                            v = c.CellValue.Text == "1";
                        else if (c.CellValue != null)
                        {
                            double d;
                            v = double.TryParse(c.CellValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : c.CellValue.Text;
                        }
                        if (v != null) sheet.Cell(r, col).Value = v;
                    }
                    foreach (X.MergeCell m in part.Worksheet.Descendants<X.MergeCell>())
                        sheet.merges.Add(m.Reference.Value);
                }
            }
        }

        public Sheets Worksheets { get { return new Sheets(this); } }

        public Microsoft.Office.Core.SignatureSet Signatures
        {
            get { return signatures ?? (signatures = new Microsoft.Office.Core.SignatureSet(this)); }
        }
        private Microsoft.Office.Core.SignatureSet signatures;

        public void Save()
        {
            WriteTo(fullName);
        }

        /// <summary>Saves first when SaveChanges is true and something changed, under Filename when one is given.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool && (bool)SaveChanges && !saved)
            {
                string target = Filename as string;
                if (!string.IsNullOrEmpty(target) && Path.GetFullPath(target) != fullName)
                {
                    File.Copy(fullName, target, true);
                    fullName = Path.GetFullPath(target);
                }
                WriteTo(fullName);
            }
            app.Workbooks.open.Remove(this);
        }

        private void WriteTo(string path)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, true))
            {
                WorkbookPart wbPart = doc.WorkbookPart;
                foreach (Worksheet sheet in sheets)
                {
                    X.Sheet s = wbPart.Workbook.Descendants<X.Sheet>().First(x => x.Name == sheet.Name);
                    X.Worksheet ws = ((WorksheetPart)wbPart.GetPartById(s.Id)).Worksheet;
                    X.SheetData data = ws.GetFirstChild<X.SheetData>();
                    foreach (KeyValuePair<long, CellData> kv in sheet.cells.Where(k => k.Value.Changed).OrderBy(k => k.Key))
                    {
                        WriteCell(data, (int)(kv.Key >> 16), (int)(kv.Key & 0xFFFF), kv.Value.Value);
                        kv.Value.Changed = false;
                    }
                    ws.RemoveAllChildren<X.MergeCells>();
                    if (sheet.merges.Count > 0)
                        ws.InsertAfter(new X.MergeCells(sheet.merges.Select(m => new X.MergeCell { Reference = m })), data);
                    ws.Save();
                }
            }
            saved = true;
        }

        private static void WriteCell(X.SheetData data, int row, int col, object value)
        {
            X.Row xr = data.Elements<X.Row>().FirstOrDefault(r => r.RowIndex.Value >= row);
            if (xr == null || xr.RowIndex.Value != row)
                xr = xr == null ? data.AppendChild(new X.Row { RowIndex = (uint)row }) : data.InsertBefore(new X.Row { RowIndex = (uint)row }, xr);
            string reference = Worksheet.ColumnName(col) + row;
            X.Cell xc = xr.Elements<X.Cell>().FirstOrDefault(c => Worksheet.ColumnOf(c.CellReference) >= col);
            if (xc == null || xc.CellReference.Value != reference)
                xc = xc == null ? xr.AppendChild(new X.Cell { CellReference = reference }) : xr.InsertBefore(new X.Cell { CellReference = reference }, xc);
            xc.CellFormula = null;
            xc.InlineString = null;
            xc.CellValue = null;
            xc.DataType = null;
            if (value is string)
            {
                xc.DataType = X.CellValues.InlineString;
                xc.InlineString = new X.InlineString(new X.Text((string)value));
            }
            else if (value is bool)
            {
                xc.DataType = X.CellValues.Boolean;
                xc.CellValue = new X.CellValue((bool)value ? "1" : "0");
            }
            else if (value != null)
                xc.CellValue = new X.CellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;
        internal Sheets(Workbook wb) { workbook = wb; }

        public int Count { get { return workbook.sheets.Count; } }

        /// <summary>By position (from 1) or by name.</summary>
        public object this[object Index]
        {
            get
            {
                string name = Index as string;
                return name != null ? workbook.sheets.First(s => s.Name == name) : workbook.sheets[Convert.ToInt32(Index) - 1];
            }
        }
    }

    internal class CellData
    {
        public object Value;
        public bool Changed;
        public object NumberFormat = "General";
        public object HorizontalAlignment;
        public object VerticalAlignment;
        public object FontName = "Calibri";
        public object FontSize = 11d;
        public object Bold = false;
        public object LineStyle;
        public object Weight;
    }

    public class Worksheet
    {
        internal readonly Workbook workbook;
        internal readonly Dictionary<long, CellData> cells = new Dictionary<long, CellData>();
        internal readonly List<string> merges = new List<string>();

        internal Worksheet(Workbook wb, string name) { workbook = wb; Name = name; }

        public string Name { get; private set; }

        /// <summary>Every cell of the sheet.</summary>
        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384); } }

        /// <summary>"B5", "A1:C4", or the two corners as two addresses; also whole columns ("B:B"),
        /// which here reach down to the last row holding a cell (Excel: all 1048576 rows).</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string[] a = ((string)Cell1).Split(':');
            string b = Cell2 as string ?? a[a.Length - 1];
            int r1, c1, r2, c2;
            if (a.Length == 2 && b == a[1] && a.All(x => x.Length > 0 && x.All(char.IsLetter)))
            {
                c1 = ColumnOf(a[0]); c2 = ColumnOf(a[1]);
                return new Range(this, 1, Math.Min(c1, c2), cells.Count == 0 ? 1 : (int)(cells.Keys.Max() >> 16), Math.Max(c1, c2));
            }
            ParseAddress(a[0], out r1, out c1);
            ParseAddress(b, out r2, out c2);
            return new Range(this, Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
        }

        internal CellData Cell(int row, int col)
        {
            long key = ((long)row << 16) | (uint)col;
            CellData c;
            if (!cells.TryGetValue(key, out c)) cells[key] = c = new CellData();
            return c;
        }

        internal static void ParseAddress(string address, out int row, out int col)
        {
            string s = address.Replace("$", "").ToUpperInvariant();
            int i = 0;
            while (i < s.Length && char.IsLetter(s[i])) i++;
            col = ColumnOf(s.Substring(0, i));
            row = int.Parse(s.Substring(i), CultureInfo.InvariantCulture);
        }

        internal static int ColumnOf(string reference)
        {
            int col = 0;
            foreach (char ch in reference.ToUpperInvariant())
            {
                if (!char.IsLetter(ch)) break;
                col = col * 26 + (ch - 'A' + 1);
            }
            return col;
        }

        internal static string ColumnName(int col)
        {
            string name = "";
            for (; col > 0; col = (col - 1) / 26) name = (char)('A' + (col - 1) % 26) + name;
            return name;
        }
    }

    public class Range
    {
        internal readonly Worksheet sheet;
        internal readonly int row1, col1, row2, col2;

        internal Range(Worksheet ws, int r1, int c1, int r2, int c2)
        {
            sheet = ws; row1 = r1; col1 = c1; row2 = r2; col2 = c2;
        }

        /// <summary>The cell at RowIndex, ColumnIndex counted from this range's top left; the column may be a letter.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = row1 + Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture) - 1;
                string c = Convert.ToString(ColumnIndex, CultureInfo.InvariantCulture);
                int col = col1 - 1 + (c.All(char.IsDigit) ? int.Parse(c, CultureInfo.InvariantCulture) : Worksheet.ColumnOf(c));
                return new Range(sheet, r, col, r, col);
            }
        }

        private IEnumerable<CellData> All()
        {
            sheet.workbook.saved = false;
            for (int r = row1; r <= row2; r++)
                for (int c = col1; c <= col2; c++)
                {
                    CellData d = sheet.Cell(r, c);
                    d.Changed = true;
                    yield return d;
                }
        }

        private CellData First { get { return sheet.Cell(row1, col1); } }

        public object Value2
        {
            // Gives the top-left cell's value for any range, while Excel gives a two-dimensional
            // array when the range holds more than one cell.
            get { return First.Value; }
            // Stores the object as given, so the string "20000000" stays a string; Excel parses a
            // string as if typed and stores the number 20000000.
            set { foreach (CellData c in All()) c.Value = value; }
        }

        public object NumberFormat
        {
            get { return First.NumberFormat; }
            set { foreach (CellData c in All()) c.NumberFormat = value; }
        }

        public object HorizontalAlignment
        {
            get { return First.HorizontalAlignment; }
            set { foreach (CellData c in All()) c.HorizontalAlignment = value; }
        }

        public object VerticalAlignment
        {
            get { return First.VerticalAlignment; }
            set { foreach (CellData c in All()) c.VerticalAlignment = value; }
        }

        /// <summary>
        /// Always gives one shared Normal style, whatever the cells carry; Excel gives the range's
        /// own style.
        /// </summary>
        public object Style { get { return Microsoft.Office.Interop.Excel.Style.Normal; } }

        public Font Font { get { return new Font(this); } }

        public Borders Borders { get { return new Borders(this); } }

        /// <summary>Draws the outline of the range; this stand-in keeps borders per cell, so the cells of the range get the line.</summary>
        public object BorderAround(object LineStyle, XlBorderWeight Weight, XlColorIndex ColorIndex, object Color)
        {
            foreach (CellData c in All())
            {
                c.LineStyle = LineStyle;
                c.Weight = Weight;
            }
            return true;
        }

        /// <summary>Merges the range (row by row when Across is true); merged ranges it overlaps are dropped
        /// and only the top left value is kept, as Excel does with its alerts off.</summary>
        public void Merge(object Across)
        {
            bool across = Across is bool && (bool)Across;
            for (int r = row1; r <= (across ? row2 : row1); r++)
            {
                int last = across ? r : row2;
                sheet.merges.RemoveAll(m =>
                {
                    Range o = sheet.get_Range(m, Type.Missing);
                    return o.row1 <= last && o.row2 >= r && o.col1 <= col2 && o.col2 >= col1;
                });
                sheet.merges.Add(Worksheet.ColumnName(col1) + r + ":" + Worksheet.ColumnName(col2) + last);
                for (int rr = r; rr <= last; rr++)
                    for (int c = col1; c <= col2; c++)
                        if (rr != r || c != col1)
                        {
                            sheet.Cell(rr, c).Value = null;
                            sheet.Cell(rr, c).Changed = true;
                        }
            }
            sheet.workbook.saved = false;
        }

        internal IEnumerable<CellData> Cells() { return All(); }
        internal CellData TopLeft { get { return First; } }
    }

    public class Style
    {
        internal static readonly Style Normal = new Style();
    }

    public class Font
    {
        private readonly Range range;
        internal Font(Range r) { range = r; }

        public object Name
        {
            get { return range.TopLeft.FontName; }
            set { foreach (CellData c in range.Cells()) c.FontName = value; }
        }

        public object Size
        {
            get { return range.TopLeft.FontSize; }
            set { foreach (CellData c in range.Cells()) c.FontSize = value; }
        }

        public object Bold
        {
            get { return range.TopLeft.Bold; }
            set { foreach (CellData c in range.Cells()) c.Bold = value; }
        }
    }

    public class Borders
    {
        private readonly Range range;
        internal Borders(Range r) { range = r; }

        public object LineStyle
        {
            get { return range.TopLeft.LineStyle; }
            set { foreach (CellData c in range.Cells()) c.LineStyle = value; }
        }

        public object Weight
        {
            get { return range.TopLeft.Weight; }
            set { foreach (CellData c in range.Cells()) c.Weight = value; }
        }
    }
}
