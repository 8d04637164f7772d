/*
 * Turns the delimited text in sValueToKhai into XML data for each section that InitToKhai lists,
 * then renders the FileType 0 sections into the iTextSharp document. Sections are read under one
 * Root element in arrTokhai order. Those with isPhuLuc 0 become field lists and tables through
 * createNodeRow, createNodeTable and createXMLData; the rest become either Excel-style Section
 * nodes for ImportExcelToXmlDatabase or the same kind of envelope. The members sFieldNameChungTK
 * and sFieldValueChungTK are rewritten and appended to every envelope. Pages are written only
 * after every section is built: the document is opened for the first queued objectPDF, and a new
 * page begins for each later one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using iTextSharp.text.pdf;
using ObleRo;
using System.Windows.Forms;
using BrileRa;

namespace ImportPDF
{
	public partial class clsImportPDF
	{
		// Kich co giay giong in doc lap (A4 dung hoac A4 ngang)
		public void CreateToKhaiPDF(iTextSharp.text.Document document, PdfWriter writer, string sValueToKhai,
			string idParent, string sMaSoThue, string sKy,
			string sTypeTK, string stypeKhai, string sheaderToKhai)
		{
			// Maps the key sTypeTK + "_" + the nganhNgheKD value to the text placed in
			// strHachToanTietMuc. For example, type "01" with value "1704" finds "01_1704". For
			// type "73" the value is forced to "1053" first, so the key is "73_1053". The keys
			// "05_" and "73_" match an empty value. SortedList.Add throws on a repeated key, so
			// each key must stay unique.
			SortedList listToKhaiPL = new SortedList();
			string strHachToanTietMuc = "";
			listToKhaiPL.Add("01_1701", "Hạch toán chỉ tiêu [40] vào tiểu mục 1701");
			listToKhaiPL.Add("01_1704", "Hạch toán chỉ tiêu [40] vào tiểu mục 1704");
			listToKhaiPL.Add("01_1705", "Hạch toán chỉ tiêu [40] vào tiểu mục 1705");
			listToKhaiPL.Add("11_1052", "Hạch toán chỉ tiêu [32] vào mục 1050, tiểu mục 1052");
			listToKhaiPL.Add("11_1056", "Hạch toán chỉ tiêu [32] vào mục 1050, tiểu mục 1056");
			listToKhaiPL.Add("11_1057", "Hạch toán chỉ tiêu [32] vào mục 1050, tiểu mục 1057");
			listToKhaiPL.Add("12_1052", "Hạch toán chỉ tiêu [31] vào mục 1050, tiểu mục 1052");
			listToKhaiPL.Add("12_1056", "Hạch toán chỉ tiêu [31] vào mục 1050, tiểu mục 1056");
			listToKhaiPL.Add("12_1057", "Hạch toán chỉ tiêu [31] vào mục 1050, tiểu mục 1057");
			listToKhaiPL.Add("05_", "");
			listToKhaiPL.Add("05_1761", "Hạch toán chỉ tiêu [09] vào tiểu mục 1761");
			listToKhaiPL.Add("03_1052", "Hạch toán chỉ tiêu [E] vào mục 1050, tiểu mục 1052");
			listToKhaiPL.Add("03_1056", "Hạch toán chỉ tiêu [E] vào mục 1050, tiểu mục 1056");
			listToKhaiPL.Add("03_1057", "Hạch toán chỉ tiêu [E] vào mục 1050, tiểu mục 1057");
			listToKhaiPL.Add("73_1053", "Hạch toán chỉ tiêu [39]+[44] vào tiểu mục 1053");
			listToKhaiPL.Add("73_", "Không hỗ trợ in ghi chú về tiểu mục");

			// Filled only from the first section (iDup == 0) when it is FileType 0. The Excel
			// appendix path later splits these to read ngayKy, nguoiKy and ngayPhatSinh, so that
			// path depends on the first section having been processed before it.
			string strFieldNameToKhai = "";
			string strFieldValueToKhai = "";
			string strFieldName = string.Empty,
				strValue = string.Empty,
				strFileNameHtml = string.Empty,
				strFileHeader = string.Empty,
				strFileFooter = string.Empty,
				htmlCode = string.Empty,
				strcontentImg = string.Empty,
				strFooteContentImg = string.Empty,
				strhachToanKHBS = string.Empty,
				sFilToKhai = string.Empty;

			string strFieldNameLast = "";
			string strFieldValueLast = "";
			string ndungCTu = "";
			// Count of sections that InitToKhai put into arrTokhai. Both section loops run to this
			// bound, and zero means the sTypeTK/sKy pair has no layout.
			int iDupToKhai = 0;
			// Set after the first unparsable total cell, so the special-character message is shown
			// and errorText is set only once per call, however many cells fail.
			bool hasError = false;

			// Handed to arrTokhaiImport in the finally block, so the caller sees the loaded
			// layouts even after an early return or a rethrown exception.
			List<Tokhai> arrTokhai = new List<Tokhai>();

			try
			{
				List<objectPDF> objPDF = new List<objectPDF>();
				// Always holds the envelope built most recently, because each createXMLData call
				// replaces it. The render loop later reuses the same object to reload and save
				// each queued section's XML.
				XmlDocument _xml = new XmlDocument();
				XmlDocument _xmlDataFormatToKhai = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities referenced by
				// the input text.
				_xmlDataFormatToKhai.XmlResolver = null;
				XmlNodeList listNodeTable = null;
				CreatePDF.clsCreatePDF converPDF = new CreatePDF.clsCreatePDF();
				#region --Init To Khai--
				// InitToKhai fills arrTokhai with one layout per section and returns how many it
				// added. On zero, the method returns before the document is opened or written. It
				// shows a message box only when isUseForWeb is false.
				iDupToKhai = InitToKhai(sTypeTK, sKy, arrTokhai);
				if (iDupToKhai == 0)
				{
					if (!isUseForWeb)
						TVANClientXmlDBUtility.MsgBox("Chức năng nhập tờ khai từ HTKK chưa hỗ trợ tờ khai này." + Environment.NewLine + "Bạn có thể sử dụng ETAX để lập tờ khai, thao tác tương tự như phần mềm HTKK.");
					return;
				}
				#endregion --Init To Khai--
				// The fragments can hold several top-level elements, one per section Name.
				// Wrapping them in a single Root element lets them parse as one document, and
				// every XPath below starts at "Root/".
				sValueToKhai = "<Root>" + sValueToKhai + "</Root>";
				_xmlDataFormatToKhai.LoadXml(sValueToKhai);
				string strNguoiKy = "",
					strNgayKy = "",
					strTrungBay_NhuongQuyen_KyQuyet_NotGuarantteTitle = "",
					strTrungBay_NhuongQuyen_KyQuyet_GuarantteTitle = "",
					strTrungBay_NhuongQuyen_KyQuyet_DepositTitle = "",
					sChinhThuc = "",
					strSoLan = "",
					strGiaHan = "",
					strGiaHanText = "";
				string strNodeNameAliasToKhai = "";
				string strFieldType = "",
					strFieldNameGroup = "",
					strFieldNameTotal = "",
					strFieldNameTotalGroup = "",
					strFieldSum = "";
				int strRow = 0, strColumn = 0, iCounter = 0, intRow = 0, intStt = 0;
				string strTmp = "";
				int intArrResult = 0;
				bool bCheckSite = false;
				#region --Xử lý các tờ Khai--
				// Kiểm tra xử lý  Chung tu phụ
				strhachToanKHBS = "";
				// First pass, needed before any envelope is built. It collects, comma-separated,
				// the Code of every FileType 0 appendix section that has at least one S node;
				// codes "02" and "05" give "02,05". It also sets bCheckSite when an SKHBS section
				// has data, which later decides the koThayDoiSoThuePNop value.
				int intloai = 0;
				for (intloai = 0; intloai < iDupToKhai; intloai++)
				{
					strNodeNameAliasToKhai = "Root/" + arrTokhai[intloai].Name + "/S";
					listNodeTable = _xmlDataFormatToKhai.SelectNodes(strNodeNameAliasToKhai);
					if (listNodeTable.Count > 0)
					{
						if (arrTokhai[intloai].isPhuLuc == 1 && arrTokhai[intloai].FileType == 0)
						{
							strhachToanKHBS = strhachToanKHBS == "" ? arrTokhai[intloai].Code : strhachToanKHBS + "," + arrTokhai[intloai].Code;
						}
						if (arrTokhai[intloai].Name == "SKHBS")
							bCheckSite = true;
					}
				}
				#endregion --Xử lý các tờ Khai--

				// Outer XML of the current section's own element, appended after sheaderToKhai in
				// every envelope. It is assigned only when the element exists, so otherwise it
				// keeps the previous section's value.
				string strheaderKHBS = "";

				for (int iDup = 0; iDup < iDupToKhai; iDup++)
				{
					#region -dataSource Phu soThue

					// Reset per section so one section's table nodes never leak into the next
					// section's envelope.
					ndungCTu = "";

					strNodeNameAliasToKhai = "Root/" + arrTokhai[iDup].Name;

					if (strNodeNameAliasToKhai != "")
					{
						XmlNode nodeDataToKhai = _xmlDataFormatToKhai.SelectSingleNode(strNodeNameAliasToKhai);
						if (nodeDataToKhai != null)
							strheaderKHBS = nodeDataToKhai.OuterXml;
					}
					strNodeNameAliasToKhai = "Root/" + arrTokhai[iDup].Name + "/S";

					if (strNodeNameAliasToKhai != "")
						listNodeTable = _xmlDataFormatToKhai.SelectNodes(strNodeNameAliasToKhai);

					#endregion -dataSource Phu soThue

					// A section with no S nodes produces no XML, no database entry, no objectPDF
					// and no page.
					if (listNodeTable.Count > 0)
					{
						sFilToKhai = arrTokhai[iDup].XMLFile;
						strFileNameHtml = arrTokhai[iDup].HTMLFile;
						strFileHeader = arrTokhai[iDup].HeaderFileHTML;
						strFileFooter = arrTokhai[iDup].FooterFileHTML;
						int itypeDoc = arrTokhai[iDup].isPhuLuc;
						// iCounter is the 1-based position of the current S node within its layout
						// group. intRow selects the group in the parallel layout arrays and starts
						// at group 0 for every section.
						iCounter = 1;
						intRow = 0;

						// Group layout: FieldName holds '|'-separated names. strRow (from
						// TotalColumn) is used as the number of cells in one table row. strColumn
						// (from TotalGroup) is the number of S nodes in the group before the next
						// group starts. ColumnNumberCount lists the row offsets that are summed.
						strFieldType = arrTokhai[iDup].FieldType[intRow];
						strFieldNameGroup = arrTokhai[iDup].FieldName[intRow];
						strFieldNameTotal = arrTokhai[iDup].FieldNameTotal[intRow];
						strFieldNameTotalGroup = arrTokhai[iDup].FieldNameTotalGroup[intRow];
						strRow = arrTokhai[iDup].TotalColumn[intRow];
						strColumn = arrTokhai[iDup].TotalGroup[intRow];
						strFieldSum = arrTokhai[iDup].ColumnNumberCount[intRow];

						string[] strFieldSumArr = strFieldSum.Split('|');
						string[] strTitleArr = strFieldNameGroup.Split('|');
						string[] strTitleColumnTotal = strFieldNameTotalGroup.Split('|');
						string[] strTotalNameArr = strFieldNameTotal.Split('|');
						// Running section-wide totals keyed by each TK_FieldNameTotal name,
						// starting at 0 and growing as doubles across all groups and nodes.
						// SortedList keeps the keys sorted, which fixes the order in which they
						// are later appended as fields. A repeated name would make Add throw.
						SortedList slSttTK = new SortedList();
						string[] strTK_FieldNameTotal = arrTokhai[iDup].TK_FieldNameTotal.Split('|');
						for (int iDem = 0; iDem < strTK_FieldNameTotal.Length; iDem++)
						{
							slSttTK.Add(strTK_FieldNameTotal[iDem].ToString(), 0);
						}
						// isPhuLuc 0 takes the main-form path below; any other value takes the
						// appendix path further down.
						if (itypeDoc == 0)
						{
							#region --Tạo file XML--
							// Lay File ten to khai tren CSDL
							SetNameInFileDatabaseXML(idParent, arrTokhai[iDup].NameFileDatabase, arrTokhai[iDup].XMLFile.Replace(StartupPath, ""), arrTokhai[iDup].HTMLFile.Replace(StartupPath, ""), arrTokhai[iDup].XMLFile.Replace(sPathFolderXML, "").Substring(1), arrTokhai[iDup].typePrint.ToString(), arrTokhai[iDup].SendType);
							oXmlDatabase.Load(sPathDatabase);

							intStt = 0;
							// Per-column sums for the current group, one slot per
							// ColumnNumberCount entry. They are only reset when the next group
							// starts, so they add up over every table node of the group.
							long[] arrSum = new long[strFieldSumArr.Length];
							foreach (XmlNode nodeTemp in listNodeTable)
							{
								List<DataRowNode> arrDataRow = new List<DataRowNode>();
								// xuLy for the group picks the handling. Zero means the group's S
								// nodes together form one field-list row; anything else means each
								// node is a table of several rows.
								intArrResult = arrTokhai[iDup].xuLy[intRow];
								// Once the current group has consumed its strColumn nodes, the
								// next layout group is loaded and iCounter restarts at 1. For
								// example, with TotalGroup {2, 1}, nodes 1 and 2 belong to group 0
								// and node 3 starts group 1. After the last group nothing changes,
								// and iCounter keeps rising past strColumn.
								if (iCounter > strColumn)
								{
									// gan Gid cho cac nhom dong khac trong TK
									if (intRow + 1 < arrTokhai[iDup].FieldName.Length)
									{
										intRow = intRow + 1;
										strFieldType = arrTokhai[iDup].FieldType[intRow];
										strFieldNameGroup = arrTokhai[iDup].FieldName[intRow];
										strFieldNameTotal = arrTokhai[iDup].FieldNameTotal[intRow];
										strFieldNameTotalGroup = arrTokhai[iDup].FieldNameTotalGroup[intRow];
										strRow = arrTokhai[iDup].TotalColumn[intRow];
										strColumn = arrTokhai[iDup].TotalGroup[intRow];
										strFieldSum = arrTokhai[iDup].ColumnNumberCount[intRow];
										strFieldSumArr = strFieldSum.Split('|');
										arrSum = new long[strFieldSumArr.Length];
										strTitleArr = strFieldNameGroup.Split('|');
										strTitleColumnTotal = strFieldNameTotalGroup.Split('|');
										strTotalNameArr = strFieldNameTotal.Split('|');
										iCounter = 1;
										intArrResult = arrTokhai[iDup].xuLy[intRow];
										intStt = 0;

									}
								}
								// The group's node texts are joined with '|' in node order. A row
								// is emitted only when iCounter reaches strColumn, or on every
								// node when strColumn is 0.
								if (intArrResult == 0)
								{
									strFieldName = strFieldNameGroup;
									if (intStt == 0)
									{
										strValue = nodeTemp.InnerText;
									}
									else
										strValue = strValue + "|" + nodeTemp.InnerText;
									intStt = intStt + 1;

									// On the second node of a two-node group for type "01", the
									// name maLyDoGiaHanNQ13 is renamed to maLyDoGiaHan, and three
									// cells are appended from the trailing '~' cells: "x" or
									// empty, then a label when the code is "01", then a label when
									// it is "02". sKy is compared with a substring test on the
									// literal list.
									if (iCounter == strColumn & strColumn == 2)
									{
										if ("042012,052012,062012".Contains(sKy) && sTypeTK == "01")
										{
											strFieldName = strFieldName.Replace("maLyDoGiaHanNQ13", "maLyDoGiaHan");
											string[] arrValue = strValue.Split('~');
											strValue = strValue + "~" + (arrValue[arrValue.Length - 2] == "x" ? "x" : "");
											strValue = strValue + "~" + (arrValue[arrValue.Length - 1] == "01" ? "DN vừa và nhỏ" : "");
											strValue = strValue + "~" + (arrValue[arrValue.Length - 1] == "02" ? "DN có nhiều lao động" : "");
										}
                                        else if (sTypeTK == "01")
                                        {
                                            strFieldName = strFieldName.Replace("maLyDoGiaHanNQ13", "maLyDoGiaHan");
                                            string[] arrValue = strValue.Split('~');
                                            strValue = strValue + "~" + (arrValue[arrValue.Length - 3] == "x" ? "x" : "");
                                            strValue = strValue + "~" + (arrValue[arrValue.Length - 2] == "01" ? "DN vừa và nhỏ" : "");
                                            strValue = strValue + "~" + (arrValue[arrValue.Length - 2] == "02" ? "DN có nhiều lao động" : "");
                                            switch (arrValue[arrValue.Length - 2])
                                            {
                                                case "01":
                                                    strValue += "~[x] DN vừa và nhỏ"; break;
                                                case "02":
                                                    strValue += "~[x] DN có nhiều lao động"; break;
                                                case "03":
                                                    strValue += "~[x] Doanh nghiệp đầu tư – kinh doanh (bán, cho thuê, cho thuê mua) nhà ở"; break;
                                                case "99":
                                                    strValue += "~[x] Lý do khác"; break;
                                                default:
                                                    strValue += "~"; break;
                                            }
                                        }
									}
									// On the last node of any group with more than one node, types
									// "11" and "12" append one "[x]" label cell chosen by the
									// final cell's code, or an empty cell for an unknown code.
									if (iCounter == strColumn & strColumn != 1)
									{
										if (sTypeTK == "11" || sTypeTK=="12")
										{
											string[] arrValue = strValue.Split('~');
											switch (arrValue[arrValue.Length - 1])
											{
												case "01":
													strValue += "~[x] DN vừa và nhỏ"; break;
												case "02":
													strValue += "~[x] DN có nhiều lao động"; break;
												case "03":
													strValue += "~[x] Doanh nghiệp đầu tư – kinh doanh (bán, cho thuê, cho thuê mua) nhà ở"; break;
												case "99":
													strValue += "~[x] Lý do khác"; break;
												default:
													strValue += "~"; break;
											}
										}
									}

									// Nothing is emitted for an empty value. iCounter is advanced
									// here because the continue skips the increment at the end of
									// the loop, and without it group tracking would stall.
									if (strValue.Length == 0)
									{
										iCounter = iCounter + 1;
										continue;
									}

									// Remove khoang trang thua trong cac chuoi so
									strValue = XMLData(strValue.Replace("~", "|"));
									strValue = RemoveSpaceInNumberList(strValue, strFieldType);

									// Names and values pair by index. The first value is kept
									// apart from the per-name rules below, and the loop rebuilds
									// strValue from it. Values past the last name are dropped:
									// names "a|b" with values "1|2|3" give "1|2".
									string[] splitFieldName = strFieldName.Split('|');
									string[] splitFieldValue = strValue.Split('|');
									if (sTypeTK == "01" && splitFieldName[0] == "ct21")
									{
										// For type "01", ct21 maps "0" to empty and "1" to "X".
										splitFieldValue[0] = splitFieldValue[0] == "0" ? "" : splitFieldValue[0];
										splitFieldValue[0] = splitFieldValue[0] == "1" ? "X" : splitFieldValue[0];
									}

									strValue = splitFieldValue[0];

									for (int j = 1; j < splitFieldValue.Length; j++)
									{
										if (j < splitFieldName.Length)
										{
											// Checkbox columns: "1", "X" or "x" become "X". For
											// type "17" any other value becomes empty; for "81"
											// other values are left as they are.
											if (sTypeTK == "17")
											{
												if (splitFieldName[j] == "dnghiepCDoi")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "X";
													}
													else
													{
														splitFieldValue[j] = "";
													}
												}
											}
											if (sTypeTK == "81")
											{
												if (splitFieldName[j] == "thang")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "X";
														
													}
												}
												if (splitFieldName[j] == "khongPSinh")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "X";
													}
												}
											}
											// For types "06" and "90", a checked kyKKhaiText
											// prints the blank template. Any other value prints
											// the filled one, using sKy characters 0–1 and 2–5, so
											// sKy needs at least six characters here. lanPSinhText
											// is filled only when the date splits into three or
											// more '/' parts.
											if (sTypeTK == "06")
											{
												if (splitFieldName[j] == "kyKKhaiText")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "[] Tháng ... năm ";
													}
													else
													{
														splitFieldValue[j] = "[X] Tháng " + sKy.Substring(0, 2) + " năm " + sKy.Substring(2, 4);
													}
												}
												if (splitFieldName[j] == "lanPSinhText")
												{
													string[] tmp = splitFieldValue[j].Split('/');
													if (tmp.Length > 2)
													{
														splitFieldValue[j] = "[X] Lần phát sinh, ngày " + tmp[0] + " tháng " + tmp[1] + " năm " + tmp[2];

													}
													else
													{
														splitFieldValue[j] = "[] Lần phát sinh, ngày ... tháng ... năm ";
													}

												}
											}
											if (sTypeTK == "90")
											{
												if (splitFieldName[j] == "kyKKhaiText")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "[] Tháng ... năm ";
													}
													else
													{
														splitFieldValue[j] = "[X] Tháng " + sKy.Substring(0, 2) + " năm " + sKy.Substring(2, 4);
													}
												}
												if (splitFieldName[j] == "lanPSinhText")
												{
													string[] tmp = splitFieldValue[j].Split('/');
													if (tmp.Length > 2)
													{
														splitFieldValue[j] = "[X] Lần phát sinh, ngày " + tmp[0] + " tháng " + tmp[1] + " năm " + tmp[2];

													}
													else
													{
														splitFieldValue[j] = "[] Lần phát sinh, ngày ... tháng ... năm ";
													}

												}
											}
											// Type "73" with a date: two names are put at the
											// front of the shared name list with two empty values.
											// The lists are then rebuilt: lanPhatSinhText gets the
											// day, month and year text (the date needs three '/'
											// parts), kieuKy becomes "D" and kyKKhai takes the raw
											// date. Values past the last name are dropped.
											if (splitFieldName[j] == "ngayPsinh" & sTypeTK == "73")
											{
												if (splitFieldValue[j] != "")
												{
													sFieldNameChungTK = "lanPhatSinhQuyText|lanPhatSinhText|" + sFieldNameChungTK;
													sFieldValueChungTK = "||" + sFieldValueChungTK;

													string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
													string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');

													sFieldValueChungTK = "";
													for (int k = 0; k < strFieldValueChungTKArr.Length; k++)
													{
														if (strFieldNameChungTKArr[k] == "lanPhatSinhText")
														{
															string[] strDate = splitFieldValue[j].Split('/');
															strFieldValueChungTKArr[k] = "[X] Từng lần phát sinh: ngày " + strDate[0] + " tháng "
																												+ strDate[1] + " năm " + strDate[2];
														}
														if (strFieldNameChungTKArr[k] == "kieuKy")
														{
															strFieldValueChungTKArr[k] = "D";
														}
														if (k < strFieldNameChungTKArr.Length)
														{
															if (strFieldNameChungTKArr[k] == "kyKKhai")
															{
																strFieldValueChungTKArr[k] = splitFieldValue[j];
															}
															if (k == 0)
															{
																sFieldValueChungTK = strFieldValueChungTKArr[k];
															}
															else
															{
																sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
															}
														}
													}
												}
											}

											// Type "98" or "92" on section S01 turns these
											// checkbox fields into "X" or empty.
											if ((sTypeTK == "98" || sTypeTK == "92") && arrTokhai[iDup].Name == "S01")
											{
												if (splitFieldName[j] == "ct01"
													|| splitFieldName[j] == "ct02"
													|| splitFieldName[j] == "ct03"
													|| splitFieldName[j] == "donViUQuyen"
													|| splitFieldName[j] == "daiLyThue"
													|| splitFieldName[j] == "dlThue"
													|| splitFieldName[j] == "dvUQ")
												{
													if (splitFieldValue[j] == "1" || splitFieldValue[j] == "X" || splitFieldValue[j] == "x")
													{
														splitFieldValue[j] = "X";
													}
													else
													{
														splitFieldValue[j] = "";
													}
												}
											}

											// chinhThuc "1" becomes "X" and anything else becomes
											// empty. When it is not "X": types "42" and "43" show
											// the message, remove the files under idParent, set
											// errorText and return without writing pages. Other
											// types mark the entry "B" and, only once, put
											// koThayDoiSoThuePNop at the front with the text of
											// !bCheckSite ("True" when no SKHBS data was found).
											if (splitFieldName[j] == "chinhThuc")
											{
												splitFieldValue[j] = splitFieldValue[j] == "1" ? "X" : "";
												if (splitFieldValue[j] != "X")
												{
													if (sTypeTK == "42" | sTypeTK == "43")
													{
														string strErr = "ETAX hiện chưa hỗ trợ nhập tờ khai " + arrTokhai[iDup].NameFileDatabase + " bổ sung từ HTKK (dạng pdf).";
														if (!isUseForWeb)
															TVANClientXmlDBUtility.MsgBox(strErr);
														RemoveFile(idParent);
														errorText = strErr;
														return;
                                                    }
                                                    SetLoaiTKFileDatabaseXML(idParent, "B");
													if (!sFieldNameChungTK.Contains("koThayDoiSoThuePNop"))
													{
														sFieldNameChungTK = "koThayDoiSoThuePNop|" + sFieldNameChungTK;
														sFieldValueChungTK = (!bCheckSite).ToString() + "|" + sFieldValueChungTK;
													}
												}

											}
											// A "0" becomes empty, so the lookup key for type "05"
											// is "05_", whose text is empty.
											if (sTypeTK == "05" && splitFieldName[j] == "nganhNgheKD")
											{
												splitFieldValue[j] = splitFieldValue[j] == "0" ? "" : splitFieldValue[j];
											}
											if (splitFieldName[j] == "soLan")
											{
												strSoLan = splitFieldValue[j];
											}

											// Type "66" tests the first field name rather than the
											// current one and copies the first value into kyKKhai.
											// Because of this it runs for every non-empty value in
											// the row.
											if (sTypeTK == "66" && splitFieldName[0] == "ngayHDonCHong")
											{
												if (splitFieldValue[j] != "")
												{
													string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
													string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');

													sFieldValueChungTK = strFieldValueChungTKArr[0];
													for (int k = 1; k < strFieldValueChungTKArr.Length; k++)
													{
														if (k < strFieldNameChungTKArr.Length)
														{
															if (strFieldNameChungTKArr[k] == "kyKKhai")
															{
																strFieldValueChungTKArr[k] = splitFieldValue[0];
															}
															sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
														}
													}

												}
											}

											// For type "67", a non-empty ngayHDonCHong replaces
											// kyKKhai in the shared list. The first shared value
											// is kept as it is, and values past the last name are
											// dropped.
											if (sTypeTK == "67" && splitFieldName[j] == "ngayHDonCHong")
											{
												if (splitFieldValue[j] != "")
												{
													string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
													string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');

													sFieldValueChungTK = strFieldValueChungTKArr[0];
													for (int k = 1; k < strFieldValueChungTKArr.Length; k++)
													{
														if (k < strFieldNameChungTKArr.Length)
														{
															if (strFieldNameChungTKArr[k] == "kyKKhai")
															{
																strFieldValueChungTKArr[k] = splitFieldValue[j];
															}
															sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
														}
													}

												}
											}
											// long.Parse needs plain integer text; anything else
											// throws to the catch below. The amount is spelled out
											// by DocTienBangChu with the " đồng" suffix into
											// tthueNopNSNNBChu.
											if (sTypeTK == "70" && splitFieldName[j] == "congTthueNopNSNN")
											{
												if (splitFieldValue[j] != "")
												{
													long temp = long.Parse(splitFieldValue[j]);
													string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
													string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');

													sFieldValueChungTK = strFieldValueChungTKArr[0];
													for (int k = 1; k < strFieldValueChungTKArr.Length; k++)
													{
														if (k < strFieldNameChungTKArr.Length)
														{
															if (strFieldNameChungTKArr[k] == "tthueNopNSNNBChu")
															{
																strFieldValueChungTKArr[k] = DocTienBangChu(temp, " đồng");
															}
															sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
														}
													}

												}
											}
											// For any type, a non-empty ngayPhatSinh sets the
											// first shared value to "D" and copies the date into
											// kyKKhai.
											if (splitFieldName[j] == "ngayPhatSinh")
											{
												if (splitFieldValue[j] != "")
												{
													string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
													string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');
													sFieldValueChungTK = "D";
													for (int k = 1; k < strFieldValueChungTKArr.Length; k++)
													{
														if (k < strFieldNameChungTKArr.Length)
														{
															if (strFieldNameChungTKArr[k] == "kyKKhai")
															{
																strFieldValueChungTKArr[k] = splitFieldValue[j];
															}
															sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
														}
													}
												}
											}
											// Kept for types "98" and "92" so that the appendix
											// path can rebuild its fixed field list from them.
											if (sTypeTK == "98" || sTypeTK == "92")
											{
												if (splitFieldName[j] == "ct01")
												{
													strTrungBay_NhuongQuyen_KyQuyet_NotGuarantteTitle = splitFieldValue[j];
												}
												if (splitFieldName[j] == "ct02")
												{
													strTrungBay_NhuongQuyen_KyQuyet_GuarantteTitle = splitFieldValue[j];
												}

												if (splitFieldName[j] == "ct03")
												{
													strTrungBay_NhuongQuyen_KyQuyet_DepositTitle = splitFieldValue[j];
												}
												if (splitFieldName[j] == "chinhThuc")
												{
													sChinhThuc = splitFieldValue[j];
												}
												if (splitFieldName[j] == "soLan")
												{
													strSoLan = splitFieldValue[j];
												}
											}
											if (splitFieldName[j] == "giaHan")
											{
												strGiaHan = splitFieldValue[j];
											}

											// The code is looked up with a leading "0", so a value
											// of "1" is looked up as "01".
											if (splitFieldName[j] == "maLyDoGiaHan")
											{
												if (splitFieldValue[j] != "")
													strGiaHanText = DanhMucGhiChuHoaDon["0" + splitFieldValue[j]].ToString();
												else
													strGiaHanText = splitFieldValue[j];
											}
											// Kept for the ngayKyText, ngayKy and nguoiKy fields
											// of the envelope.
											if (splitFieldName[j] == "ngayKy")
											{
												strNgayKy = splitFieldValue[j];
											}
											else if (splitFieldName[j] == "nguoiKy")
											{
												strNguoiKy = splitFieldValue[j];
											}
											// lay tiet muc
											if (splitFieldName[j] == "nganhNgheKD")
											{
												// A missing key makes the SortedList indexer return
												// null, which leaves strHachToanTietMuc as it was.
												if (sTypeTK == "73")
													splitFieldValue[j] = "1053";
												if (listToKhaiPL[sTypeTK + "_" + splitFieldValue[j]] != null)
													strHachToanTietMuc = listToKhaiPL[sTypeTK + "_" + splitFieldValue[j]].ToString();

											}
											strValue = strValue + "|" + splitFieldValue[j];
										}
									}

									// At the group's last node, type-specific fields are put at
									// the front. Type "07" adds the parent-unit keys. Type "09"
									// adds two empty time fields, but only in group 0. Type "81"
									// adds the spelled-out tongThuePNop, which must parse as a
									// long.
									if (iCounter == strColumn || strColumn == 0)// To khai thu
									{
										if (sTypeTK == "07")
										{
											strFieldName = "tenDviChuQuan|mstDviChuQuan|" + strFieldName;

											strValue = Key_TenDVChuQuan + "|" + Key_MaDVChuQuan + "|" + strValue;
										}
										if (sTypeTK == "09" && intRow == 0)
										{
											strFieldName = "gioBLaiCHong|phutBLaiCHong|" + strFieldName;
											strValue = "||" + strValue;
										}
										if (sTypeTK == "81")
										{
											string TongSoTienBangChu = string.Empty;
											string[] strFieldNameChungTKArr = strFieldName.Split('|');
											string[] strFieldValueChungTKArr = strValue.Split('|');
											for (int k = 0; k < strFieldNameChungTKArr.Length; k++)
											{
												if (strFieldNameChungTKArr[k] == "tongThuePNop")
												{
													TongSoTienBangChu = DocTienBangChu(
													long.Parse(strFieldValueChungTKArr[k]), " đồng");
												}
											}
											strFieldName = "tongPNopBangChu|" + strFieldName;
											strValue = TongSoTienBangChu + "|" + strValue;
										}

										// For these types, a non-empty dvUQ or donViUQuyen brings
										// in the parent-unit name and code, and a non-empty dlThue
										// or daiLyThue brings in the agent name and code.
										// Otherwise they stay empty. If a name appears twice in
										// the row, the later one decides.
										if (sTypeTK == "99" || sTypeTK == "98" || sTypeTK == "24" || sTypeTK == "92")
										{
											string strDVUyQuyenTenReplace = string.Empty;
											string strDVUyQuyenMaReplace = string.Empty;
											string strDaiLyThueTenReplace = string.Empty;
											string strDaiLyThueMaReplace = string.Empty;
											string[] strFieldNameChungTKArr = strFieldName.Split('|');
											string[] strFieldValueChungTKArr = strValue.Split('|');
											for (int k = 0; k < strFieldNameChungTKArr.Length; k++)
											{
												if (strFieldNameChungTKArr[k] == "dvUQ" || strFieldNameChungTKArr[k] == "donViUQuyen")
												{
													if (strFieldValueChungTKArr[k] != "")
													{
														strDVUyQuyenTenReplace = Key_TenDVChuQuan;
														strDVUyQuyenMaReplace = Key_MaDVChuQuan;
													}
													else
													{
														strDVUyQuyenTenReplace = "";
														strDVUyQuyenMaReplace = "";
													}
												}
												if (strFieldNameChungTKArr[k] == "dlThue" || strFieldNameChungTKArr[k] == "daiLyThue")
												{
													if (strFieldValueChungTKArr[k] != "")
													{
														strDaiLyThueTenReplace = Key_TenDaiLy;
														strDaiLyThueMaReplace = Key_MADaiLy;
													}
													else
													{
														strDaiLyThueTenReplace = "";
														strDaiLyThueMaReplace = "";
													}
												}
											}
											if (sTypeTK == "98" || sTypeTK == "24" || sTypeTK == "92")
											{
												strFieldName = "tenDVCQuan|mstDVCQuan|tenDLyThue|mstDLyThue|" + strFieldName;
												strValue = strDVUyQuyenTenReplace + "|" + strDVUyQuyenMaReplace + "|" + strDaiLyThueTenReplace + "|" + strDaiLyThueMaReplace + "|" + strValue;
											}
											// Type "99" puts fixed ct01…ct10 values ("", "", "X",
											// "1", "", "", "") in front of the four unit fields.
											// It then rereads ct01, ct02, ct03, chinhThuc and
											// soLan from the combined row, where a later duplicate
											// name overrides the fixed value. strValue is rebuilt
											// with one value per name.
											if (sTypeTK == "99")
											{
												strFieldName = "ct01|ct02|ct03|ct05|ct08|ct09|ct10|tenDVCQuan|mstDVCQuan|tenDLyThue|mstDLyThue|" + strFieldName;
												strValue = "||X|1||||" + strDVUyQuyenTenReplace + "|" + strDVUyQuyenMaReplace + "|" + strDaiLyThueTenReplace + "|" + strDaiLyThueMaReplace + "|" + strValue;
												string[] tmpFieldName = strFieldName.Split('|');
												string[] tmpFieldValue = strValue.Split('|');

												for (int k = 0; k < tmpFieldName.Length; k++)
												{
													if (tmpFieldName[k] == "ct01")
													{
														strTrungBay_NhuongQuyen_KyQuyet_NotGuarantteTitle = tmpFieldValue[k];
													}
													if (tmpFieldName[k] == "ct02")
													{
														strTrungBay_NhuongQuyen_KyQuyet_GuarantteTitle = tmpFieldValue[k];
													}

													if (tmpFieldName[k] == "ct03")
													{
														strTrungBay_NhuongQuyen_KyQuyet_DepositTitle = tmpFieldValue[k];
													}
													if (tmpFieldName[k] == "chinhThuc")
													{
														sChinhThuc = tmpFieldValue[k];
													}
													if (tmpFieldName[k] == "soLan")
													{
														strSoLan = tmpFieldValue[k];
													}
													if (k == 0)
													{
														strValue = tmpFieldValue[k];
													}
													else
													{
														strValue = strValue + "|" + tmpFieldValue[k];
													}
												}
											}
										}
									}
									if (sTypeTK == "19")
									{
										strValue += "||";
									}
									// Type "23": isQuy must come before kyKKhaiText and
									// lanPSinhText in the field list, since those two read the
									// isQuy value found so far. A checked isQuy prints the quarter
									// from sKy character 1 and the year from characters 2–5.
									if (sTypeTK == "23")
									{
										string[] arrValue = strValue.Split('|');
										string[] arrField = strFieldName.Split('|');
										ChuanHoaChuoiValue(ref arrValue, arrTokhai[iDup].CotCanTinh[intRow], strRow);
										string isQuy = string.Empty;
										for (int k = 0; k < arrValue.Length; k++)
										{
											if (arrField[k] == "isQuy")
											{
												isQuy = arrValue[k];
											}
											if (arrField[k] == "kyKKhaiText")
											{
												if (isQuy == "1" || isQuy == "X" || isQuy == "x")
												{
													arrValue[k] = "[X] Quý " + sKy.Substring(1, 1) + " năm " + sKy.Substring(2, 4);
												}
												else
												{
													arrValue[k] = "[] Quý ... năm ";
												}
											}
											if (arrField[k] == "lanPSinhText")
											{
												if (isQuy == "1" || isQuy == "X" || isQuy == "x")
												{
													arrValue[k] = "[ ]";
												}
												else
												{
													arrValue[k] = "[X]";
												}
											}
											if (k == 0)
											{
												strValue = arrValue[k];
											}
											else
											{
												strValue = strValue + "|" + arrValue[k];
											}
										}
									}
									// On type "96" section S03, maTNguyen takes the value of the
									// ct21 seen before it in the row, so ct21 must come first.
									if (sTypeTK == "96" && arrTokhai[iDup].Name == "S03")
									{
										string[] arrValue = strValue.Split('|');
										string[] arrField = strFieldName.Split('|');
										ChuanHoaChuoiValue(ref arrValue, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucKhoangSan);
										string strCTieu21 = string.Empty;
										for (int k = 0; k < arrValue.Length; k++)
										{
											if (arrField[k] == "ct21")
											{
												strCTieu21 = arrValue[k];
											}
											if (arrField[k] == "maTNguyen")
											{
												arrValue[k] = strCTieu21;
											}
											if (k == 0)
											{
												strValue = arrValue[k];
											}
											else
											{
												strValue = strValue + "|" + arrValue[k];
											}
										}
									}
									// arrDataRow is created afresh for each node, so on this path
									// it holds only the current row.
									DataRowNode objDataRow = new DataRowNode();
									objDataRow.FieldName = strFieldName;
									objDataRow.FieldValue = strValue;
									arrDataRow.Add(objDataRow);

									// TableID is indexed by group and node position. The value
									// list follows the four fixed names, then the shared values,
									// then strhachToanKHBS and strSoLan.
									if (iCounter == strColumn || strColumn == 0)
									{
										string sXMLRow = "";
										for (int j = 0; j < arrDataRow.Count; j++)
										{
											sXMLRow = sXMLRow == "" ? createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue) : sXMLRow + " " + createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue);
										}
										string strContentTableFormat = createNodeTable(sXMLRow, arrTokhai[iDup].TableID[intRow, iCounter]);

										ndungCTu = ndungCTu + strContentTableFormat;

										strFieldNameLast = "<FieldName>hachToanTieuMucText|giaHanText|lyDoGiaHanText|ngayKyText|" + sFieldNameChungTK + "</FieldName>";
										strFieldValueLast = "<FieldValue>" + strHachToanTietMuc + "|" + strGiaHan + "|" + strGiaHanText + "|" + strNgayKy + "|" + sFieldValueChungTK + "|" + strhachToanKHBS + "|" + strSoLan + "</FieldValue>";
										_xml = createXMLData(
																strFieldNameLast + strFieldValueLast,
																ndungCTu,
																sheaderToKhai + strheaderKHBS);
									}
								}
								else // Cac bang tinh tien
								{
									// Table path: each '~' cell is one grid cell. Split always
									// returns at least one element, so any node with no '~' is
									// skipped. The continue also skips the iCounter increment, so
									// such a node does not count toward the group.
									strFieldName = "";

									strValue = nodeTemp.InnerText;
									// Tach dong
									string[] arrTable = strValue.Split('~');
									if (arrTable.Length == 1 && strTitleArr.Length > 0)
									{
										continue;
									}

									// Only nodes within the group's TotalGroup count are
									// normalized. The lookup list passed to ChuanHoaChuoiValue
									// depends on the type and section Name.
									if (iCounter <= arrTokhai[iDup].TotalGroup[intRow])
									{
										if (sTypeTK == "05" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucHangHoaTTDB);
										else if ((sTypeTK == "87" || sTypeTK == "77") && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucKhoangSanTAIN, true);
										else if (sTypeTK == "06" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucKhoangSanTAIN1, true);
										else if (sTypeTK == "86" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucKhoangSan, true);
										else if (sTypeTK == "71" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucNhom_NNKD);
										else if ((sTypeTK == "67" || sTypeTK == "91") && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucGhiChuHoaDon);
										else if (sTypeTK == "66" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucLyDoChayHongHD);
										else if (sTypeTK == "90" && arrTokhai[iDup].Name == "S01")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucThue_BVMT);
										else
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow);
									}
									// Lay ra so dong trong nhom
									int iRowInGr = strRow == 0 ? 0 : arrTable.Length / strRow;
									// The row count is cells / strRow with integer division, so 23
									// cells with strRow 5 give 4 rows and the last 3 cells are
									// ignored; strRow 0 gives no rows. [idRowTotal, idRowTotal1)
									// is the current row's cell window and moves forward by strRow
									// for each row.
									int idRowTotal = 0, idRowTotal1 = strRow;
									string[] tmpTK_ColumnNumberCount = arrTokhai[iDup].TK_ColumnNumberCount.Split('|');
									string[] tmpTK_FieldNameTotal = arrTokhai[iDup].TK_FieldNameTotal.Split('|');
									// Section totals: for row i and each non-empty offset in
									// TK_ColumnNumberCount, cell i*strRow+offset (spaces removed,
									// empty read as 0) is added to the slSttTK entry at the same
									// position. With strRow 4 and offset 2, row 1 reads cell 6.
									// For type "06" section S01 the total is rounded after each
									// addition.
									if (iCounter <= arrTokhai[iDup].TotalGroup[intRow])
									{
										for (int i = 0; i < iRowInGr; i++)
										{
											for (int j = 0; j < tmpTK_ColumnNumberCount.Length; j++)
											{
												if (tmpTK_ColumnNumberCount[j] != "")
												{
													string strSum = arrTable[i * strRow + Int32.Parse(tmpTK_ColumnNumberCount[j].ToString())].ToString().Replace(" ", "");
													double _currentTongtoKhai = double.Parse(slSttTK[tmpTK_FieldNameTotal[j]].ToString());
													slSttTK[tmpTK_FieldNameTotal[j]] = _currentTongtoKhai + double.Parse(strSum == "" ? "0" : strSum);
													if(sTypeTK == "06" && arrTokhai[iDup].Name == "S01")
													{
														slSttTK[tmpTK_FieldNameTotal[j]] = Math.Round((Double)slSttTK[tmpTK_FieldNameTotal[j]]);
													}
												}
											}
										}
									}

									// Tao dong
									for (int i = 1; i < iRowInGr + 1; i++)
									{
										// With tinhdong 0, names get the row number as a suffix:
										// titles "a|b" on row 2 give "a_2|b_2". Type "14" puts
										// maBLai_i first. Types "10" and "07" put maLoaiBLai_i
										// first. Type "13" adds maLoaiBLai_i after the last name.
										// Type "09" puts maLoaiBLai_i first and adds ghiChuText_i
										// after the last name.
										strFieldName = "";
										// gan ten truong
										if (arrTokhai[iDup].tinhdong[intRow] == 0) // Hieu chinh lai ten truong ung voi so dong
										{
											if (sTypeTK == "14")
											{
												for (int j = 0; j < strTitleArr.Length + 1; j++)
												{
													if (j == 0)
														strFieldName = strFieldName == "" ? "maBLai_" + i : strFieldName + "|maBLai_" + i;
													else
														strFieldName = strFieldName == "" ? strTitleArr[j - 1] + "_" + i : strFieldName + "|" + strTitleArr[j - 1] + "_" + i;

												}
											}
                                            else if (sTypeTK == "10" || sTypeTK == "07")
											{
												for (int j = 0; j < strTitleArr.Length + 1; j++)
												{
                                                    if (j == 0)
                                                        strFieldName = strFieldName == "" ? "maLoaiBLai_" + i : strFieldName + "|maLoaiBLai_" + i;
                                                    else
                                                        strFieldName = strFieldName == "" ? strTitleArr[j - 1] + "_" + i : strFieldName + "|" + strTitleArr[j - 1] + "_" + i;
												}
											}
											else if (sTypeTK == "13")
											{
												for (int j = 0; j < strTitleArr.Length; j++)
												{
													if (j == strTitleArr.Length - 1)
													{
														strFieldName = strFieldName == "" ? strTitleArr[j] + "_" + i : strFieldName + "|" + strTitleArr[j] + "_" + i + "|maLoaiBLai_" + i;
													}
													else
														strFieldName = strFieldName == "" ? strTitleArr[j] + "_" + i : strFieldName + "|" + strTitleArr[j] + "_" + i;
												}
											}
											else if (sTypeTK == "09")
											{
												for (int j = 0; j < strTitleArr.Length + 1; j++)
												{
                                                    if (j == 0)
                                                        strFieldName = strFieldName == "" ? "maLoaiBLai_" + i : strFieldName + "|maLoaiBLai_" + i;
													else if (j == strTitleArr.Length)
													{
														strFieldName = strFieldName == "" ? strTitleArr[j - 1] + "_" + i : strFieldName + "|" + strTitleArr[j - 1] + "_" + i + "|ghiChuText_" + i;
													}
													else
														strFieldName = strFieldName == "" ? strTitleArr[j - 1] + "_" + i : strFieldName + "|" + strTitleArr[j - 1] + "_" + i;
												}
											}
											else
											{
												for (int j = 0; j < strTitleArr.Length; j++)
												{
													strFieldName = strFieldName == "" ? strTitleArr[j] + "_" + i : strFieldName + "|" + strTitleArr[j] + "_" + i;
												}
											}
										}
										else
										{
											for (int j = 0; j < strTitleArr.Length; j++)
											{
												strFieldName = strFieldName == "" ? strTitleArr[j] : strFieldName + "|" + strTitleArr[j];
											}
										}
										strTmp = "";
										// Fieldvalue

										if (sTypeTK == "14")
										{
											// Types "14", "10" and "07" read one step past the
											// window. The first value is the first five characters
											// of the row's second cell, then cells
											// idRowTotal..idRowTotal1-1 follow in order. With
											// strRow 3 on row 1, that is a prefix of cell 1
											// followed by cells 0, 1 and 2. The second cell needs
											// at least five characters.
											for (int j = idRowTotal; j < idRowTotal1 + 1; j++)
											{
												if (j == idRowTotal)
												{
													strTmp = arrTable[j + 1].Substring(0, 5);
												}
												else
												{
													strTmp = strTmp + "|" + arrTable[j - 1];
												}
											}
                                        }
                                        else if (sTypeTK == "10" || sTypeTK == "07")
										{
											for (int j = idRowTotal; j < idRowTotal1 + 1; j++)
											{
                                                if (j == idRowTotal)
                                                {
                                                    strTmp = arrTable[j + 1].Substring(0, 5);
                                                }
                                                else
                                                {
                                                    strTmp = strTmp + "|" + arrTable[j - 1];
                                                }
											}
										}
										else if (sTypeTK == "13")
										{
											// Type "13" joins the row's cells and, on the last
											// cell, also adds the first five characters of the
											// cell five places earlier, which goes with the
											// trailing maLoaiBLai_i name.
											for (int j = idRowTotal; j < idRowTotal1; j++)
											{
												if (j == idRowTotal)
												{
													strTmp = arrTable[j];
												}
												else if (j == idRowTotal1 - 1)
												{
													strTmp = strTmp + "|" + arrTable[j] + "|" + arrTable[j - 5].Substring(0, 5);
												}
												else
												{
													strTmp = strTmp + "|" + arrTable[j];
												}
											}
										}
										else if (sTypeTK == "09")
										{

											// Type "09" builds the row like type "14". On the step
											// past the window it adds the last cell and a note
											// that depends on whether that cell is "02", which
											// goes with ghiChuText_i.
											for (int j = idRowTotal; j < idRowTotal1 + 1; j++)
											{
												if (j == idRowTotal)
												{
													strTmp = arrTable[j + 1].Substring(0, 5);
												}
												else if (j == idRowTotal1)
												{
													string strGhiChuText = string.Empty;
													if (arrTable[j - 1] == "02")
													{
														strGhiChuText = "Đã sử dụng";
													}
													else
													{
														strGhiChuText = "Chưa sử dụng";
													}
													strTmp = strTmp + "|" + arrTable[j - 1] + "|" + strGhiChuText;
												}
												else
												{
													strTmp = strTmp + "|" + arrTable[j - 1];
												}
											}
										}
										else
										{

											for (int j = idRowTotal; j < idRowTotal1; j++)
											{
												if (j == idRowTotal)
												{
													strTmp = arrTable[j];
												}
												else
												{
													strTmp = strTmp + "|" + arrTable[j];
												}
											}
										}
										// Group sums: the offsets count from the row start.
										// long.Parse needs integer text, so a decimal cell throws
										// to the catch.
										for (int j = 0; j < strFieldSumArr.Length; j++)
										{
											if (strFieldSumArr[j] != "")
											{
												// lay gia tri cong don cua row
												string strSum = arrTable[Int32.Parse(strFieldSumArr[j].ToString()) + idRowTotal].ToString().Replace(" ", "");
												arrSum[j] = arrSum[j] + (long.Parse(strSum == "" ? "0" : strSum)); // Cong don theo row
											}
										}

										// The totals are added to the row's own names and values.
										// Each FieldNameTotalGroup entry equal to iCounter takes
										// the next arrSum slot: "1|1|0" on node 1 adds two totals
										// from slots 0 and 1. On the group's last node, the "0"
										// entries take the slots again starting from 0.
										if (i == iRowInGr)// tao hang tong
										{
											int iSumID = 0, dem = 0;
											// Lay ra gia tri tong cua nhom
											for (int j = 0; j < strTitleColumnTotal.Length; j++)
											{
												if (strTitleColumnTotal[j] == iCounter.ToString())
												{
													strFieldName = strFieldName + "|" + strTotalNameArr[j];
													strTmp = strTmp + "|" + arrSum[iSumID].ToString().Replace(".", ",");
													iSumID = iSumID + 1;
												}
											}
											// Lay ra gia tri tong cua tat ca cac nhom
											if (strColumn == iCounter)
											{
												// cong nhom 1
												dem = 0;
												for (int j = 0; j < strTitleColumnTotal.Length; j++)
												{
													if (strTitleColumnTotal[j] == "0")
													{
														strFieldName = strFieldName + "|" + strTotalNameArr[j];
														strTmp = strTmp + "|" + arrSum[dem].ToString().Replace(".", ",");
														dem = dem + 1;
													}
												}
												// Only in the table whose group index equals
												// TK_LastTableIndex are all section-wide totals
												// added, in sorted key order.
												if (intRow == arrTokhai[iDup].TK_LastTableIndex)
												{
													// them tong to khai
													for (int j = 0; j < slSttTK.Count; j++)
													{
														strFieldName = strFieldName + "|" + slSttTK.GetKey(j).ToString();
														strTmp = strTmp + "|" + slSttTK.GetByIndex(j).ToString().Replace(".", ",");
														// For types "86" and "87", the tongPhiPhaiNopTrongKy
														// or tong_ct8 total is spelled out into the shared
														// tongTienBangChu value. That total's text must
														// parse as a long.
														if (sTypeTK == "86" | sTypeTK == "87")
														{
															if (slSttTK.GetKey(j).ToString() == "tongPhiPhaiNopTrongKy"
																|| slSttTK.GetKey(j).ToString() == "tong_ct8")
															{
																string[] strFieldNameChungTKArr = sFieldNameChungTK.Split('|');
																string[] strFieldValueChungTKArr = sFieldValueChungTK.Split('|');
																sFieldValueChungTK = "";
																for (int k = 0; k < strFieldValueChungTKArr.Length; k++)
																{
																	if (strFieldNameChungTKArr[k] == "tongTienBangChu")
																	{
																		strFieldValueChungTKArr[k]
																		= DocTienBangChu(
																		long.Parse(slSttTK.GetByIndex(j).ToString()), " đồng");
																	}
																	if (k == 0)
																	{
																		sFieldValueChungTK = strFieldValueChungTKArr[k];
																	}
																	else
																	{
																		sFieldValueChungTK = sFieldValueChungTK + "|" + strFieldValueChungTKArr[k];
																	}
																}
															}
														}
													}
												}

											}
										}

										// Moves the window to the next row's cells.
										idRowTotal = idRowTotal1;
										idRowTotal1 = idRowTotal1 + strRow;
										DataRowNode objDataRow = new DataRowNode(); // Luu hang trong to khai
										objDataRow.FieldName = strFieldName;

										strTmp = RemoveSpaceInNumberList(strTmp, strFieldType);

										objDataRow.FieldValue = strTmp;
										arrDataRow.Add(objDataRow);
									}
									// xuat ra node table
									string sXMLRow = "";
									if (arrDataRow.Count > 0)
									{
										for (int j = 0; j < arrDataRow.Count; j++)
										{
											sXMLRow = sXMLRow == "" ? createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue) : sXMLRow + " " + createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue);
										}

										string strContentTableFormat = createNodeTable(sXMLRow, arrTokhai[iDup].TableID[intRow, iCounter]);

										ndungCTu = ndungCTu + strContentTableFormat;
									}
									// This envelope adds only ngayKyText in front of the shared
									// names. strhachToanKHBS follows the shared values.
									strFieldNameLast = "<FieldName>ngayKyText|" + sFieldNameChungTK + "</FieldName>";
									strFieldValueLast = "<FieldValue>" + strNgayKy + "|" + sFieldValueChungTK + "|" + strhachToanKHBS + "</FieldValue>";
									_xml = createXMLData(
															strFieldNameLast + strFieldValueLast,
															ndungCTu,
															sheaderToKhai + strheaderKHBS);
								}
								// Counts the node toward the current group. It is only reached by
								// nodes that were not skipped above.
								iCounter++;
							}
							// Type "08": after all nodes, the third S node's text ('~' turned into
							// '|') becomes a nguoiKy|ngayKy row in a new Table under
							// Envelope/DataToPDF/Fields/ToKhai/Tables of the latest envelope. This
							// needs at least three S nodes, and that path must exist in _xml.
							if (sTypeTK == "08")
							{
								string strtmp = listNodeTable[2].InnerText;
								strFieldName = "nguoiKy|ngayKy";
								strTmp = strtmp.Replace("~", "|");

								XmlNode nodeTables = _xml.SelectSingleNode("Envelope/DataToPDF/Fields/ToKhai/Tables");
								XmlElement elementTable = _xml.CreateElement("Table");
								System.Text.StringBuilder strTemp1 = new System.Text.StringBuilder();
								strTemp1.Append("<Row>");
								strTemp1.Append("<FieldName>");
								strTemp1.Append(strFieldName);
								strTemp1.Append("</FieldName>");
								strTemp1.Append("<FieldValue>");
								// SecurityElement.Escape replaces &, <, >, quotes and apostrophes,
								// because the value is set through InnerXml.
								strTemp1.Append(System.Security.SecurityElement.Escape(strTmp));
								strTemp1.Append("</FieldValue>");
								strTemp1.Append("</Row>");
								elementTable.InnerXml = strTemp1.ToString();
								nodeTables.AppendChild(elementTable);
							}
							#endregion -- Tao file XML

						}
						else
						{
							#region --Xử lý Phụ lục--
							// Appendix: its XML name, print type and HTML file name are appended
							// to the dbFile lists. The HTML path must contain a backslash, or
							// LastIndexOf returns -1 and Substring throws.
							dbFile.listItem = dbFile.listItem + arrTokhai[iDup].XMLFile.Replace(sPathFolderXML, "").Substring(1);
							dbFile.listTypeIn = dbFile.listTypeIn + arrTokhai[iDup].typePrint.ToString();
							dbFile.listItemHTM = dbFile.listItemHTM + arrTokhai[iDup].HTMLFile.Substring(arrTokhai[iDup].HTMLFile.LastIndexOf("\\")).Replace("\\", "");
							intStt = 0;
							// Collects one Section per node; it is used only when the section is
							// FileType 1.
							string strExcelBody = "<Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Body>";
							foreach (XmlNode nodeTemp in listNodeTable)
							{
								List<DataRowNode> arrDataRow = new List<DataRowNode>();
								string[] arrTable;
								intArrResult = arrTokhai[iDup].xuLy[intRow];
								// Same group advance as the main path. On this path the per-node
								// arrSumPL is used instead of arrSum.
								if (iCounter > strColumn)
								{
									if (intRow + 1 < arrTokhai[iDup].FieldName.Length)
									{
										intRow = intRow + 1;
										strFieldType = arrTokhai[iDup].FieldType[intRow];
										strFieldNameGroup = arrTokhai[iDup].FieldName[intRow];
										strFieldNameTotal = arrTokhai[iDup].FieldNameTotal[intRow];
										strFieldNameTotalGroup = arrTokhai[iDup].FieldNameTotalGroup[intRow];
										strRow = arrTokhai[iDup].TotalColumn[intRow];
										strColumn = arrTokhai[iDup].TotalGroup[intRow];
										strFieldSum = arrTokhai[iDup].ColumnNumberCount[intRow];
										strFieldSumArr = strFieldSum.Split('|');
										strTitleArr = strFieldNameGroup.Split('|');
										strTitleColumnTotal = strFieldNameTotalGroup.Split('|');
										strTotalNameArr = strFieldNameTotal.Split('|');
										iCounter = 1;
										intArrResult = arrTokhai[iDup].xuLy[intRow];
										intStt = 0;
									}
								}
								// Unlike the main path, every node emits its own table at once,
								// using the group's names joined with the values gathered so far.
								if (intArrResult == 0)
								{
									if (intStt == 0)
									{
										strValue = nodeTemp.InnerText;
									}
									else
										strValue = strValue + "|" + nodeTemp.InnerText;
									intStt = intStt + 1;
									// For type "11" code "01" and type "12" code "02", the value
									// goes through InsertValue with '~', 15 and an empty string
									// before it is split.
									if (sTypeTK.Equals("11"))
									{
										if (arrTokhai[iDup].Code == "01")
										{
											strValue = InsertValue(strValue, '~', 15, "");
										}
									}
									else if (sTypeTK.Equals("12"))
									{
										if (arrTokhai[iDup].Code == "02")
										{
											strValue = InsertValue(strValue, '~', 15, "");
										}
									}
									arrTable = strValue.Split('~');
									strValue = strValue.Replace("~", "|");
									// Type "01" SKHBS: the normalized cells are rejoined
									// (Substring drops the leading '|'). The names ngayKeKhai and
									// ngayLap are added and both take the first cell. They are
									// appended to strFieldNameGroup itself, so they build up until
									// the group is reloaded.
									if (sTypeTK == "01" && arrTokhai[iDup].Name == "SKHBS")
									{
										ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										strValue = "";
										for (int k = 0; k < arrTable.Length; k++)
										{
											strValue = strValue + "|" + arrTable[k];
										}
										strValue = strValue.Substring(1);
										strFieldNameGroup += "|ngayKeKhai|ngayLap";
										strValue = strValue + "|" + arrTable[0] + "|" + arrTable[0];
									}
									// Type "19" S01-4: names with '_' at index 5 are summed into
									// six totals by the No_/Co_ and dNam/tNam/cNam parts. A
									// bracketed value counts as negative: "(150)" becomes "-150".
									// The totals are appended in that fixed order.
									if (sTypeTK == "19" && arrTokhai[iDup].Name == "S01-4")
									{
										strValue = RemoveSpaceInNumberList(strValue, strFieldType);
										arrTable = strValue.Split('|');
										string[] arrField = strFieldNameGroup.Split('|');
										double temp001 = 0, temp002 = 0, temp003 = 0, temp004 = 0, temp005 = 0, temp006 = 0;
										for (int k = 0; k < arrField.Length; k++)
										{
											int tpos = arrField[k].IndexOf("_");
											if (tpos == 5)
											{
												if (arrTable[k].Contains("("))
												{
													arrTable[k] = arrTable[k].Replace("(", "");
													arrTable[k] = arrTable[k].Replace(")", "");
													arrTable[k] = "-" + arrTable[k];
												}
												if (arrField[k].Contains("No_dNam"))
													temp001 = temp001 + double.Parse(arrTable[k]);
												if (arrField[k].Contains("Co_dNam"))
													temp002 = temp002 + double.Parse(arrTable[k]);
												if (arrField[k].Contains("No_tNam"))
													temp003 = temp003 + double.Parse(arrTable[k]);
												if (arrField[k].Contains("Co_tNam"))
													temp004 = temp004 + double.Parse(arrTable[k]);
												if (arrField[k].Contains("No_cNam"))
													temp005 = temp005 + double.Parse(arrTable[k]);
												if (arrField[k].Contains("Co_cNam"))
													temp006 = temp006 + double.Parse(arrTable[k]);
											}
										}
										strValue = strValue + "|" + temp001.ToString()
											+ "|" + temp002.ToString()
											+ "|" + temp003.ToString()
											+ "|" + temp004.ToString()
											+ "|" + temp005.ToString()
											+ "|" + temp006.ToString();
									}
									else
									{
										// Remove khoang trang thua
										strValue = RemoveSpaceInNumberList(strValue, strFieldType);
									}
									ndungCTu = ndungCTu + createNodeTable(createNodeRow(strFieldNameGroup, strValue), arrTokhai[iDup].TableID[intRow, iCounter]);
								}
								else
								{
									// Table path for appendices, with lookup lists chosen by type
									// and section Name.
									strFieldName = "";
									strValue = nodeTemp.InnerText;
									// Tach dong
									arrTable = strValue.Split('~');
									if (iCounter <= arrTokhai[iDup].TotalGroup[intRow])
									{
										if (sTypeTK == "94" && arrTokhai[iDup].Name == "S01-1")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "96" && arrTokhai[iDup].Name == "S03-1")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "01" && arrTokhai[iDup].Name == "S01-2-TD")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "11" && arrTokhai[iDup].Name == "S01-2")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "12" && arrTokhai[iDup].Name == "S01-2")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "05" && arrTokhai[iDup].Name == "S01-1")
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucHangHoaTTDB);
										else if ((sTypeTK == "01" && (arrTokhai[iDup].Name == "S01-5" || arrTokhai[iDup].Name == "S01-6"))
											|| (sTypeTK == "11" && arrTokhai[iDup].Name == "S01-1")
											|| (sTypeTK == "12" && arrTokhai[iDup].Name == "S01-1"))
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										else if (sTypeTK == "90" && arrTokhai[iDup].Name == "S01-1")
										{
											// Type "90" S01-1 copies every DanhMucThue_BVMT entry
											// into DanhMucCoQuanThue before normalizing, and cuts
											// the first cell at its first space, so "abc def"
											// becomes "abc".
											for (int k = 0; k < DanhMucThue_BVMT.Count; k++)
											{
												DanhMucCoQuanThue.Add(DanhMucThue_BVMT.GetKey(k), DanhMucThue_BVMT.GetByIndex(k));
											}
											if (arrTable[0].Trim().IndexOf(" ") > 0)
											{
												arrTable[0] = arrTable[0].Substring(0, arrTable[0].Trim().IndexOf(" "));
											}
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow, DanhMucCoQuanThue);
										}
										else
											ChuanHoaChuoiValue(ref arrTable, arrTokhai[iDup].CotCanTinh[intRow], strRow);
									}
									// Lay ra so dong trong nhom
									int iRowInGr = strRow == 0 ? 0 : arrTable.Length / strRow;
									int idRowTotal = 0, idRowTotal1 = strRow;
									// Unlike arrSum, these sums are reset for each node.
									double[] arrSumPL = new double[strFieldSumArr.Length];
									string[] tmpTK_ColumnNumberCount = arrTokhai[iDup].TK_ColumnNumberCount.Split('|');
									string[] tmpTK_FieldNameTotal = arrTokhai[iDup].TK_FieldNameTotal.Split('|');
									if (iCounter <= arrTokhai[iDup].TotalGroup[intRow])
									{
										for (int i = 0; i < iRowInGr; i++)
										{
											for (int j = 0; j < tmpTK_ColumnNumberCount.Length; j++)
											{
												if (tmpTK_ColumnNumberCount[j] != "")
												{
													string strSum = arrTable[i * strRow + Int32.Parse(tmpTK_ColumnNumberCount[j].ToString())].ToString().Replace(" ", "");
													double _currentTongtoKhai = double.Parse(slSttTK[tmpTK_FieldNameTotal[j]].ToString());
													slSttTK[tmpTK_FieldNameTotal[j]] = _currentTongtoKhai + double.Parse(strSum == "" ? "0" : strSum);
													if (sTypeTK == "06" && arrTokhai[iDup].Name == "S01")
													{
														slSttTK[tmpTK_FieldNameTotal[j]] = Math.Round((Double)slSttTK[tmpTK_FieldNameTotal[j]]);
													}
												}
											}
										}
									}
									// Row numbers for the two TNDN appendices start at 3 and rise
									// by one per row, giving the name sttPL05_3 with value 3, then
									// sttPL05_4 with value 4. They are added only when strColumn
									// is 1.
									int iSttPL = 3;
									// Type "01" S01-2-TD: any nhaMayThuyDien cell that is neither
									// empty nor "0" is replaced by Key_TenCuc. The index assumes
									// that a row holds exactly one cell per title.
									if (sTypeTK == "01" && arrTokhai[iDup].Name == "S01-2-TD")
									{
										for (int k = 0; k < iRowInGr; k++)
										{
											for (int m = 0; m < strTitleArr.Length; m++)
											{
												if (strTitleArr[m] == "nhaMayThuyDien")
												{
													string strNhaMay = arrTable[m + strTitleArr.Length * k];
													if (!(strNhaMay == "0" || strNhaMay == ""))
													{
														arrTable[m + strTitleArr.Length * k] = Key_TenCuc;
													}
												}
											}
										}
									}
									bool isPhuLucTNDN = arrTokhai[iDup].NameFileDatabase == "Phụ lục tờ khai thuế TNDN tạm tính (01A/TNDN)"
										|| arrTokhai[iDup].NameFileDatabase == "Phụ lục tờ khai thuế TNDN tạm tính (01B/TNDN)";
									for (int i = 1; i < iRowInGr + 1; i++)
									{
										// The cell merging below can shorten arrTable after
										// iRowInGr was computed. The row count is therefore
										// checked again against the current length, and the loop
										// stops once the rows run out.
										if (i == arrTable.Length / strRow + 1)
											break;
										strFieldName = "";
										// gan ten truong
										if (strColumn == 1)
										{
											if (isPhuLucTNDN)
											{
												strFieldName = "sttPL05_" + iSttPL.ToString();
											}
											if (arrTokhai[iDup].tinhdong[intRow] == 0)
											{
												for (int j = 0; j < strTitleArr.Length; j++)
												{
													strFieldName = strFieldName == "" ? strTitleArr[j] + "_" + i : strFieldName + "|" + strTitleArr[j] + "_" + i;
												}
											}
											else
											{
												for (int j = 0; j < strTitleArr.Length; j++)
												{
													strFieldName = strFieldName == "" ? strTitleArr[j] : strFieldName + "|" + strTitleArr[j];
												}
											}
										}
										else
										{
											for (int j = 0; j < strTitleArr.Length; j++)
											{
												if (arrTokhai[iDup].Name == "SKHBS")
													strFieldName = strFieldName == "" ? strTitleArr[j] + "_" + iCounter + "_" + i : strFieldName + "|" + strTitleArr[j] + "_" + iCounter + "_" + i;
												else
													strFieldName = strFieldName == "" ? strTitleArr[j] + "_G" + iCounter + "_" + i : strFieldName + "|" + strTitleArr[j] + "_G" + iCounter + "_" + i;
											}
										}
										strTmp = "";
										// Lay hang dau tien
										for (int j = idRowTotal; j < idRowTotal1; j++)
										{
											if (j == idRowTotal)
											{
												if (isPhuLucTNDN)
												{
													strTmp = iSttPL.ToString() + "|" + arrTable[j];
													iSttPL++;
												}
												else
													strTmp = arrTable[j];
											}
											else
											{
												strTmp = strTmp + "|" + arrTable[j];
											}
											// At the first sum column the next cell must parse as
											// a double once spaces and '%' are removed. If it does
											// not, the warning is shown once and the bad text is
											// joined onto the current cell and removed from the
											// array. For example, with cells b, "1x", 5 the result
											// is "b1x", 5, so every later cell moves one place to
											// the left.
											if (strFieldSumArr.Length > 0 && strFieldSumArr[0] != "" && j + 1 - idRowTotal == int.Parse(strFieldSumArr[0].ToString()))
											{
												double dTong = 0;
												string strSum = arrTable[j + 1].ToString().Replace(" ", "");
												if (strSum.Contains("%"))
												{
													strSum = strSum.Replace("%", "");
												}
												if (!double.TryParse(strSum, out dTong))
												{
													// Giá trị có ký tự đặc biệt
													if (!hasError)
													{
														errorText = "Dữ liệu kết xuất từ HTKK có chứa ký tự đặc biệt. Bạn cần kiểm tra lại dữ liệu của tờ khai sau khi nhập vào hệ thống.";
														if (!isUseForWeb)
															TVANClientXmlDBUtility.MsgBox(errorText);
														hasError = true;
													}
													// Nối giá trị lỗi vào cột trước
													strTmp += arrTable[j + 1];
													arrTable[j] = arrTable[j] + arrTable[j + 1];
													arrTable = RemoveItemFromArray(arrTable, j + 1);
												}
											}
										}
										// The offsets are read from the joined row, so they count
										// the row-number prefix when one is present. A '%' value
										// adds a hundredth: "12%" adds 0.12.
										for (int j = 0; j < strFieldSumArr.Length; j++)
										{
											if (strFieldSumArr[j] != "")
											{
												// lay gia tri cong don cua row
												string[] str3 = strTmp.Split('|');
												string strSum = str3[Int32.Parse(strFieldSumArr[j].ToString())].ToString().Replace(" ", "");
												if (strSum.Contains("%"))
												{
													strSum = strSum.Replace("%", "");
													arrSumPL[j] = arrSumPL[j] + double.Parse(strSum == "" ? "0" : strSum) / 100;
												}
												else
												{
													arrSumPL[j] = arrSumPL[j] + double.Parse(strSum == "" ? "0" : strSum);
												}
											}
										}

										// Group totals come from arrSumPL. On the group's last
										// node, the "0" totals are taken in order from the last S
										// node's cells rather than from computed sums.
										if (i == iRowInGr)// tao hang tong
										{
											int iSumID = 0;
											// Lay ra gia tri tong cua nhom
											for (int j = 0; j < strTitleColumnTotal.Length; j++)
											{
												if (strTitleColumnTotal[j] == iCounter.ToString())
												{
													strFieldName = strFieldName + "|" + strTotalNameArr[j];
													strTmp = strTmp + "|" + arrSumPL[iSumID].ToString();
													iSumID = iSumID + 1;
												}
											}
											// Lay ra gia tri tong cua tat ca cac nhom
											if (strColumn == iCounter)
											{
												strValue = listNodeTable[listNodeTable.Count - 1].InnerText;
												strValue = strValue.Replace("~", "|").Replace(" ", "");
												string[] arrLastRow = strValue.Split('|');
												int dem = 0;
												for (int j = 0; j < strTitleColumnTotal.Length; j++)
												{
													if (strTitleColumnTotal[j] == "0")
													{
														strFieldName = strFieldName + "|" + strTotalNameArr[j];
														strTmp = strTmp + "|" + arrLastRow[dem];
														dem = dem + 1;
													}
												}
												// For type "01", code "99" adds ct06_pluc_06_GTGT as
												// the sum of ct16_01_6_GTGT and ct19_pluc_06_GTGT
												// from the row; each of those values must parse as a
												// double. SKHBS instead adds tongThueSauDChinh with
												// 0.
												if (sTypeTK.Equals("01"))
												{
													if (arrTokhai[iDup].Code == "99")
													{
														string[] arrValue06 = strTmp.Split('|');
														string[] arrField06 = strFieldName.Split('|');
														double tong06 = 0;
														for (int k = 0; k < arrField06.Length; k++)
														{
															if (arrField06[k] == "ct16_01_6_GTGT" || arrField06[k] == "ct19_pluc_06_GTGT")
															{
																tong06 = tong06 + double.Parse(arrValue06[k]);
															}
															if (k == arrField06.Length - 1)
															{
																strFieldName += "|ct06_pluc_06_GTGT";
																strTmp = strTmp + "|" + tong06.ToString().Replace(".", ",");
															}
														}
													}
													else if (arrTokhai[iDup].Name == "SKHBS")
													{
														strTmp += "|0";
														strFieldName += "|tongThueSauDChinh";
													}
												}
												if (intRow == arrTokhai[iDup].TK_LastTableIndex)
												{
													// them tong to khai
													for (int j = 0; j < slSttTK.Count; j++)
													{
														strFieldName = strFieldName + "|" + slSttTK.GetKey(j).ToString();
														strTmp = strTmp + "|" + slSttTK.GetByIndex(j).ToString().Replace(".", ",");
													}
												}
											}
										}

										idRowTotal = idRowTotal1;
										idRowTotal1 = idRowTotal1 + strRow;
										DataRowNode objDataRow = new DataRowNode(); // Luu hang trong to khai
										objDataRow.FieldName = strFieldName;
										// FileType 1 rows are cleaned by the Excel variant of the
										// number-list cleanup.
										if (arrTokhai[iDup].FileType == 1)
										{
											strTmp = RemoveSpaceInNumberListExcel(strTmp, strFieldType);
										}
										else
										{
											strTmp = RemoveSpaceInNumberList(strTmp, strFieldType);
										}
										objDataRow.FieldValue = strTmp;
										arrDataRow.Add(objDataRow);
									}
									// xuat ra node table
									string sXMLRow = "";
									if (arrDataRow.Count > 0)
									{
										for (int j = 0; j < arrDataRow.Count; j++)
										{
											sXMLRow = sXMLRow == "" ? createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue) : sXMLRow + " " + createNodeRow(arrDataRow[j].FieldName, arrDataRow[j].FieldValue);
										}
										string strContentTableFormat = createNodeTable(sXMLRow, arrTokhai[iDup].TableID[intRow, iCounter]);
										ndungCTu = ndungCTu + strContentTableFormat;
									}
								}
								// Excel Section for this node. An empty ColumnNumberCount entry
								// sets the index array to null. Nodes past group 0's TotalGroup
								// are passed with one column and a "1" format flag per cell, so
								// three cells give "1|1|1".
								if (arrTokhai[iDup].FileType == 1)
								{
									string[] arrColumnCount = arrTokhai[iDup].ColumnNumberCount[intRow].Split('|');
									int[] arrColumnIndex = new int[arrColumnCount.Length];
									int iTotalColumn = arrTokhai[iDup].TotalColumn[intRow];
									for (int k = 0; k < arrColumnCount.Length; k++)
									{
										if (arrColumnCount[k].Length > 0)
										{
											arrColumnIndex[k] = int.Parse(arrColumnCount[k]);
										}
										else
										{
											arrColumnIndex = null;
										}
									}
									if (iCounter > arrTokhai[iDup].TotalGroup[0])
									{
										string strFormat = "";
										for (int k = 0; k < arrTable.Length; k++)
										{
											strFormat += "1|";
										}
										if (strFormat.Length > 0)
											strFormat = strFormat.Substring(0, strFormat.Length - 1);
										strExcelBody = strExcelBody + Environment.NewLine + "<Section>" + CreateCellsNode(arrTable, 1, strFormat) + "</Section>";
									}
									else
									{
										strExcelBody = strExcelBody + Environment.NewLine + "<Section>" + CreateCellsNode(arrTable, iTotalColumn, arrColumnIndex, strFieldType) + "</Section>";
									}
								}
								iCounter++;
							}
							strExcelBody += "</Body></Envelope>";
							if (arrTokhai[iDup].FileType == 1)
							{
								#region Mua Excel
								// Period and year come from sKy characters 0–1 and 2–5. For type
								// "05", a ngayPhatSinh longer than six characters replaces the
								// period.
								string strKy = sKy.Substring(0, 2);
								string strNam = sKy.Substring(2, 4);
								string sPsinh = string.Empty;
								string[] arrValue_Temp = strFieldValueToKhai.Split('|');
								string[] arrTag_Temp = strFieldNameToKhai.Split('|');
								string NgayKy = "";
								for (int i = 0; i < arrTag_Temp.Length; i++)
								{
									if (arrTag_Temp[i] == "ngayKy")
									{
										NgayKy = arrValue_Temp[i];
									}
									else if (arrTag_Temp[i] == "nguoiKy")
									{
										strNguoiKy = arrValue_Temp[i];
									}
									else if (arrTag_Temp[i] == "ngayPhatSinh")
									{
										sPsinh = arrValue_Temp[i];
									}
								}
								if (sTypeTK == "05" && sPsinh.Length > 6)
								{
									strKy = sPsinh;
								}

								ImportExcelToXmlDatabase(strExcelBody, arrTokhai[iDup].XMLFile, arrTokhai[iDup].HTMLFile, idParent,
								strKy, strNam, sMaSoThue, arrTokhai[iDup].NameFileDatabase,
								arrTokhai[iDup].typePrint.ToString(), stypeKhai, arrTokhai[iDup].Code, NgayKy, strNguoiKy);
								#endregion
							}
							else
							{
								// This first envelope is replaced a few lines below. Only the
								// first 38 characters of sheaderToKhai are used, so it must be at
								// least that long.
								strFieldNameLast = "<FieldName>" + sFieldNameChungTK + "</FieldName>";

								strFieldValueLast = "<FieldValue>" + sFieldValueChungTK + "|" + strhachToanKHBS + "</FieldValue>";

								_xml = createXMLData(
														strFieldNameLast + strFieldValueLast,
														ndungCTu,
														sheaderToKhai.Substring(0, 38) + strheaderKHBS);

							}
							// Year for namTK: a four-character sKy is used whole, six or seven
							// characters give characters 2–5, longer values give the last four.
							// Any other length leaves it empty.
							string strNamTK = "";
							if (sKy.Length == 4)
								strNamTK = sKy;
							if (sKy.Length >= 6 && sKy.Length <= 7)
								strNamTK = sKy.Substring(2, 4);
							if (sKy.Length > 7)
								strNamTK = sKy.Substring(sKy.Length - 4, 4);
							// The fixed names at the front decide the order in which the values
							// below must be given. The values then end with the shared values and
							// strhachToanKHBS.
							if (sTypeTK == "01" && arrTokhai[iDup].Name == "SKHBS")
							{
								strFieldNameLast = "<FieldName>ngayKyText|namTK|ngayKy|nguoiKy|" + sFieldNameChungTK + "</FieldName>";
								strFieldValueLast = "<FieldValue>" + strNgayKy + "|" + strNamTK + "|" + strNgayKy + "|" + strNguoiKy + "|" + sFieldValueChungTK + "|" + strhachToanKHBS + "</FieldValue>";
							}
							else if (sTypeTK == "98" || sTypeTK == "99" || sTypeTK == "92")
							{
								strFieldNameLast = "<FieldName>ct01|ct02|ct03|chinhThuc|soLan|ngayKyText|ngayKeKhai|namTK|ngayKy|nguoiKy|" + sFieldNameChungTK + "</FieldName>";
								strFieldValueLast = "<FieldValue>" + strTrungBay_NhuongQuyen_KyQuyet_NotGuarantteTitle
									+ "|" + strTrungBay_NhuongQuyen_KyQuyet_GuarantteTitle
									+ "|" + strTrungBay_NhuongQuyen_KyQuyet_DepositTitle
									+ "|" + sChinhThuc
									+ "|" + strSoLan
									+ "|" + strNgayKy
									+ "|" + strNgayKy
									+ "|" + strNamTK
									+ "|" + strNgayKy
									+ "|" + strNguoiKy
									+ "|" + sFieldValueChungTK
									+ "|" + strhachToanKHBS + "</FieldValue>";
							}
							else
							{
								strFieldNameLast = "<FieldName>ngayKyText|ngayKeKhai|namTK|ngayKy|nguoiKy|" + sFieldNameChungTK + "</FieldName>";
								strFieldValueLast = "<FieldValue>" + strNgayKy + "|" + strNgayKy + "|" + strNamTK + "|" + strNgayKy + "|" + strNguoiKy + "|" + sFieldValueChungTK + "|" + strhachToanKHBS + "</FieldValue>";
							}
							// This envelope is built even for FileType 1 sections, but only
							// FileType 0 sections are queued for pages.
							ndungCTu = XMLData(ndungCTu);
							_xml = createXMLData(
													strFieldNameLast + strFieldValueLast,
													ndungCTu,
													sheaderToKhai.Substring(0, 38) + strheaderKHBS);
							#endregion --Xử lý Phụ lục--
						}
						// Only FileType 0 sections are queued for pages. The strFieldName and
						// strValue saved from the first section are whatever its last processed
						// node left in them.
						if (arrTokhai[iDup].FileType == 0)
						{
							if (iDup == 0)
							{
								strFieldNameToKhai = strFieldName;
								strFieldValueToKhai = strValue;
							}

							objectPDF ojb = new objectPDF();
							ojb.ContentXML = _xml.InnerXml.ToString();
							ojb.PathFileXML = sFilToKhai;
							ojb.PathFileHeaderHTM = strFileHeader;
							ojb.PathFileFooterHTM = strFileFooter;
							ojb.PathFileHTML = strFileNameHtml;
							ojb.typePrint = arrTokhai[iDup].typePrint;
							ojb.Name = arrTokhai[iDup].NameFileDatabase;
							// For type "01" with sKy found in this list, the HTML template name
							// changes to its "_GH" variant.
							if ("042012,052012,062012".Contains(sKy) && sTypeTK == "01")
							{
								ojb.PathFileHTML = ojb.PathFileHTML.Replace("01_GTGT.htm", "01_GTGT_GH.htm");
							}
							objPDF.Add(ojb);
						}
					}

				}
				// Tao pdf
				if (objPDF.Count > 0)
				{
					// Page size is set before Open or NewPage, because iTextSharp applies it to
					// the next page started. Margins are left 36, right 36, top 60 and bottom 36
					// points.
					for (int iDup = 0; iDup < objPDF.Count; iDup++)
					{
						// Giay A4 dung hay ngang
						if (objPDF[iDup].typePrint == 0)
						{
							document.SetPageSize(iTextSharp.text.PageSize.A4);
						}
						else
						{
							document.SetPageSize(iTextSharp.text.PageSize.A4.Rotate());
						}
						document.SetMargins(36, 36, 60, 36);

						if (iDup > 0)
						{
							document.NewPage();
						}
						else
							document.Open();
						// Each section's XML is reloaded from its stored content and saved to
						// PathFileXML. AddFielDocPDF and CreateBarcode read it back from that
						// path.
						htmlCode = converPDF.getContentFileHTML(objPDF[iDup].PathFileHTML);
						_xml.LoadXml(objPDF[iDup].ContentXML);
						_xml.Save(objPDF[iDup].PathFileXML);
						strFileHeader = objPDF[iDup].PathFileHeaderHTM;
						strFileFooter = objPDF[iDup].PathFileFooterHTM;
						string img_HeaderDTTC = StartupPath + "\\HtmFile\\Header_DaiLy.htm";
						string img_HeaderDTTC800 = StartupPath + "\\HtmFile\\Header_DaiLy_800.htm";
						string img_Header800 = StartupPath + "\\HtmFile\\Header_800.htm";
						string img_HeaderDTTCTNDN = StartupPath + "\\HtmFile\\Header_DaiLy_TNDN.htm";
						string img_HeaderNTNN = StartupPath + "\\HtmFile\\Header_NTNN.htm";
						strcontentImg = converPDF.getContentFileHTML(strFileHeader);
						strFooteContentImg = converPDF.getContentFileHTML(strFileFooter);
                        // The section's footer HTML is joined into the template at the
                        // strFooterReplace placeholder.
                        htmlCode = converPDF.joinContentFileHTML(htmlCode, strFooteContentImg, strFooterReplace);

						// Only the first page gets the agent TNDN and NTNN headers. Portrait fills
						// the normal header and agent placeholders and blanks the 800 ones, and
						// landscape does the reverse. An empty Key_MADaiLy fills the agent
						// placeholders with empty text.
						if (iDup == 0)
						{
							string strcontentImg800 = converPDF.getContentFileHTML(img_Header800);
							string strcontentImgDaiLyTNDN = converPDF.getContentFileHTML(img_HeaderDTTCTNDN);
							htmlCode = converPDF.joinContentFileHTML(htmlCode,
								Key_MADaiLy != "" ? strcontentImgDaiLyTNDN : "", strHeaderDaiLyTNDNReplace);
							string strcontentImgNTNN = converPDF.getContentFileHTML(img_HeaderNTNN);
							htmlCode = converPDF.joinContentFileHTML(htmlCode, strcontentImgNTNN, strHeaderNTNNReplace);
							if (objPDF[iDup].typePrint == 0)
							{
								string strcontentImg1 = converPDF.getContentFileHTML(img_HeaderDTTC);

								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									Key_MADaiLy != "" ? strcontentImg1 : "", strHeaderDaiLyReplace);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									"", strHeaderDaiLy800Replace);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									strcontentImg, strHeaderReplace);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									"", strHeader800Replace);

							}
							else
							{
								string strcontentImg1 = converPDF.getContentFileHTML(img_HeaderDTTC800);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									Key_MADaiLy != "" ? strcontentImg1 : "", strHeaderDaiLy800Replace);

								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									"", strHeaderDaiLyReplace);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									strcontentImg800, strHeader800Replace);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									"", strHeaderReplace);

							}
						}
						else
						{
							// Later sections get their own header. Those whose name starts with
							// the shown text also get the agent header when Key_MADaiLy is set.
							htmlCode = converPDF.joinContentFileHTML(htmlCode,
								strcontentImg, strHeaderReplace);
							if (objPDF[iDup].Name.StartsWith("Giải trình khai bổ sung, điều chỉnh"))
							{
								string strcontentImg1 = converPDF.getContentFileHTML(img_HeaderDTTC);
								htmlCode = converPDF.joinContentFileHTML(htmlCode,
									Key_MADaiLy != "" ? strcontentImg1 : "", strHeaderDaiLyReplace);
							}
						}
						converPDF.AddFielDocPDF(document, writer,
							objPDF[iDup].PathFileXML,
							htmlCode);
						// The form's last page is ended first; the page argument is then the pages
						// written minus the barcodes already made, so each barcode is numbered against
						// the pages added since.
						document.NewPage();
						CreatePDF.clsCreatePDF.CreateBarcode(objPDF[iDup].PathFileXML, CreatePDF.clsCreatePDF.maxBarCodeLength, writer.PageNumber - 1 - barCodes.Count, ref barCodes);
					}
				}
			}
			catch (Exception ex)
			{
				// The full exception text goes into errorText. The error box appears only when
				// isUseForWeb is false, and the exception is rethrown with its stack trace intact.
				string errMsg = ex.ToString();
				if (!isUseForWeb)
					TVANClientXmlDBUtility.ErrorBox(ex, "Lỗi khi import tờ khai từ HTKK");
				errorText = errMsg;
				throw;
			}
			finally
			{
				// Runs on success, early return and exception alike.
				arrTokhaiImport = arrTokhai;
			}

		}

	}
}
