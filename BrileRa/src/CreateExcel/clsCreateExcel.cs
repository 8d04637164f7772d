/*
 * Fills an Open XML worksheet with the rows of a VAT appendix read from an XML declaration, then
 * adds a commitment line, a footer and notes, and saves the sheet. CreateExcelPhuLuc01GTGT walks
 * the Section nodes in order. For each section it writes a merged heading row, numbered detail
 * rows and a totals row, all counted down from row 18. The row counter it carries to the end
 * decides where the closing text and notes go. Every string goes through InsertSharedStringItem,
 * and each cell stores the returned index with the SharedString type. The format keys and strError
 * are shared with the rest of the partial class.
 */
using System;
using System.Linq;
using System.Xml;
using System.Data;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataTable = System.Data.DataTable;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;


namespace CreateExcel
{
    public partial class clsCreateExcel
    {
        #region ----- Create Object ------
       
        /// <summary>
        /// Writes the appendix body into worksheetPart from the Section nodes of oXml, starting at
        /// row 18, then adds the commitment line, footer and notes and saves the worksheet. Section
        /// 5 is skipped. Sections 1 to 4 each get a heading, detail rows and a totals row, and
        /// section 6 gets labelled grand totals stacked in column J.
        /// </summary>
        private void CreateExcelPhuLuc01GTGT(XmlDocument oXml, WorksheetPart worksheetPart
            , SharedStringTablePart shareStringPart)
        {
            // Any exception is caught and kept in strError for CreateExcelFile, so a malformed
            // node stops filling part-way and the worksheet is then not saved.
            try
            {
                XmlNodeList xl_list;
               
                // Sections are told apart only by their position in document order, not by any
                // attribute. The first four map to the four tax-rate groups named in the headings,
                // the fifth is skipped, and the sixth holds the grand totals.
                XmlNodeList nodeSections = oXml.SelectNodes("Envelope/Body/Section");
                int iSecIndex = 0;
                string strtText = string.Empty;
                int irowIndex = 0;
                // iAddrowIndex is the running offset from iTotalRowIndex and only ever grows, so
                // every heading, detail and total row lands below the previous one. irowIndex is
                // recomputed from the offset each time it moves.
                int iAddrowIndex = 0;
                int iCellsIndex = 0;
                // Column letters are indexed by iColInxex. Index 0 is B, where headings and
                // sequence numbers go. Detail values start at index 1 (C), and indexes 8 and 9 (J
                // and K) are the detail columns treated as numbers.
                string strColList = "B;C;D;E;F;G;H;I;J;K;L";
                string strStartCol = "B";
                string strEndCol = "L";
                string[] arrStrtColList = strColList.Split(';');
                int iColInxex = 0;
                int iRow = 0;
                int iCellSTT = 0;
                bool bCreateSTT = false;
                bool bValID = false;
                double dNum = 0;
                // Row 18 is the first row this method writes; every other row position is derived
                // from it plus iAddrowIndex.
                int iTotalRowIndex = 18;

                foreach (XmlNode nodeDetail in nodeSections)
                {
                    iSecIndex = iSecIndex + 1;
                    switch (iSecIndex)
                    { 
                        case 1:
                            // The first section does not bump the offset, so its heading sits on
                            // row 18 itself. Later cases add one to step past the previous
                            // section's totals row. Example: section 1 with two detail rows and a
                            // total uses rows 18 to 21, so section 2's heading goes on row 22.
                            irowIndex = iTotalRowIndex + iAddrowIndex;
                            strtText = "1. Hàng hóa, dịch vụ không chịu thuế giá trị gia tăng (GTGT):";
                            break;
                        case 2:
                            iAddrowIndex = iAddrowIndex + 1;

                            irowIndex = iTotalRowIndex + iAddrowIndex;
                            strtText = "2. Hàng hóa, dịch vụ chịu thuế suất thuế GTGT 0%:";
                            break;
                        case 3:
                            iAddrowIndex = iAddrowIndex + 1;
                            irowIndex = iTotalRowIndex + iAddrowIndex;
                            strtText = "3. Hàng hóa, dịch vụ chịu thuế suất thuế GTGT 5%:";
                            break;
                        case 4:
                            iAddrowIndex = iAddrowIndex + 1;
                            irowIndex = iTotalRowIndex + iAddrowIndex;
                            strtText = "4. Hàng hóa, dịch vụ chịu thuế suất thuế GTGT 10%:";
                            break;
                        case 5:
                            // Section 5 writes nothing and leaves the offset alone, so section 6
                            // follows section 4's totals row directly.
                            continue;
                        case 6:
                            iAddrowIndex = iAddrowIndex + 1;
                            irowIndex = iTotalRowIndex + iAddrowIndex;
                            // Section 6 gets an empty merged heading row, which spaces its grand
                            // totals from section 4's table.
                            strtText = "";
                            break;
                    }

                    if (iSecIndex == 5)
                    {
                        continue;
                    }

                    // The heading text is stored once in the shared string table, and the cell
                    // refers to it by the returned index.
                    int idtHeader = InsertSharedStringItem(strtText, shareStringPart);
                    Cell cellHeader = InsertCellInWorksheet(strStartCol, Convert.ToUInt32(irowIndex), worksheetPart,
                                                      sKeyCellFormat_Boder_Bold, strStartCol[0], strEndCol[0]);
                    cellHeader.CellValue = new CellValue(idtHeader.ToString());
                    cellHeader.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                    // MergerCells takes an A1-style range built from the row number, for example
                    // B18:L18 for the first heading, so the text spans the full table width.
                    MergerCells(worksheetPart, strStartCol + irowIndex + ":" + strEndCol + irowIndex);
                   
                    // Each Cells node becomes one output row. The last one in a section is its
                    // totals row and takes the else branch below.
                    xl_list = nodeDetail.SelectNodes("Cells");
                    // Both counters restart per section. iCellsIndex picks out the last Cells
                    // node, and iCellSTT makes the numbering start at 1 in every section.
                    iCellsIndex = 0;
                    iCellSTT = 0;
                    foreach (XmlNode nodeCells in xl_list)
                    {

                        // The flag is reset per row so one row's values cannot cause the next row
                        // to be numbered.
                        bCreateSTT = false;
                        Row workRow = new Row();

                        XmlNodeList nodeCellList = nodeCells.SelectNodes("Cell");
                        // The offset advances before writing, so the first Cells row lands one row
                        // below the heading.
                        iAddrowIndex = iAddrowIndex + 1;
                        irowIndex = iTotalRowIndex + iAddrowIndex;
                        iCellsIndex = iCellsIndex + 1;

                        #region----- Create Row Cell ------
                        // Comparing the running count with the list count singles out the last
                        // Cells node. A section with a single Cells node therefore has no detail
                        // rows, only a totals row.
                        if (iCellsIndex != xl_list.Count)
                        {
                            // The sequence number advances for every detail row, whether or not it
                            // ends up written in column B.
                            iCellSTT = iCellSTT + 1;
                            int idtSTT = InsertSharedStringItem(iCellSTT.ToString(), shareStringPart);
                            
                            iColInxex = 1;
                            foreach (XmlNode nodeCell in nodeCellList)
                            {
                                // The first Cell of every row is passed over and written nowhere.
                                // The second goes to column C because iColInxex starts at 1.
                                if (nodeCell.Equals(nodeCellList[0]))
                                {

                                }
                                else
                                {
                                    string strCellID = nodeCell.Attributes.GetNamedItem("CellID").Value.ToString();
                                    string strValue = nodeCell.Attributes.GetNamedItem("Value").Value.ToString();

                                    // A row gets its sequence number only if at least one of its
                                    // written cells has a non-empty Value, so rows whose values
                                    // are all empty stay unnumbered.
                                    if (!bCreateSTT)
                                    {
                                        if (strValue != "")
                                        {
                                            bCreateSTT = true;
                                        }
                                    }

                                    string[] strSplitCellID = strCellID.Split('_');

                                    // Only columns J and K (indexes 8 and 9) are numeric. An empty
                                    // value there becomes 0, and a value that parses is rounded to
                                    // a whole number, for example 1234.6 becomes 1235, and stored
                                    // as a Number cell with the number format. A value that fails
                                    // to parse is kept as text with the border format.
                                    if (iColInxex > 7 && iColInxex < 10 && strValue == "")
                                    {
                                        strValue = "0";
                                    }
                                    bValID = false;
                                    if (iColInxex > 7 && iColInxex < 10)
                                    {
                                         bValID = double.TryParse(strValue, out dNum);
                                    }
                                     
                                    int idtText = 0;
                                    if (bValID)
                                    {
                                        dNum = Math.Round(dNum, 0);
                                        idtText = InsertSharedStringItem(Convert.ToString(dNum), shareStringPart);

                                    }
                                    else
                                    {
                                        idtText = InsertSharedStringItem(strValue, shareStringPart);
                                    }

                                    // The target column comes from iColInxex, so a cell's position
                                    // follows the order of the Cell nodes, not its CellID.
                                    Cell cell = InsertCellInWorksheet(arrStrtColList[iColInxex].ToString(), Convert.ToUInt32(irowIndex), worksheetPart, bValID ? sKeyCellFormat_Number : sKeyCellFormat_Boder, strStartCol[0], strEndCol[0]);

                                    if (!bValID)
                                    {
                                        cell.CellValue = new CellValue(idtText.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                    }
                                    else
                                    {
                                        cell.CellValue = new CellValue(dNum.ToString());
                                        cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                    }
                                    iColInxex = iColInxex + 1;
                                }
                            }

                            // The sequence number is written after the loop because only then is
                            // it known whether the row had any value.
                            if (bCreateSTT)
                            {
                                Cell cellHeader_STT = InsertCellInWorksheet(strStartCol, Convert.ToUInt32(irowIndex),
                                                              worksheetPart, sKeyCellFormat_Boder_Normal_Center);
                                cellHeader_STT.CellValue = new CellValue(idtSTT.ToString());
                                cellHeader_STT.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                               
                            }

                        }
                        else
                        {
                            // Totals start at column J (index 8). In sections 1 to 4, the values
                            // of the last Cells node fill J, K and L in order on one row.
                            iColInxex = 8;
                            // Section 6 moves one row further down and stacks its values
                            // vertically in column J instead of across the row.
                            if (iSecIndex == 6)
                            {
                                irowIndex = irowIndex + 1;
                                iRow = 0;
                            }
                            foreach (XmlNode nodeCell in nodeCellList)
                            {

                                if (iSecIndex == 6)
                                {
                                    switch (iRow)
                                    { 
                                        case 0:
                                            break;
                                        case 1:
                                            strtText = "Tổng doanh thu hàng hóa, dịch vụ bán ra chịu thuế GTGT (*):";
                                            break;
                                        case 2:
                                            strtText = "Tổng số thuế GTGT của hàng hóa, dịch vụ bán ra (**):";
                                            break;
                                    }

                                    if (iRow != 0)
                                    {
                                        int idtHeader_Total = InsertSharedStringItem(strtText, shareStringPart);
                                        Cell cellHeader_Total = InsertCellInWorksheet(strStartCol, Convert.ToUInt32(irowIndex), worksheetPart,
                                                                          sKeyCellFormat_Boder, strStartCol[0], strEndCol[0]);
                                        cellHeader_Total.CellValue = new CellValue(idtHeader_Total.ToString());
                                        cellHeader_Total.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                        MergerCells(worksheetPart, strStartCol + irowIndex + ":I" + irowIndex);
                                    }
                                 }

                                string strCellID = nodeCell.Attributes.GetNamedItem("CellID").Value.ToString();
                                string strValue = nodeCell.Attributes.GetNamedItem("Value").Value.ToString();

                                // Every totals value is handled as a number. An empty one becomes
                                // 0, and one that parses is rounded to a whole number before being
                                // stored as a Number cell.
                                if (strValue == "")
                                {
                                    strValue = "0";
                                }

                                string[] strSplitCellID = strCellID.Split('_');
                                bValID = double.TryParse(strValue, out dNum);

                                int idtText = 0;
                                if (bValID)
                                {
                                    dNum = Math.Round(dNum, 0);
                                    idtText = InsertSharedStringItem(Convert.ToString(dNum), shareStringPart);

                                }
                                else
                                {
                                    idtText = InsertSharedStringItem(strValue, shareStringPart);
                                }

                                Cell cell = InsertCellInWorksheet(arrStrtColList[iColInxex].ToString(), Convert.ToUInt32(irowIndex), worksheetPart, bValID ? sKeyCellFormat_Number : sKeyCellFormat_Boder, strStartCol[0], strEndCol[0]);

                                if (!bValID)
                                {
                                    cell.CellValue = new CellValue(idtText.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                }
                                else
                                {
                                    cell.CellValue = new CellValue(dNum.ToString());
                                    cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                }

                                if (iSecIndex == 6)
                                {
                                    if (iRow == 0)
                                    { }
                                    else
                                    {
                                        // Advancing after each labelled cell leaves irowIndex on
                                        // the row below the last grand total.
                                        irowIndex = irowIndex + 1;
                                    }
                                    iRow = iRow + 1;
                                }
                                else
                                { 
                                    iColInxex = iColInxex + 1;
                                }

                            }

                            // The "Tổng" label is written after the values and merged over B:I,
                            // leaving J to L free for the amounts on the same row.
                            if (iSecIndex != 6)
                            {
                                int idtHeader_Total = InsertSharedStringItem("Tổng", shareStringPart);
                                Cell cellHeader_Total = InsertCellInWorksheet(strStartCol, Convert.ToUInt32(irowIndex), worksheetPart,
                                                                  sKeyCellFormat_Boder_Bold, strStartCol[0], strEndCol[0]);
                                cellHeader_Total.CellValue = new CellValue(idtHeader_Total.ToString());
                                cellHeader_Total.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                                MergerCells(worksheetPart, strStartCol + irowIndex + ":I" + irowIndex);
                             }
                        }
                    }
                }
               

                #endregion

                // When the sixth section is the last one processed, irowIndex already points at
                // the free row below the grand totals, so the commitment sentence goes there,
                // merged across B:L.
                int idtHeader1 = InsertSharedStringItem("Tôi cam đoan số liệu khai trên là đúng và chịu trách nhiệm trước pháp luật về những  số liệu đã khai./.", shareStringPart);
                Cell cellHeader1 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex), worksheetPart, sKeyCellFormat_Boder, 'B', 'L');
                cellHeader1.CellValue = new CellValue(idtHeader1.ToString());
                cellHeader1.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex) + ":L" + Convert.ToUInt32(irowIndex));
                 
