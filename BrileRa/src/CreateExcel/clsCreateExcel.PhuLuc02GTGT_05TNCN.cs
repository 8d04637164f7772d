/*
 * Fills three appendix worksheets from an XML envelope. Each method walks the Section elements
 * under Envelope/Body, treats every Cells child as one sheet row and every Cell child as one
 * column value, and writes the values through InsertCellInWorksheet and InsertSharedStringItem.
 * Row numbers come from a fixed start row plus a counter that is not reset between sections, so
 * sections stack down the sheet. Within a section, every Cells node but the last is a detail row
 * with a sequence number in column B, and the last is a totals row. Each method then passes its
 * final row index to AppendFooter and saves the worksheet, or leaves the exception text in
 * strError.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Security.Principal;
using System.Xml;

namespace CreateExcel
{
    public partial class clsCreateExcel
    { 
        #region PhuLuc022-GTGT
        /// <summary>
        /// Lays out a sheet that starts at row 19 and spans columns B to M. Detail rows drop their
        /// first Cell and put the rest from column C onward, with J, K and L handled as numbers.
        /// Totals rows depend on the section: section 2 lists each total on its own captioned row,
        /// and every other section puts its totals on one "Tổng" row. After the last section come a
        /// declaration line merged across B:M, then the footer and the AppendGhiChuPL02GTGT01
        /// block.
        /// </summary>
        private void CreateExcelPhuLuc02GTGT2(XmlDocument oXml, WorksheetPart worksheetPart, SharedStringTablePart shareStringPart)
        {
            int iIndex = 0;
            XmlNodeList xmlCells = null;
            XmlNodeList xmlCellList = null;
            //Assign node
            XmlNodeList xnList = oXml.SelectNodes("Envelope/Body/Section");
            // 1-based number of the current Section. The value 2 switches the totals row to the
            // captioned, one-row-per-total layout.
            int iIndexItem = 0;
            string sValTemp = string.Empty;
            //1. Bắt đầu tạo header.Số dòng cần sửa 
            int iRowStart = 19; int iRowIndex = 0, iSxuatTron = 0;
            string sCellIDExcel = "A;B;C;D;E;F;G;H;I;J;K"; //Dữ liệu excel đã tạo
            // In the list that is split below, index 0 is column B and index 11 is column M. Any
            // index past 11 throws IndexOutOfRangeException, which lands in the catch.
            sCellIDExcel = "B;C;D;E;F;G;H;I;J;K;L;M"; //Dữ liệu excel đã tạo
            string sStartCol = "B";
            string sEndCol = "M";
            string[] splCell;
            int iTypeCel_Value = 0; int iTstNumber = 0; int iNoteIndex = 0; double dbValue = 0d;bool bisnumber=false;
            string[] splCellExcel = sCellIDExcel.Split(';');
            try
            {
                foreach (XmlNode xNode in xnList)
                {
                    iIndexItem++;
                    // Reset for each section. Sequence numbers restart at 1, and iTypeCel_Value
                    // counts this section's Cells nodes so the last one can be recognised.
                    iNoteIndex = 0; iTypeCel_Value = 0;
                    xmlCells = xNode.SelectNodes("Cells");
                    foreach (XmlNode xNodeCells in xmlCells)
                    {
                        Row row = new Row();
                        xmlCellList = xNodeCells.SelectNodes("Cell");  //Select node cell
                        // For example, the third Cells node overall lands on row 19 + 2 = 21,
                        // whichever section it belongs to.
                        iRowIndex = iRowStart + iIndex; iIndex++;
                        iTypeCel_Value++;

                        // Every Cells node except the section's last is a detail row. A section
                        // with a single Cells node therefore produces only a totals row.
                        if (iTypeCel_Value != xmlCells.Count)
                        {
                            iNoteIndex++;
                            // The sequence number is stored as shared-string text, not as a
                            // number, and goes into column B with the centered border format.
                            iTstNumber = InsertSharedStringItem(iNoteIndex.ToString(), shareStringPart);
                            if (xmlCellList != null)
                            {
                                Cell tempCell = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder_Normal_Center);
                                tempCell.CellValue = new CellValue(iTstNumber.ToString());
                                tempCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            }
                            // Values start at index 1 (column C) because column B holds the
                            // sequence number.
                            iSxuatTron = 1;

                            foreach (XmlNode ox in xmlCellList)
                            {
                                // XmlNode.Equals compares references here, so only the first Cell
                                // node is skipped and its value is never written. The remaining
                                // nodes fill C to M, so a row fits at most 12 Cell nodes.
                                if (ox.Equals(xmlCellList[0])) continue;
                                //Get Cel ID
                                string sCellID = ox.Attributes.GetNamedItem("CellID").Value.ToString();
                                // A Cell without a CellID or Value attribute makes GetNamedItem
                                // return null, and the resulting NullReferenceException ends the
                                // sheet in the catch.
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();
                                
                                splCell = sCellID.Split('_'); //12 , 13

                                // Indices 8 to 10 are columns J, K and L, the numeric columns. An
                                // empty value there is written as 0 instead of a blank text cell.
                                // In every other column bisnumber stays false, so even digits are
                                // kept as text.
                                if (iSxuatTron > 7 && iSxuatTron < 11 && sVal == "") sVal = "0";
                                bisnumber = false;
                                if (iSxuatTron > 7 && iSxuatTron < 11) bisnumber = Double.TryParse(sVal, out dbValue);

                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    // Math.Round with no rounding mode rounds halves to even. For
                                    // example, 1234.5 becomes 1234 and 1235.5 becomes 1236.
                                    dbValue = Math.Round(dbValue, 0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell2 = InsertCellInWorksheet(splCellExcel[iSxuatTron].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder);
                                // Text cells hold a shared-string index. Numeric cells hold the
                                // rounded value itself with the Number type, so spreadsheet
                                // formulas can use them.
                                if (!bisnumber)
                                {
                                    tempCell2.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell2.CellValue = new CellValue(dbValue.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }
                                iSxuatTron++;
                            }
                        }
                        else   //tint tổng cộng 
                        {
                            // Totals start at index 8, column J, the first numeric column of the
                            // detail rows.
                            iSxuatTron = 8;
                            // In section 2 the totals start one row below the row computed for
                            // this Cells node. iSxuatTron is never advanced in that case, so every
                            // total goes to column J.
                            if (iIndexItem == 2)
                            {
                                iSxuatTron = 8;
                                iRowIndex++;
                                iNoteIndex++;
                            }

                            int i = -1;
                            foreach (XmlNode ox in xmlCellList)
                            {
                                i++;

                                // Each section-2 total gets a caption in column B, merged across
                                // B:G. The first two Cell nodes take the two fixed captions, and
                                // any later node reuses the last caption held in sValTemp.
                                if (iIndexItem == 2)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            sValTemp = "Tổng giá trị HHDV mua vào phục vụ SXKD được khấu trừ thuế GTGT (**):";
                                            break;
                                        case 1:
                                            sValTemp = "Tổng số thuế GTGT của HHDV mua vào đủ điều kiện được khấu trừ (***):";
                                            break;

                                    }

                                    int iTstNumber11 = InsertSharedStringItem(sValTemp, shareStringPart);
                                    Cell tempCell3 = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                    tempCell3.CellValue = new CellValue(iTstNumber11.ToString());
                                    tempCell3.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                    MergerCells(worksheetPart, sStartCol + iRowIndex + ":" + "G" + iRowIndex);
                                }

                                //Get Cel ID
                                string sCellID = ox.Attributes.GetNamedItem("CellID").Value.ToString();
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();
                                splCell = sCellID.Split('_'); //12 , 13
                                // In a totals row every value is parsed wherever it lands. Empty
                                // values stay blank text here, unlike the 0 substitution in detail
                                // rows.
                                bisnumber = Double.TryParse(sVal, out dbValue);
                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    dbValue = Math.Round(dbValue, 0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell4 = InsertCellInWorksheet(splCellExcel[iSxuatTron].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                if (!bisnumber)
                                {
                                    tempCell4.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell4.CellValue = new CellValue(dbValue.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }
                                // Section 2 moves down one row per total. For example, if the
                                // totals node's computed row is 26, two totals land on 27 and 28
                                // and iRowIndex ends at 29. Other sections stay on one row and
                                // step two columns, J then L, so a third total would reach index
                                // 12 and throw.
                                if (iIndexItem == 2) iRowIndex++;
                                else
                                    iSxuatTron = iSxuatTron + 2;

                            }
                            // Sections other than 2 label their single totals row "Tổng", in bold
                            // and merged across B:I, next to the values in J and L.
                            if (iIndexItem != 2)
                            {
                                int iTstNumber11 = InsertSharedStringItem("Tổng", shareStringPart);
                                Cell tempCell3 = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder_Bold, sStartCol[0], sEndCol[0]);
                                tempCell3.CellValue = new CellValue(iTstNumber11.ToString());
                                tempCell3.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                MergerCells(worksheetPart, sStartCol + iRowIndex + ":" + "I" + iRowIndex);
                            }

                        }
                    }

                }
                // The declaration sentence goes on row iRowIndex, merged across B:M. When the last
                // section is section 2, that row is the one just below its last total.
                int iTstNumber2 = InsertSharedStringItem("Tôi cam đoan số liệu khai trên là đúng và chịu trách nhiệm trước pháp luật về những  số liệu đã khai./.", shareStringPart);
                Cell tempCell5 = InsertCellInWorksheet("B", Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder, 'B', 'M');
                tempCell5.CellValue = new CellValue(iTstNumber2.ToString());
                tempCell5.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                MergerCells(worksheetPart, "B" + Convert.ToUInt32(iRowIndex) + ":" + "M" + Convert.ToUInt32(iRowIndex));
                //Tạo phần tail của form
                AppendFooter(shareStringPart, worksheetPart, iRowIndex);
                // AppendFooter and AppendGhiChuPL02GTGT01 both receive the same iRowIndex. Where
                // each places its rows relative to that index is decided inside those helpers.
                AppendGhiChuPL02GTGT01(shareStringPart, worksheetPart, iRowIndex);
                #region Save
                // Save writes the in-memory worksheet back to its part. It is skipped when any
                // step above throws.
                worksheetPart.Worksheet.Save();
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception ends the sheet without saving; the text is kept in strError,
                // which CreateExcelFile reports.
                strError = ex.ToString();
            }
        }
        #endregion

        #region PhuLuc052-KK_TNCN
        /// <summary>
        /// Lays out a sheet that starts at row 22 and spans columns B to R. Detail rows map their
        /// Cell nodes in order to column C onward, show the first and fifth Cell as an X flag, and
        /// treat the sixth onward as numbers. The totals row puts a bold "Tổng cộng" label in
        /// column B, merged across B:G, with its values from column H. Only the footer follows,
        /// with no declaration line or notes block.
        /// </summary>
        private void CreateExcelPhuLuc05AKK_TNCN(XmlDocument oXml, WorksheetPart worksheetPart, SharedStringTablePart shareStringPart)
        {
            int iIndex = 0;
            XmlNodeList xmlCells = null;
            XmlNodeList xmlCellList = null;
            //Assign node
            XmlNodeList xnList = oXml.SelectNodes("Envelope/Body/Section");
            string sValTemp = string.Empty;
            //1. Bắt đầu tạo header.Số dòng cần sửa 
            int iRowStart = 22; 
            int iRowIndex = 0; int iTypeCel_Value = 0; int iTstNumber = 0; 
            int iNoteIndex = 0; double dbValue = 0d; bool bisnumber;

            string sCellIDExcel = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q"; //Dữ liệu excel đã tạo
            // splCell runs from B (index 0) to R (index 16) for detail rows.
            sCellIDExcel = "B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R"; //Dữ liệu excel đã tạo

            string sCellIDExcel2 = "G;H;I;J;K;L;M;N;O;P;Q"; //Dữ liệu excel đã tạo
            // splNote runs from H (index 0) to R (index 10) and gives the columns of the totals
            // row.
            sCellIDExcel2 = "H;I;J;K;L;M;N;O;P;Q;R"; //Dữ liệu excel đã tạo

            string sStartCol = "B";
            string sEndCol = "R";
            string[] splCell, splNote;
            splCell = sCellIDExcel.Split(';');
            splNote = sCellIDExcel2.Split(';');
            
            try
            {
                foreach (XmlNode xNode in xnList)
                {
                    xmlCells = xNode.SelectNodes("Cells");
                    // Reset for each section. Sequence numbers restart at 1, and iTypeCel_Value
                    // counts this section's Cells nodes so the last one is taken as the totals
                    // row.
                    iNoteIndex = 0;
                    iTypeCel_Value = 0;
                    foreach (XmlNode xNodeCells in xmlCells)
                    {
                        Row row = new Row();
                        xmlCellList = xNodeCells.SelectNodes("Cell");  //Select node cell
                        //Tạo phần thông tin chi tiết
                        iRowIndex = iRowStart + iIndex;
                        iTypeCel_Value++;
                        iIndex++;
                        
                        if (iTypeCel_Value != xmlCells.Count)
                        {
                            iNoteIndex++;
                            iTstNumber = InsertSharedStringItem(iNoteIndex.ToString(), shareStringPart);
                            if (xmlCellList != null)
                            {
                                // The sequence number goes into column B as shared-string text.
                                Cell tempCell = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder,'B' , sEndCol[0]);
                                tempCell.CellValue = new CellValue(iTstNumber.ToString());
                                tempCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);

                            }

                            // Unlike the row-19 sheet, no Cell is skipped here. The first Cell
                            // goes to index 1 (column C), so at most 16 Cell nodes fit before
                            // index 17 throws.
                            int iStartNodeInt = 1;

                            foreach (XmlNode ox in xmlCellList)
                            {
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();

                                // The first and fifth Cell (columns C and G) are flags. Exactly
                                // "1" shows X, and anything else, including "0", leaves an empty
                                // text cell.
                                if (iStartNodeInt == 1 ||iStartNodeInt==5)
                                {
                                    sVal = sVal == "1" ? "X" : "";
                                }
                                bisnumber = false;
                                // From the sixth Cell (column H) on, parseable values become
                                // rounded Number cells. Empty or unparseable ones stay as
                                // shared-string text, so an empty amount shows as a blank, not as
                                // 0.
                                if (iStartNodeInt > 5) bisnumber = Double.TryParse(sVal, out dbValue);

                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    dbValue =Math.Round(dbValue,0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell2 = InsertCellInWorksheet(splCell[iStartNodeInt].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                if (!bisnumber)
                                {
                                    tempCell2.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell2.CellValue = new CellValue(dbValue.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }

                                iStartNodeInt++;
                            }
                        }
                        else   //tint tổng cộng 
                        {
                            // iTypeCel_Value is reused as the index into splNote, so it restarts
                            // at 0 (column H). The next section resets it again at its start.
                            iTypeCel_Value = 0;

                            int iTstNumber11 = InsertSharedStringItem("Tổng cộng", shareStringPart);
                            // The label sits in column B and the merge covers B:G, which leaves H
                            // onward free for the totals.
                            Cell tempCell3 = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder_Bold, sStartCol[0], 'K');
                            tempCell3.CellValue = new CellValue(iTstNumber11.ToString());
                            tempCell3.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            MergerCells(worksheetPart, sStartCol + iRowIndex + ":" + "G" + iRowIndex);
                            
                            foreach (XmlNode ox in xmlCellList)
                            {
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();
                                bisnumber = false;
                                // Every totals value is parsed, whatever column it lands in. A
                                // totals row with more than 11 Cell nodes runs past splNote and
                                // throws.
                                bisnumber = Double.TryParse(sVal, out dbValue);
                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    dbValue = Math.Round(dbValue,0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell4 = InsertCellInWorksheet(splNote[iTypeCel_Value].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                if (!bisnumber)
                                {
                                    tempCell4.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell4.CellValue = new CellValue(dbValue.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }
                                iTypeCel_Value++;
                            }

                        }
                    }

                }
              
                //Tạo phần tail của form
                AppendFooter(shareStringPart, worksheetPart, iRowIndex);
                #region Save

                #endregion

                // At this point iRowIndex is the last section's totals row, because this sheet
                // never advances it past that row. The footer was therefore placed relative to
                // that row before saving.
                worksheetPart.Worksheet.Save();
            }
            catch (Exception ex)
            {
                // As in the other sheets, a failure leaves the exception text in strError and the
                // worksheet unsaved.
                strError = ex.ToString();
            }

        }
        #endregion

        #region PhuLuc052-KK_TNCN
        /// <summary>
        /// Follows the same flow as the previous sheet from row 22, but on columns B to K. A detail
        /// row holds at most 9 Cell nodes, in C to K, with flags in C and G and numbers from H. The
        /// totals row holds at most 4 values, in H to K.
        /// </summary>
        private void CreateExcelPhuLuc05BKK_TNCN(XmlDocument oXml, WorksheetPart worksheetPart, SharedStringTablePart shareStringPart)
        {
            int iIndex = 0;
            XmlNodeList xmlCells = null;
            XmlNodeList xmlCellList = null;
            //Assign node
            XmlNodeList xnList = oXml.SelectNodes("Envelope/Body/Section");
            string sValTemp = string.Empty;
            //1. Bắt đầu tạo header.Số dòng cần sửa 
            int iRowStart = 22; 
            int iRowIndex = 0; int iTypeCel_Value = 0; int iTstNumber = 0; 
            int iNoteIndex = 0; double dbValue = 0d; bool bisnumber;

            string sCellIDExcel = "A;B;C;D;E;F;G;H;I;J"; //Dữ liệu excel đã tạo
            sCellIDExcel = "B;C;D;E;F;G;H;I;J;K"; //Dữ liệu excel đã tạo

            string sCellIDExcel2 = "G;H;I;J"; //Dữ liệu excel đã tạo
            // splNote covers H to K, indices 0 to 3, so a fifth totals value would throw.
            sCellIDExcel2 = "H;I;J;K"; //Dữ liệu excel đã tạo

            string sStartCol = "B";
            string sEndCol = "K";
            string[] splCell, splNote;
            splCell = sCellIDExcel.Split(';');
            splNote = sCellIDExcel2.Split(';');
            
            try
            {
                foreach (XmlNode xNode in xnList)
                {
                    xmlCells = xNode.SelectNodes("Cells");
                    iNoteIndex = 0;
                    iTypeCel_Value = 0;
                    foreach (XmlNode xNodeCells in xmlCells)
                    {
                        Row row = new Row();
                        xmlCellList = xNodeCells.SelectNodes("Cell");  //Select node cell
                        //Tạo phần thông tin chi tiết
                        iRowIndex = iRowStart + iIndex;
                        iTypeCel_Value++;
                        iIndex++;
                        
                        if (iTypeCel_Value != xmlCells.Count)
                        {
                            iNoteIndex++;
                            iTstNumber = InsertSharedStringItem(iNoteIndex.ToString(), shareStringPart);
                            if (xmlCellList != null)
                            {
                                // The sequence number, which restarts at 1 in each section, goes
                                // into column B as shared-string text.
                                Cell tempCell = InsertCellInWorksheet("B", Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder,'B' , sEndCol[0]);
                                tempCell.CellValue = new CellValue(iTstNumber.ToString());
                                tempCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);

                            }

                            int iStartNodeInt = 1;

                            foreach (XmlNode ox in xmlCellList)
                            {
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();

                                // The first and fifth Cell (columns C and G) show X only for the
                                // exact value "1", and are otherwise left blank.
                                if (iStartNodeInt == 1 ||iStartNodeInt==5)
                                {
                                    sVal = sVal == "1" ? "X" : "";
                                }
                                bisnumber = false;
                                // Only columns H to K are parsed, and empty amounts stay blank
                                // text.
                                if (iStartNodeInt > 5) bisnumber = Double.TryParse(sVal, out dbValue);

                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    dbValue =Math.Round(dbValue,0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell2 = InsertCellInWorksheet(splCell[iStartNodeInt].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                if (!bisnumber)
                                {
                                    tempCell2.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell2.CellValue = new CellValue(dbValue.ToString());
                                    tempCell2.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }

                                iStartNodeInt++;
                            }
                        }
                        else   //tint tổng cộng 
                        {
                            // iTypeCel_Value restarts at 0 to serve as the splNote index, so the
                            // first total goes to column H.
                            iTypeCel_Value = 0;

                            int iTstNumber11 = InsertSharedStringItem("Tổng cộng", shareStringPart);
                            // The bold "Tổng cộng" label is merged across B:G, so the totals in H
                            // to K sit beside it.
                            Cell tempCell3 = InsertCellInWorksheet(sStartCol, Convert.ToUInt32(iRowIndex), worksheetPart, sKeyCellFormat_Boder_Bold, sStartCol[0], sEndCol[0]);
                            tempCell3.CellValue = new CellValue(iTstNumber11.ToString());
                            tempCell3.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            MergerCells(worksheetPart, sStartCol + iRowIndex + ":" + "G" + iRowIndex);
                            
                            foreach (XmlNode ox in xmlCellList)
                            {
                                string sVal = ox.Attributes.GetNamedItem("Value").Value.ToString();
                                bisnumber = false;
                                // Every totals value is parsed, and each parseable one is rounded
                                // half to even before it is stored as a number.
                                bisnumber = Double.TryParse(sVal, out dbValue);
                                iTstNumber = 0;
                                if (bisnumber)
                                {
                                    dbValue = Math.Round(dbValue,0);
                                    iTstNumber = InsertSharedStringItem(Convert.ToString(dbValue), shareStringPart);
                                }
                                else
                                    iTstNumber = InsertSharedStringItem(sVal, shareStringPart);

                                Cell tempCell4 = InsertCellInWorksheet(splNote[iTypeCel_Value].ToString(), Convert.ToUInt32(iRowIndex), worksheetPart, bisnumber ? sKeyCellFormat_Number : sKeyCellFormat_Boder, sStartCol[0], sEndCol[0]);
                                if (!bisnumber)
                                {
                                    tempCell4.CellValue = new CellValue(iTstNumber.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    tempCell4.CellValue = new CellValue(dbValue.ToString());
                                    tempCell4.DataType = new EnumValue<CellValues>(CellValues.Number);

                                }
                                iTypeCel_Value++;
                            }

                        }
                    }

                }
              
                //Tạo phần tail của form
                AppendFooter(shareStringPart, worksheetPart, iRowIndex);
                #region Save

                #endregion

                // iRowIndex at this point is the last totals row, and the footer was already
                // placed relative to it.
                worksheetPart.Worksheet.Save();
            }
            catch (Exception ex)
            {
                // Any exception, including an index past column K, leaves its text in strError and
                // the sheet unsaved.
                strError = ex.ToString();
            }

        }
        #endregion

    }
}
