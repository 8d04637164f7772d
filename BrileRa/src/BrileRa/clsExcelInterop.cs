/*
 * Wraps one Excel instance over COM to open a workbook, write and format cells, save, and shut
 * Excel down, plus a static helper that signs a file in its own separate Excel instance. The
 * constructor starts Excel, and ExcelOpenSpreadsheets opens a file into workBook after switching
 * the thread to en-US and putting Excel into a quiet, manual-calculation mode. Cell writes, styles
 * and merges act on worksheets the caller passes in. SaveAndClose saves and closes the workbook
 * and restores the thread culture; Quit then restores Excel's display settings, quits Excel and
 * releases the COM references, after which the instance cannot be used again.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Excel= Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;


namespace BrileRa
{
    public class clsExcelInterop
    {
        /// <summary>
        /// The Excel instance started by the constructor; Quit sets it to null, so no other
        /// instance method works afterwards.
        /// </summary>
        public Excel.Application _excelApp;
        /// <summary>
        /// Set by ExcelOpenSpreadsheets; Save, SaveAndClose and Quit all assume a workbook has been
        /// opened.
        /// </summary>
        public Excel.Workbook workBook;
        /// <summary>
        /// Passed for every optional COM parameter that should keep Excel's default.
        /// </summary>
        public static object missing = Type.Missing;
        /// <summary>
        /// Kept so SaveAndClose can close the workbook under the same path it was opened from.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Captured on the thread that builds the object, before ExcelOpenSpreadsheets switches it
        /// to en-US; SaveAndClose puts it back.
        /// </summary>
        private CultureInfo oldCI = System.Threading.Thread.CurrentThread.CurrentCulture;


        /// <summary>
        /// Starts a new Excel process at once, so every instance must end with Quit to release it.
        /// </summary>
        public clsExcelInterop()
        {
            _excelApp = new Excel.Application();
        }

        /// <summary>
        /// Opens the file into workBook with all optional arguments left at their defaults. The
        /// thread culture stays en-US until SaveAndClose restores it.
        /// </summary>
        public void ExcelOpenSpreadsheets(string thisFileName)
        {
            
            FileName = thisFileName;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                workBook = _excelApp.Workbooks.Open(thisFileName, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                // Events, alerts and status bar are switched off while the workbook is open; Quit
                // turns them back on, and SaveAndClose sets calculation back to automatic.
                _excelApp.Application.EnableEvents = false;
                _excelApp.Application.ScreenUpdating = false;    //to improve performance
                _excelApp.Application.Calculation = Excel.XlCalculation.xlCalculationManual;    //to improve performance
                _excelApp.Application.DisplayAlerts = false;
                _excelApp.Application.DisplayStatusBar = false;
            }
            catch (Exception x)
            {
                throw;
            }
        }







        public void Save()
        {
            try
            {
                // Saves in place and leaves the workbook open and the manual calculation mode
                // unchanged.
                workBook.Save();
            }
            catch (Exception x)
            {
                throw;
            }
            finally
            {
               
            }

        }
        public void SaveAndClose()
        {
            try
            {
                // Undoes the manual calculation mode set at open before the save and close.
                _excelApp.Application.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                workBook.Save();
                // Passing true with FileName saves changes again to the same path as the workbook
                // closes.
                workBook.Close(true, FileName, null);
                
            }
            catch (Exception x)
            {
                throw;
            }
            finally
            {
                // Releases the workbook reference even when saving or closing failed, and the
                // culture is restored on the same path.
                NAR(workBook);
                Thread.CurrentThread.CurrentCulture = oldCI;
            }
        }
        /// <summary>
        /// Opens the file in a separate Excel instance, adds a signature and commits it. It returns
        /// true only when Add gives back a signature, and false without committing otherwise.
        /// </summary>
        public static bool AddDigitalSignature(string thisFileName)
        {
            Excel.Workbook wb = null;
            Excel.Application app = null;
            try
            {
                app = new Excel.Application();
                wb = app.Workbooks.Open(thisFileName, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Microsoft.Office.Core.SignatureSet mSigSet = wb.Signatures;
                // The signature pane is kept hidden while the signature is added.
                mSigSet.ShowSignaturesPane = false;
                Microsoft.Office.Core.Signature mSig = mSigSet.Add();
                // Any failure to activate the window is ignored, so it never stops the signing.
                try
                {
                    app.ActiveWindow.Activate();
                }
                catch
                {
                }
                if (mSig == null)
                {
                    return false;
                }
                else
                {
                    mSigSet.Commit(); // save file with new signature
                    return true;
                }
            }
            catch(Exception x)
            {
                throw;
            }
            finally
            {
                // Runs on every exit, including the false return and exceptions: the workbook
                // closes with SaveChanges true, Excel quits, and both COM references are released.
                object itruevalue = true;
                if (!(wb == null)) wb.Close(itruevalue, Type.Missing, Type.Missing);
                if (!(app == null)) app.Quit();

                NAR(wb);
                NAR(app);
                wb = null;
                app = null;
            }
            
            
        }

        /// <summary>
        /// Turns back on the settings that ExcelOpenSpreadsheets switched off before quitting.
        /// Calculation is not reset here; SaveAndClose does that.
        /// </summary>
        public void Quit()
        {
            try
            {
                _excelApp.Application.EnableEvents = true;
                _excelApp.Application.ScreenUpdating = true;
                _excelApp.Application.DisplayAlerts = true;
                _excelApp.Application.DisplayStatusBar = true;
                _excelApp.Quit();
            }
            catch (Exception x)
            {
                throw;
            }
            finally
            {

                // NAR swallows its own errors, so this is harmless when SaveAndClose has already
                // released the workbook.
                NAR(workBook);
                NAR(_excelApp) ;
                workBook = null;
                _excelApp = null;
            }        

        }

        /// <summary>
        /// Converts the numeric row to text and forwards to the string overload below, which
        /// formats only the single cell colIndex+rowIndex.
        /// </summary>
        public void SetStyle(Excel.Worksheet sheet, string colIndex, int rowIndex,  string colIndex1,string colIndex2, int style)
        {
            SetStyle(sheet, colIndex, rowIndex.ToString(), colIndex1.ToString(), colIndex2.ToString(), style);
        }
        public void SetStyle(Excel.Worksheet sheet, string colIndex,  int style)
        {

            // The whole column colIndex (e.g. "B:B"); the style argument is ignored and the
            // column is always text format.
            Excel.Range tRange = sheet.get_Range(colIndex + ":" + colIndex, missing);
            tRange.NumberFormat = "@"; 

        }

        /// <summary>
        /// Formats the rectangle from colIndex+rowIndex to colIndex1+rowIndex1, e.g. "A"+"2" to
        /// "D"+"5" gives A2:D5. Every style above 1, including 8, gets thin borders on every edge,
        /// and every style gets Arial 10, left alignment and vertical centering before the switch.
        /// </summary>
        public void SetStyle1(Excel.Worksheet sheet, string colIndex, string rowIndex, string colIndex1, string rowIndex1, int style)
        {

            Excel.Range tRange = sheet.get_Range(colIndex + rowIndex, colIndex1 + rowIndex1);
            if (style > 1)
            {
                tRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, 1);
                tRange.Borders.LineStyle = XlLineStyle.xlContinuous;
                tRange.Borders.Weight = XlBorderWeight.xlThin;

            }
            tRange.Font.Name = "Arial";
            tRange.Font.Size = 10;
            Excel.Style tStyle = (Excel.Style)tRange.Style;
            tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            tRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
            switch (style)
            {
                case 1:  //normal//
                    
                    tRange.NumberFormat = "";
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                
                break;
                case 2:  //normal//
                    tRange.Font.Bold = true;
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                   
                break;
                case 3:  //currency//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignRight;
                    // Integer with thousands separators: 1234567 shows as 1,234,567.
                    tRange.NumberFormat = "#,##0";
                break;
                case 4:  //normal//
                    tRange.NumberFormat = "";
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                break;
                case 5:  //normal center//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                break;
                case 0: //normal all text are same alignment center
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    break;
                case 6:  //currency without commas//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignRight;
                    break;
                case 7:  // percentage
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    tRange.NumberFormat = "General";
                    break;
                case 8:  //normal//
                    tRange.NumberFormat = "@";
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;                     
                break;                default:
                break;
            }
            

        }

        /// <summary>
        /// Formats only the cell colIndex+rowIndex; colIndex1 and colIndex2 do not change the
        /// range. Styles 2 to 7 and any value above 8 get thin borders. Style 8 gets none, so a
        /// text cell stays unboxed; styles 0, 1 and negatives get none either.
        /// </summary>
        public void SetStyle(Excel.Worksheet sheet, string colIndex, string rowIndex,  string colIndex1, string colIndex2, int style)
        {
         
            Excel.Range tRange = sheet.get_Range(colIndex +rowIndex , colIndex + rowIndex);
            if (style > 1 & style!=8)
            {
                tRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, 1);
                tRange.Borders.LineStyle = XlLineStyle.xlContinuous;
                tRange.Borders.Weight = XlBorderWeight.xlThin;

            }
            tRange.Font.Name = "Arial";
            tRange.Font.Size = 10;
            Excel.Style tStyle = (Excel.Style)tRange.Style;
            tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            tRange.VerticalAlignment = XlVAlign.xlVAlignCenter;

            // Styles not listed here (0, 6, 7 and others) keep the defaults set above: Arial 10,
            // left aligned, vertically centered.
            switch (style)
            {
                case 1:  //normal//
                    tRange.NumberFormat = "";
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                break;
                case 2:  //normal//
                    tRange.Font.Bold = true;
                break;
                case 3:  //currency//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignRight;
                    tRange.NumberFormat = "#,##0";
                    break;
                case 4:  //normal//
                    tRange.NumberFormat = "";
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    break;
                case 5:  //normal center//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    break;
                case 8:  //normal//
                    tRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    tRange.NumberFormat = "@"; 
                break;
                default:
                break;
            }
        }

        /// <summary>
        /// Writes the text into the cell at column letter colIndex and row rowIndex, e.g. "C" and
        /// "5" give C5. It then formats that same cell with the given style.
        /// </summary>
        public void AddValueToCell(Excel.Worksheet sheet, string  value, string colIndex, string rowIndex, int style)
        {
            
            (sheet.Cells[rowIndex, colIndex] as Range).Value2 = value;
            SetStyle(sheet, colIndex, rowIndex, colIndex, colIndex, style);

        }


        /// <summary>
        /// Writes the value into the cell; style, colIndex1 and colIndex2 do not change the result.
        /// </summary>
        public void AddValueToCell(Excel.Worksheet sheet, string value, string colIndex, int rowIndex, int style, string colIndex1, string colIndex2)
        {

            (sheet.Cells[rowIndex, colIndex] as Range).Value2 = value;
            Excel.Range tRange = sheet.get_Range(colIndex + rowIndex, colIndex + rowIndex);
            Excel.Style tStyle = (Excel.Style)tRange.Style;
        }


        public void MergeCells(Excel.Range oRng)
        {
            oRng.Merge(missing);
        }

        /// <summary>
        /// Merges columns colIndex1 through colIndex2 on row rowIndex, e.g. "B", "E" and "3" merge
        /// B3:E3; colIndex is not used.
        /// </summary>
        public void MergeCells(Excel.Worksheet sheet, string colIndex, string rowIndex, string colIndex1, string colIndex2)
        {

            Excel.Range oRng = sheet.get_Range(colIndex1 + rowIndex, colIndex2 + rowIndex);
            oRng.Merge(missing);
        }

        /// <summary>
        /// Calls ReleaseComObject until the reference count drops to zero, so Excel is not held
        /// open by this process. Every exception is swallowed, so it can run inside finally blocks
        /// without masking the original error.
        /// </summary>
        private static void NAR(object o)
        {
            try
            {
                while (Marshal.ReleaseComObject(o) > 0)
                { };
            }
            catch { }
            finally { o = null; }
        }
    }
}