                // Append Footer
                AppendFooter(shareStringPart, worksheetPart, irowIndex);

                // Ghi chú
                AppendGhiChuPL01GTGT01(shareStringPart, worksheetPart, irowIndex);

                // Save writes the worksheet DOM built up by all the calls above back to its part
                // in the package.
                worksheetPart.Worksheet.Save();


            }
            catch (Exception ex)
            { 
                strError = ex.ToString();
            }
      }

        /// <summary>
        /// <para>Hàm tạo ghi chú mẫu tờ khai 01GTGT PL01</para>
        /// </summary>
        private void AppendGhiChuPL01GTGT01(SharedStringTablePart shareStringPart, WorksheetPart worksheetPart, int irowIndex)
        {

            // The three note lines go 17, 18 and 19 rows below the row passed in, each merged
            // across B:L with the left-aligned format. With irowIndex 30 they fill rows 47 to 49.
            int idtHeader2 = InsertSharedStringItem("Ghi chú", shareStringPart);
            Cell cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 17), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 17) + ":L" + Convert.ToUInt32(irowIndex + 17));
           
            /// dòng 2
            idtHeader2 = InsertSharedStringItem("(*) Tổng doanh thu hàng hóa, dịch vụ bán ra chịu thuế GTGT là tổng cộng số liệu tại cột 6 của dòng tổng của các chỉ tiêu 2, 3, 4.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 18), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 18) + ":L" + Convert.ToUInt32(irowIndex + 18));

            /// dòng 3
            idtHeader2 = InsertSharedStringItem(" (**) Tổng số thuế GTGT của hàng hóa, dịch vụ bán ra là tổng cộng số liệu tại cột 7 của dòng tổng của các chỉ tiêu 2, 3, 4.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 19), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 19) + ":L" + Convert.ToUInt32(irowIndex + 19));

        }


        private void AppendGhiChuPL02GTGT01(SharedStringTablePart shareStringPart, WorksheetPart worksheetPart, int irowIndex)
        {

            int idtHeader2 = InsertSharedStringItem("Ghi chú", shareStringPart);
            Cell cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 17), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 17) + ":M" + Convert.ToUInt32(irowIndex + 17));

            /// dòng 2
            idtHeader2 = InsertSharedStringItem("(*) Tổng hợp theo từng dự án đầu tư thuộc trường hợp được hoàn thuế GTGT.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 18), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 18) + ":M" + Convert.ToUInt32(irowIndex + 18));

            /// dòng 3
            idtHeader2 = InsertSharedStringItem("(**) Tổng giá trị HHDV mua vào phục vụ SXKD được khấu trừ thuế GTGT là tổng cộng số liệu tại cột 6 của dòng tổng của các chỉ tiêu 1, 2.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 19), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 19) + ":M" + Convert.ToUInt32(irowIndex + 19));

            /// dòng 4
            idtHeader2 = InsertSharedStringItem("(***) Tổng số thuế GTGT của HHDV  mua vào đủ điều kiện được khấu trừ là tổng cộng số liệu tại cột 7 của dòng tổng của các chỉ tiêu 1, 2.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 20), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 20) + ":M" + Convert.ToUInt32(irowIndex + 20));

            /// dòng 5
            idtHeader2 = InsertSharedStringItem(" -     GTGT: giá trị gia tăng.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 21), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 21) + ":M" + Convert.ToUInt32(irowIndex + 21));

            /// dòng 6
            idtHeader2 = InsertSharedStringItem(" -     SXKD: sản xuất kinh doanh.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 22), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 22) + ":M" + Convert.ToUInt32(irowIndex + 22));

            /// dòng 7
            idtHeader2 = InsertSharedStringItem(" -     HHDV: hàng hóa dịch vụ.", shareStringPart);
            cellHeader2 = InsertCellInWorksheet("B", Convert.ToUInt32(irowIndex + 23), worksheetPart, sKeyCellFormat_Left, 'I', 'K');
            cellHeader2.CellValue = new CellValue(idtHeader2.ToString());
            cellHeader2.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            MergerCells(worksheetPart, "B" + Convert.ToUInt32(irowIndex + 23) + ":M" + Convert.ToUInt32(irowIndex + 23));

        }

       

        #endregion
     }
}
