/*
 * Fills two appendix sheets of a TTĐB tax form from an XML envelope whose Envelope/Body/Section
 * nodes hold Cells rows of Cell values. Each method walks the sections in document order and maps
 * every Cell child, by its position, to a column letter. Text goes in as shared strings and
 * numbers as numeric cells, parsed with fr-FR comma decimals. Rows are placed from row 17 onward
 * by a running counter, then AppendFooter runs below the last row written and the worksheet is
 * saved. They share the class's style keys, strError, and the InsertSharedStringItem,
 * InsertCellInWorksheet and MergerCells helpers; the two short InsertCellInWorksheet overloads
 * fill in defaults for the fuller one.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Text.RegularExpressions;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Validation;
using System.Windows.Forms;
using ExcelNS = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace CreateExcel
{
    public partial class clsCreateExcel
    {
        #region Excel_ThongTinDauVao
        /// <summary>
        /// Fills appendix 01-1: each section except the last becomes numbered data rows from row 17
        /// onward, and the last section becomes one totals row. Any exception is caught and kept
        /// in strError, so a failure leaves the sheet partly filled and unsaved and CreateExcelFile
        /// reports it.
        /// </summary>
        private void CreateExcelPhuLuc01_1_TTDB(XmlDocument oXml, WorksheetPart worksheetPart, SharedStringTablePart shareStringPart)
        {
            int index = 0;
            XmlNodeList nodeParentChildList = null;
            XmlNodeList oNodeSection = oXml.SelectNodes("Envelope/Body/Section");
            int iSectionIndex = 0;
            string cellID = string.Empty;
            // First sheet row for data in appendix 01-1; the row for data row n (counted from 0
            // across all non-last sections) is 17 + n.
            int startRow = 17;
            int rowCurrent = 0;
            int indexDataRow = 0;
            string colmN = "A;B;C;D;E;F;G;H;I;J";
            // Eleven letters, B to L: index 0 (B) takes the serial number and Cell child n takes
            // index n, so a row holds at most ten Cell children before lstcolmN runs out.
            colmN = "B;C;D;E;F;G;H;I;J;K;L";
            string colmNF = "H;I;J";
            colmNF = "J;K;L";

            string[] lstcolmN = colmN.Split(';');
            string[] lstcolmNF = colmNF.Split(';');

            int sttCell = 0;
            double valueNumber = 0, valueSum = 0;
            bool isNumber = false;

            string colmNActiveStyle = colmN;
            double total_Tong_Cong_HangMuaVaoBanRa = 0;
            double total_Tong_Cong_HangMuaVaoSuDungNoiBo = 0;
            double total_Tong_Cong_HangMuaVao = 0;

            try
            {
                foreach (XmlNode oSecttion in oNodeSection)
                {
                    total_Tong_Cong_HangMuaVaoBanRa = 0;
                    total_Tong_Cong_HangMuaVaoSuDungNoiBo = 0;
                    total_Tong_Cong_HangMuaVao = 0;

                    // Every section but the last is read as data rows; the last section, found by
                    // position alone, is drawn as the totals block whatever it contains, and a
                    // single section is therefore treated only as totals.
                    if (iSectionIndex != (oNodeSection.Count - 1))
                    {
                        nodeParentChildList = oSecttion.SelectNodes("Cells");
                        // The serial number restarts at 1 for each section, while index keeps
                        // counting, so rows of later sections continue below earlier ones.
                        indexDataRow = 0; sttCell = 0;
                        foreach (XmlNode parentNode in nodeParentChildList)
                        {
                            // more with parent
                            Row excelRow = new Row();
                            XmlNodeList childNodeList = parentNode.SelectNodes("Cell");
                            // index is read before it is incremented, so the first data row lands
                            // on 17; three data rows fill 17, 18 and 19 and leave index at 3.
                            rowCurrent = startRow + index;

                            indexDataRow++;
                            index++;

                            sttCell++;
                            // The serial is stored as a shared string, so column B holds text such
                            // as "1" rather than a number.
                            int sst_sttCell = InsertSharedStringItem(sttCell.ToString(), shareStringPart);
                            if (childNodeList != null)
                            {
                                Cell cell0 = InsertCellInWorksheet(lstcolmN[0].ToString(), Convert.ToUInt32(rowCurrent), worksheetPart, sKeyCellFormat_Boder_Normal_Center);
                                cell0.CellValue = new CellValue(sst_sttCell.ToString());
                                cell0.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            }
                            //chi tiêu
                            int index_ChiTieu = 1;
                            // index_ChiTieu starts at 1, so the first Cell goes to C, the second
                            // to D, and the tenth to L.
                            foreach (XmlNode child in childNodeList)
                            {
                                // A Cell without a Value attribute makes GetNamedItem return null
                                // and throws here; the catch below stores it in strError and the
                                // rest of the sheet stays unfilled.
                                string cellValue = child.Attributes.GetNamedItem("Value").Value.ToString();
                                if (index_ChiTieu == 8 && double.TryParse(cellValue, out valueSum)) total_Tong_Cong_HangMuaVaoBanRa += valueSum;
                                if (index_ChiTieu == 9 && double.TryParse(cellValue, out valueSum)) total_Tong_Cong_HangMuaVaoSuDungNoiBo += valueSum;
                                if (index_ChiTieu == 10 && double.TryParse(cellValue, out valueSum)) total_Tong_Cong_HangMuaVao += valueSum;
                                isNumber = false;
                                // Text cells and unparsed values keep the plain bordered style;
                                // only parsed numbers switch to a number style below.
                                UInt32Value styleIndex_ = sKeyCellFormat_Boder;
                                // Only children 8 to 10 (J, K, L) are tried as numbers, with the
                                // fr-FR culture and AllowDecimalPoint alone: "1234,5" becomes
                                // 1234.5, while "1234.5", "-5" or "1 234" fail and are written as
                                // text.
                                if (index_ChiTieu > 7) isNumber = double.TryParse(cellValue, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR"), out valueNumber);

                                int sstID = 0;
                                if (isNumber)
                                {
                                    styleIndex_ = sKeyCellFormat_NumberDouble;
                                    // Column L is rounded to a whole number with the number style;
                                    // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5
                                    // becomes 4, while J and K keep their decimals.
                                    if (index_ChiTieu == 10)
                                    {
                                        styleIndex_ = sKeyCellFormat_Number;
                                        valueNumber = Math.Round(valueNumber, 0);
                                    }
                                    sstID = InsertSharedStringItem(Convert.ToString(valueNumber), shareStringPart);
                                }
                                else
                                {
                                    sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                }

                                // The column comes from the child's position; an eleventh Cell
                                // would index past L, throw, and end up in strError.
                                Cell cell = InsertCellInWorksheet(lstcolmN[index_ChiTieu].ToString(), Convert.ToUInt32(rowCurrent), worksheetPart, styleIndex_);
                                if (!isNumber)
                                {
                                    cell.CellValue = new CellValue(sstID.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    // ToString() runs under the invariant culture that
                                    // CreateExcelFile sets, so the XML gets the file's number form.
                                    cell.CellValue = new CellValue(valueNumber.ToString());
                                    // Numeric cells carry the value itself with the Number type,
                                    // not a shared-string index.
                                    cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                }
                                index_ChiTieu++;
                            }
                        }
                    }
                    else
                    {
                        // The totals row follows the last data row; with no data rows it is row 17.
                        rowCurrent = startRow + index;//make new row when have section end

                        #region Group Sum
                        index = 0;
                        // Each Cells element of the last section becomes one totals row, stacked
                        // one row apart.
                        nodeParentChildList = oSecttion.SelectNodes("Cells");
                        indexDataRow = 0; sttCell = 0;
                        foreach (XmlNode parentNode in nodeParentChildList)
                        {
                            // more with parent
                            Row excelRow = new Row();
                            XmlNodeList childNodeList = parentNode.SelectNodes("Cell");

                            // index is 0 on the first pass, so the first totals Cells element
                            // stays on the row chosen above; each later element goes one row down.
                            rowCurrent += Math.Min(index, 1);
                            indexDataRow++;
                            index++;
                            // The "TỔNG CỘNG" label is written in H on the first totals row only.
                            if (index == 1)
                            {
                                int sst_sttCell = InsertSharedStringItem("TỔNG CỘNG", shareStringPart);
                                Cell cell7 = InsertCellInWorksheet("H", Convert.ToUInt32(rowCurrent), worksheetPart, sKeyCellFormat_Boder_Bold);
                                cell7.CellValue = new CellValue(sst_sttCell.ToString());
                                cell7.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            }
                            //chi tiêu
                            int index_ChiTieu = 7;
                            foreach (XmlNode child in childNodeList)
                            {
                                string cellValue = child.Attributes.GetNamedItem("Value").Value.ToString();
                                isNumber = false;
                                UInt32Value styleIndex_ = sKeyCellFormat_Boder;
                                if (index_ChiTieu > 7) isNumber = double.TryParse(cellValue, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR"), out valueNumber);

                                int sstID = 0;
                                if (isNumber)
                                {
                                    styleIndex_ = sKeyCellFormat_NumberDouble;
                                    if (index_ChiTieu == 10)
                                    {
                                        styleIndex_ = sKeyCellFormat_Number;
                                        valueNumber = Math.Round(valueNumber, 0);
                                    }
                                    sstID = InsertSharedStringItem(Convert.ToString(valueNumber), shareStringPart);
                                }
                                else
                                {
                                    sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                }

                                // Same column, style and rounding rules as the data rows: J and K
                                // keep decimals, and L is rounded to a whole number.
                                Cell cell = InsertCellInWorksheet(lstcolmN[index_ChiTieu].ToString(), Convert.ToUInt32(rowCurrent), worksheetPart, styleIndex_);
                                if (!isNumber)
                                {
                                    cell.CellValue = new CellValue(sstID.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    cell.CellValue = new CellValue(valueNumber.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                }
                                index_ChiTieu++;
                            }
                        }
                        #endregion
                    }

                    // Counted after the branch, so iSectionIndex is the zero-based position that
                    // is compared with Count - 1.
                    iSectionIndex++;
                }

                // rowCurrent is the last row written, so the footer goes below the totals block;
                // with no sections at all it is still 0.
                AppendFooter(shareStringPart, worksheetPart, rowCurrent);
                // Saving only after all cells are placed means a caught exception leaves the
                // worksheet part unsaved.
                worksheetPart.Worksheet.Save();
            }
            catch (Exception ex)
            {
                strError = ex.ToString();
            }
        }
        #endregion Excel_ThongTinDauVao

        #region Excel_ThueTTDBDuocKhauTru
        /// <summary>
        /// Fills appendix 01-2. Section 1 is a goods table ending in a totals row; before section 2
        /// a heading and a column-header row are written, and its rows use merged pairs C:D, F:G,
        /// H:I. Only sections 1 and 2 have layouts here; a third would be drawn with the section-1
        /// columns. Errors are kept in strError as above.
        /// </summary>
        private void CreateExcelPhuLuc01_2_TTDB(XmlDocument oXml, WorksheetPart worksheetPart, SharedStringTablePart shareStringPart)
        {
            int index = 0;
            XmlNodeList nodeParentChildList = null;
            // Sections are numbered from 1 by iSectionIndex below: section 1 uses the goods
            // layout, section 2 the per-material layout, and any later section falls back to the
            // section-1 columns.
            XmlNodeList oNodeSection = oXml.SelectNodes("Envelope/Body/Section");
            int iSectionIndex = 0;
            string cellID = string.Empty;
            // Rows go to 17 + rowCurrent, and rowCurrent is incremented before the first row, so
            // the first section-1 row is 18.
            int startRow = 17;
            int rowCurrent = 0;
            string textStep1 = "STT;Mặt hàng tiêu thụ;Số lượng;Tên nguyên liệu chịu thuế TTĐB đầu vào;Lượng nguyên liệu trên 1 đơn vị sản phẩm tiêu thụ;Thuế TTĐB trên 1 đơn vị nguyên liệu đầu vào;Tổng thuế TTĐB đầu vào được khấu trừ";
            string colmNOfText1 = "A;B;D;E;G;I;J";
            colmNOfText1 = "B;C;E;F;H;J;K";
            string colmN = "A;B;C;D;E;F;G;H;I;J";
            // Ten letters, B to K: index 0 (B) takes the serial number and section-1 children 1 to
            // 9 go to C through K.
            colmN = "B;C;D;E;F;G;H;I;J;K";
            // These two letters are the outer columns of the table; the heading is merged from B
            // to K, and both are passed on to every InsertCellInWorksheet call.
            string letterPrev = "B";
            string letterCurrent = "K";
            string colmRound2_nextStep2 = "G;I;J";
            // Columns for the section-1 totals row: its first, second and third children go to H,
            // J and K.
            colmRound2_nextStep2 = "H;J;K";

            string[] lstcolmN = colmN.Split(';');
            string[] lstcolmRound2_nextStep2 = colmRound2_nextStep2.Split(';');
            string[] textStep1s = textStep1.Split(';');
            string[] lstcolmNOfText1 = colmNOfText1.Split(';');

            int stt = 0;
            int row_index_1 = 0;
            int rowCellIndex = 0;
            int rowCell_Index_temp = 0;
            double valueNumber = 0;
            bool isNumber = false;
            int roundNumber2 = 0;
            string[] refID;

            System.Globalization.NumberStyles styleNumber = System.Globalization.NumberStyles.AllowDecimalPoint;
            System.Globalization.CultureInfo cultureNumber = System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR");
            string colmNActiveStyle = colmN;
            try
            {
                foreach (XmlNode oSecttion in oNodeSection)
                {
                    // Incremented before use, so the first section is 1 and the second is 2.
                    iSectionIndex++;
                    if (iSectionIndex == 2)
                    {
                        //bulide text 1
                        rowCurrent += 2;
                        // One row is left blank after section 1's totals: with three section-1
                        // rows (18 to 20), rowCurrent goes from 3 to 5 and the heading lands on
                        // row 22.
                        rowCellIndex = startRow + rowCurrent;

                        cellID = "II. Bảng tính thuế TTĐB của nguyên liệu được khấu trừ:";
                        int sst_index1 = InsertSharedStringItem(cellID, shareStringPart);

                        Cell cell0 = InsertCellInWorksheet(letterPrev, Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder_Bold, letterPrev[0], letterCurrent[0]);
                        cell0.CellValue = new CellValue(sst_index1.ToString());
                        cell0.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                        // The heading spans the whole table, B to K, on its own row.
                        MergerCells(worksheetPart, letterPrev + rowCellIndex + ":" + letterCurrent + rowCellIndex);

                        // Another blank row: in the example the column headers go on row 24 and
                        // the first section-2 data row on row 25.
                        rowCurrent += 2;
                        rowCellIndex = startRow + rowCurrent;

                        //bulide text 1
                        for (stt = 0; stt < textStep1s.Length; stt++)
                        {
                            int sst_index2 = InsertSharedStringItem(textStep1s[stt].ToString(), shareStringPart);
                            // Header text stt goes to lstcolmNOfText1[stt], so the seven texts and
                            // the seven letters must stay the same length and order.
                            Cell cell11 = InsertCellInWorksheet(lstcolmNOfText1[stt].ToString(), Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder_Bold, letterPrev[0], letterCurrent[0]);
                            cell11.CellValue = new CellValue(sst_index2.ToString());
                            cell11.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                        }
                        // The header cells are placed first, and only then are the pairs merged on
                        // that row.
                        MergerCells(worksheetPart, "C" + rowCellIndex + ":D" + rowCellIndex);
                        MergerCells(worksheetPart, "F" + rowCellIndex + ":G" + rowCellIndex);
                        MergerCells(worksheetPart, "H" + rowCellIndex + ":I" + rowCellIndex);
                    }
                    nodeParentChildList = oSecttion.SelectNodes("Cells");
                    index = 0;
                    // The serial counter and the position of the Cells element restart for each
                    // section.
                    row_index_1 = 0;
                    foreach (XmlNode parentNode in nodeParentChildList)
                    {
                        // more with parent
                        Row excelRow = new Row();
                        XmlNodeList childNodeList = parentNode.SelectNodes("Cell");
                        // Moved forward before writing, so the row numbering continues across
                        // sections and the heading rows.
                        rowCurrent++;
                        rowCellIndex = startRow + rowCurrent;
                        index++;

                        // The last Cells element of each section is its totals row and every
                        // earlier one is a numbered data row; a section with one Cells element has
                        // only a totals row.
                        if (index != nodeParentChildList.Count)
                        {
                            row_index_1++;
                            int sst_index1 = InsertSharedStringItem(row_index_1.ToString(), shareStringPart);
                            if (childNodeList != null)
                            {
                                Cell cell0 = InsertCellInWorksheet(letterPrev, Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder_Normal_Center);
                                cell0.CellValue = new CellValue(sst_index1.ToString());
                                cell0.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            }

                            // Child positions start at 1 because position 0 (B) holds the serial
                            // number.
                            rowCell_Index_temp = 1;
                            foreach (XmlNode child in childNodeList)
                            {
                                // A Cell without a CellID or Value attribute throws here and is
                                // caught below.
                                string cellID_ = child.Attributes.GetNamedItem("CellID").Value.ToString();
                                string cellValue = child.Attributes.GetNamedItem("Value").Value.ToString();
                                isNumber = false;
                                refID = cellID_.Split('_');
                                // Section 1 maps child n to lstcolmN[n]; section 2 then takes the
                                // letter from lstcolmNOfText1, so its children go to C, E, F, H, J
                                // and K, and a seventh child throws.
                                string letter = lstcolmN[rowCell_Index_temp].ToString();
                                // roundNumber2 starts at 0 and carries across cells, rows and
                                // sections; once a child maps to F or H in lstcolmN it becomes 2,
                                // and nothing in this method sets it back.
                                if (letter == "F" || letter == "H") roundNumber2 = 2;
                                if (iSectionIndex == 2)
                                {
                                    letter = lstcolmNOfText1[rowCell_Index_temp].ToString();
                                    if (letter == "D" || letter == "G" || letter == "I") roundNumber2 = 2;
                                }
                                UInt32Value styleIndex_ = sKeyCellFormat_Boder;

                                // Numbers are parsed in section 1 from the fifth child (G) on and
                                // in section 2 from the second child (E) on; in any later section
                                // both tests fail, so all its data cells stay text.
                                if (((iSectionIndex == 1) && (rowCell_Index_temp >= 5)) || ((iSectionIndex == 2) && (rowCell_Index_temp >= 2)))//how  number is match !
                                {
                                    isNumber = double.TryParse(cellValue, styleNumber, cultureNumber, out valueNumber);
                                    if (cellValue.Contains(",")) styleIndex_ = sKeyCellFormat_NumberDouble;
                                    else
                                        styleIndex_ = sKeyCellFormat_Number;
                                }

                                int sstID = 0;
                                if (isNumber)
                                {
                                    bool isComma = cellValue.Contains(",");
                                    if (isComma && roundNumber2 == 2)
                                    {
                                        sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                    }
                                    else
                                    {
                                        sstID = InsertSharedStringItem(Convert.ToString(Math.Round(valueNumber, roundNumber2)), shareStringPart);
                                    }
                                }
                                else
                                {
                                    sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                }

                                // Unlike appendix 01-1, these calls pass B and K as the outer
                                // columns.
                                Cell cell = InsertCellInWorksheet(letter, Convert.ToUInt32(rowCellIndex), worksheetPart, styleIndex_, letterPrev[0], letterCurrent[0]);
                                if (!isNumber)
                                {
                                    cell.CellValue = new CellValue(sstID.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    cell.CellValue = new CellValue(valueNumber.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                }
                                rowCell_Index_temp++;
                            }

                            // The hidden right-hand cell of each pair is created with a style
                            // before the three pairs are merged on this section-2 row.
                            if (iSectionIndex == 2)
                            {
                                InsertCellInWorksheet("D", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder, letterPrev[0], letterCurrent[0]);
                                InsertCellInWorksheet("G", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder, letterPrev[0], letterCurrent[0]);
                                InsertCellInWorksheet("I", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_NumberDouble, letterPrev[0], letterCurrent[0]);
                                MergerCells(worksheetPart, "C" + rowCellIndex + ":D" + rowCellIndex);
                                MergerCells(worksheetPart, "F" + rowCellIndex + ":G" + rowCellIndex);
                                MergerCells(worksheetPart, "H" + rowCellIndex + ":I" + rowCellIndex);
                            }
                        }
                        else
                        {
                            // Totals rows count their children from 0, unlike data rows.
                            rowCell_Index_temp = 0;
                            if (iSectionIndex == 2)
                            {
                                // In section 2 every totals child is written to K (letterCurrent)
                                // on the same row.
                                foreach (XmlNode child in childNodeList)
                                {
                                    string cellValue = child.Attributes.GetNamedItem("Value").Value.ToString();
                                    isNumber = double.TryParse(cellValue, styleNumber, cultureNumber, out valueNumber);
                                    UInt32Value styleIndex_ = sKeyCellFormat_Boder;

                                    int sstID = 0;
                                    if (isNumber)
                                    {
                                        bool isComma = cellValue.Contains(",");
                                        // A value with a comma keeps its original text as the
                                        // shared string and the decimal style; one without a comma
                                        // gets the whole-number style.
                                        if (isComma)
                                            styleIndex_ = sKeyCellFormat_NumberDouble;
                                        else
                                            styleIndex_ = sKeyCellFormat_Number;
                                        if (isComma)
                                        {
                                            sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                        }
                                        else
                                        {
                                            valueNumber = Math.Round(valueNumber, roundNumber2);
                                            sstID = InsertSharedStringItem(Convert.ToString(valueNumber), shareStringPart);
                                        }
                                    }
                                    else
                                    {
                                        sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                    }

                                    Cell cell = InsertCellInWorksheet(letterCurrent, Convert.ToUInt32(rowCellIndex), worksheetPart, styleIndex_, letterPrev[0], letterCurrent[0]);
                                    if (!isNumber)
                                    {
                                        cell.CellValue = new CellValue(sstID.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                    }
                                    else
                                    {
                                        cell.CellValue = new CellValue(valueNumber.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                    }
                                    InsertCellInWorksheet("D", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder, letterPrev[0], letterCurrent[0]);
                                    InsertCellInWorksheet("G", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder, letterPrev[0], letterCurrent[0]);
                                    InsertCellInWorksheet("I", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_NumberDouble, letterPrev[0], letterCurrent[0]);
                                    MergerCells(worksheetPart, "C" + rowCellIndex + ":D" + rowCellIndex);
                                    MergerCells(worksheetPart, "F" + rowCellIndex + ":G" + rowCellIndex);
                                    MergerCells(worksheetPart, "H" + rowCellIndex + ":I" + rowCellIndex);
                                }
                            }
                            else
                            {
                                // Section-1 totals go to H, J and K in order; a fourth child
                                // indexes past the array, throws, and is caught.
                                foreach (XmlNode child in childNodeList)
                                {
                                    string cellValue = child.Attributes.GetNamedItem("Value").Value.ToString();
                                    isNumber = double.TryParse(cellValue, out valueNumber);
                                    // The fr-FR parse decides isNumber, so "1234,56" counts as a
                                    // number and "1234.56" is kept as text.
                                    isNumber = double.TryParse(cellValue, styleNumber, cultureNumber, out valueNumber);

                                    int sstID = 0;
                                    if (isNumber)
                                    {
                                        // Totals here are written as whole numbers: "1234,56"
                                        // becomes 1235 in the cell.
                                        valueNumber = Math.Round(valueNumber, 0);
                                        sstID = InsertSharedStringItem(Convert.ToString(valueNumber), shareStringPart);
                                    }
                                    else
                                    {
                                        sstID = InsertSharedStringItem(cellValue, shareStringPart);
                                    }

                                    // Parsed totals get the whole-number style and text gets the
                                    // plain bordered style.
                                    Cell cell = InsertCellInWorksheet(lstcolmRound2_nextStep2[rowCell_Index_temp].ToString(), Convert.ToUInt32(rowCellIndex), worksheetPart, isNumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, letterPrev[0], letterCurrent[0]);
                                    if (!isNumber)
                                    {
                                        cell.CellValue = new CellValue(sstID.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                    }
                                    else
                                    {
                                        cell.CellValue = new CellValue(valueNumber.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                    }
                                    rowCell_Index_temp++;
                                }
                            }

                            //end row
                            int sst_sum = InsertSharedStringItem("Tổng cộng", shareStringPart);
                            // The "Tổng cộng" label is placed in C on every totals row, and this
                            // call passes L rather than K as the last column.
                            Cell cell7 = InsertCellInWorksheet("C", Convert.ToUInt32(rowCellIndex), worksheetPart, sKeyCellFormat_Boder_Bold, letterPrev[0], 'L');
                            cell7.CellValue = new CellValue(sst_sum.ToString());
                            cell7.DataType = new EnumValue<CellValues>(CellValues.SharedString);

                            // Only section 1 merges C:D here; section-2 totals rows merge their
                            // pairs inside the loop above.
                            if (iSectionIndex == 1)
                            {
                                MergerCells(worksheetPart, "C" + rowCellIndex + ":D" + rowCellIndex);
                            }
                        }
                    }
                }
                // rowCellIndex holds the last row written, so the footer follows the final totals
                // row; with no sections it is 0.
                AppendFooter(shareStringPart, worksheetPart, rowCellIndex);
                worksheetPart.Worksheet.Save();
            }
            catch (Exception ex)
            {
                strError = ex.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Overload that uses the plain bordered style; it is static, like the overload it calls.
        /// </summary>
        public static Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
        {
            return InsertCellInWorksheet(columnName, rowIndex, worksheetPart, sKeyCellFormat_Boder);
        }

        /// <summary>
        /// Overload that fixes the first extra argument to 'B' and the second to the first letter
        /// of columnName, e.g. "H" gives 'B' and 'H'.
        /// </summary>
        public static Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart, UInt32Value styleIndex)
        {
            // columnName must be non-empty, because ToCharArray()[0] throws
            // IndexOutOfRangeException on an empty string.
            return InsertCellInWorksheet(columnName, rowIndex, worksheetPart, styleIndex, 'B', columnName.ToCharArray()[0]);
        }
    }
}
