/*
 * Extends a DataTable so its rows can be rendered as an HTML table, printed, emailed, exported to
 * Word or Excel, and loaded from or saved back to SQL Server. The renderers read shared settings
 * objects: FormatProperties gives heading text, alignment and format strings per column,
 * StyleProperties gives CSS key/value maps, and PrintProperties gives the document, font and pen.
 * Print attaches pd_PrintPage to the print document. On the first page pd_PrintPage measures
 * column widths and row heights and caches them in columnWidths and rowHeights, and it uses
 * lastRowPrinted to resume on later pages. Fill must run before Update, since Fill builds the
 * adapter's update, delete and insert commands.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using System.Drawing;
using System.Drawing.Printing;
using System.Net.Mail;
using System.Web;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Data.SqlClient;
using ExtendedDataTableLibrary.Properties;

namespace ExtendedDataTableLibrary
{
	public class ExtendedDataTable : DataTable
	{
		/// <summary>
		/// Index of the last data row drawn on an earlier page; -1 means drawing starts at row 0.
		/// Print resets it, and pd_PrintPage moves it forward when a page runs out.
		/// </summary>
		private int lastRowPrinted = -1;
		/// <summary>
		/// Maps a column name to its drawn width in pixels. It is filled on the first page and
		/// reused on later ones, and an empty table means nothing has been measured yet.
		/// </summary>
		private Hashtable columnWidths = new Hashtable();
		/// <summary>
		/// Maps a row index to its drawn height, with key -1 holding the header height. An empty
		/// table means nothing has been measured yet.
		/// </summary>
		private Hashtable rowHeights = new Hashtable();
		private StyleProperties _StyleProperties = new StyleProperties();
		private FormatProperties _FormatProperties = new FormatProperties();
		private PrintProperties _PrintProperties = new PrintProperties();
		private MailProperties _MailProperties = new MailProperties();
		private DataProperties _DataProperties = new DataProperties();

		public ExtendedDataTable()
		{
		}
		/// <summary>
		/// Starts the table as a copy of dt's columns and rows.
		/// </summary>
		public ExtendedDataTable(DataTable dt)
		{
			ImportDataTable(dt);
		}

		#region Properties

		public StyleProperties StyleProperties
		{
			get { return _StyleProperties; }
		}

		public FormatProperties FormatProperties
		{
			get { return _FormatProperties; }
		}

		public PrintProperties PrintProperties
		{
			get { return _PrintProperties; }
		}

		public MailProperties MailProperties
		{
			get { return _MailProperties; }
		}

		public DataProperties DataProperties
		{
			get { return _DataProperties; }
		}

		#endregion

		/// <summary>
		/// Discards the current contents, then copies dt's column names, data types and row values.
		/// Other column settings, constraints and keys are not carried over.
		/// </summary>
		public void ImportDataTable(DataTable dt)
		{
			this.Columns.Clear();
			this.Rows.Clear();
			foreach (DataColumn dc in dt.Columns)
			{
				this.Columns.Add(dc.ColumnName, dc.DataType);
			}
			foreach (DataRow dr in dt.Rows)
			{
				this.Rows.Add(dr.ItemArray);
			}
		}

		#region Output Methods

		/// <summary>
		/// When ColumnNames is empty, every column is shown under its own HTML-encoded name.
		/// Otherwise only the columns listed in ColumnNames are shown, under the mapped text, which
		/// is appended without encoding. A RowSpecificStyle entry for a row index wins; otherwise
		/// even indexes (starting at 0) get RowStyle and odd ones AlternatingRowStyle. Any failure
		/// is rethrown wrapped, with the original as the inner exception.
		/// </summary>
		public string ToHTML()
		{
			try
			{
				// Counts the header cells written; it becomes the colspan of the "No Records" row.
				int cols = 0;
				StringBuilder html = new StringBuilder();
				html.Append("<table style=\"");
				html.Append(StyleProperties.TableStyle.Value);
				html.Append("\">");
				html.Append("<tr style=\"");
				html.Append(StyleProperties.HeaderStyle.Value);
				html.Append("\">");
				foreach (DataColumn dc in this.Columns)
				{
					if (FormatProperties.ColumnNames.Keys.Count == 0 || FormatProperties.ColumnNames.ContainsKey(dc.ColumnName))
					{
						html.Append("<td align=center>");
						if (FormatProperties.ColumnNames.Keys.Count == 0)
						{
							html.Append(HttpUtility.HtmlEncode(dc.ToString()));
						}
						else if (FormatProperties.ColumnNames.ContainsKey(dc.ColumnName))
						{
							html.Append(FormatProperties.ColumnNames[dc.ColumnName].ToString());
						}
						html.Append("</td>");
						cols++;
					}
				}
				html.Append("</tr>");
				if (this.Rows.Count > 0)
				{
					for (int i = 0; i < this.Rows.Count; i++)
					{
						html.Append("<tr style=\"");
						if (StyleProperties.RowSpecificStyle.ContainsKey(i))
						{
							html.Append(StyleProperties.RowSpecificStyle[i].Value);
						}
						else
						{
							if (i % 2 == 0)
							{
								html.Append(StyleProperties.RowStyle.Value);
							}
							else
							{
								html.Append(StyleProperties.AlternatingRowStyle.Value);
							}
						}
						html.Append("\">");
						foreach (DataColumn dc in this.Columns)
						{
							if (FormatProperties.ColumnNames.Keys.Count == 0 || FormatProperties.ColumnNames.ContainsKey(dc.ColumnName))
							{
								html.Append("<td");
								if (FormatProperties.ColumnAlignments.ContainsKey(dc.ColumnName))
								{
									html.Append(" align=");
									html.Append(FormatProperties.ColumnAlignments[dc.ColumnName].ToString());
								}
								html.Append(">");
								if (FormatProperties.ColumnFormats.ContainsKey(dc.ColumnName))
								{
									// The cell value is argument {0} of the column's format
									// string, so "{0:N2}" turns 1234.5 into "1,234.50" under an
									// en-US current culture. The result is then encoded.
									html.Append(HttpUtility.HtmlEncode(String.Format(FormatProperties.ColumnFormats[dc.ColumnName].ToString(), this.Rows[i][dc])));
								}
								else
								{
									html.Append(HttpUtility.HtmlEncode(this.Rows[i][dc].ToString()));
								}
								html.Append("</td>");
							}
						}
						html.Append("</tr>");
					}
				}
				else
				{
					// cols is 0 when ColumnNames lists no existing column, which gives colspan=0.
					html.Append("<tr><td colspan=" + cols.ToString() + ">No Records</td></tr>");
				}
				html.Append("</table>");
				return html.ToString();
			}
			catch (Exception e)
			{
				throw new Exception("Exception Occured While Generating HTML", e);
			}
		}

		/// <summary>
		/// Outside a web request (HttpContext.Current is null), sends the table to the printer
		/// through PrintProperties.PrintDocument. Inside a request, it replaces the response body
		/// with the HTML table plus a script that opens the browser's print dialog.
		/// </summary>
		public void Print()
		{
			if (HttpContext.Current == null)
			{
				PrintDocument pd = PrintProperties.PrintDocument;
				// Clearing the cached layout and page position makes each call measure afresh and
				// start at the first row.
				lastRowPrinted = -1;
				columnWidths.Clear();
				rowHeights.Clear();
				// Removing the handler before adding it keeps it attached once when Print is
				// called repeatedly on the same PrintDocument.
				pd.PrintPage -= new PrintPageEventHandler(pd_PrintPage);
				pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
				try
				{
					pd.Print();
				}
				catch (Exception e)
				{
					throw new Exception("Exception Occured While Printing", e);
				}
			}
			else
			{
				String html = this.ToHTML();
				html = html + "<script language='javascript'>window.print()</script>";
				HttpContext.Current.Response.Clear();
				HttpContext.Current.Response.Write(html);
			}
		}

		#region Internal Methods

		/// <summary>
		/// Turns a six-character hex string "rrggbb" (no '#') into a Color. Any other length, or a
		/// pair ConvertToInt cannot parse, gives black. Example: "FF8000" gives (255,128,0).
		/// </summary>
		private Color GetColor(String s)
		{
			if (s.Length == 6)
			{
				try
				{
					int r = ConvertToInt(s.Substring(0, 2));
					int g = ConvertToInt(s.Substring(2, 2));
					int b = ConvertToInt(s.Substring(4, 2));
					return Color.FromArgb(r, g, b);
				}
				catch (Exception)
				{
					return Color.Black;
				}
			}
			else
			{
				return Color.Black;
			}
			
		}
		/// <summary>
		/// Reads the first two characters as a hex pair: first digit times 16 plus the second.
		/// Letters a-f match in either case, and other characters go through Convert.ToInt32, which
		/// throws for non-digits. GetColor catches that. Example: "8A" gives 128 + 10 = 138.
		/// </summary>
		private int ConvertToInt(String s)
		{
			int i = 0;
			switch (s.Substring(0, 1).ToLower())
			{
				case "a": i = i + 160; break;
				case "b": i = i + 176; break;
				case "c": i = i + 192; break;
				case "d": i = i + 208; break;
				case "e": i = i + 224; break;
				case "f": i = i + 240; break;
				default : i = i + (16 * Convert.ToInt32(s.Substring(0,1))); break;
			}
			switch (s.Substring(1, 1).ToLower())
			{
				case "a": i = i + 10; break;
				case "b": i = i + 11; break;
				case "c": i = i + 12; break;
				case "d": i = i + 13; break;
				case "e": i = i + 14; break;
				case "f": i = i + 15; break;
				default : i = i + Convert.ToInt32(s.Substring(1,1)); break;
			}
			return i;
		}

		/// <summary>
		/// Draws one page. On the first page it measures and caches the layout. Every page redraws
		/// the header at the top, then draws the rows after lastRowPrinted. When the next row would
		/// pass bottomMargin, it records the last row drawn, sets HasMorePages and returns, so the
		/// print document raises this handler again.
		/// </summary>
		private void pd_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Rows may reach to 20 pixels above the bottom edge of PageBounds, not of the margin
			// bounds.
			int bottomMargin = e.PageBounds.Height - 20;
			// Each column's width is the widest of its heading and its cell texts, plus 5 pixels.
			if (columnWidths.Count == 0)
			{
				int tableWidth = 0;
				foreach (DataColumn dc in this.Columns)
				{
					string columnheading = "";
					// The Hashtable indexer returns null for a missing key, so unmapped columns
					// fall back to their own name.
					if (FormatProperties.ColumnNames[dc.ColumnName] == null)
					{
						columnheading = dc.ColumnName;
					}
					else
					{
						columnheading = FormatProperties.ColumnNames[dc.ColumnName].ToString();
					}
					int cWidth = Convert.ToInt32(e.Graphics.MeasureString(columnheading, PrintProperties.Font).Width);
					foreach (DataRow dr in this.Rows)
					{
						int textWidth = Convert.ToInt32(e.Graphics.MeasureString(dr[dc].ToString(), PrintProperties.Font).Width);
						if (textWidth > cWidth)
						{
							cWidth = textWidth;
						}
					}
					cWidth = cWidth + 5;
					columnWidths.Add(dc.ColumnName, cWidth);
					tableWidth = tableWidth + cWidth;
				}
				int pageWidth = e.PageBounds.Width - 20;
				decimal ratio = 1;
				// Scales every width down by the same ratio to fit pageWidth. Example: widths 300
				// and 500 on a 600-pixel page give a ratio of 0.75, so 225 and 375.
				if (tableWidth > pageWidth)
				{
					ratio = Convert.ToDecimal(pageWidth) / Convert.ToDecimal(tableWidth);
					Hashtable ht = new Hashtable();
					foreach (DictionaryEntry de in columnWidths)
					{
						// Flooring keeps the scaled sum at or under the page width.
						ht.Add(de.Key, Convert.ToInt32(Math.Floor(Convert.ToDecimal(de.Value) * ratio)));
					}
					columnWidths = ht;
				}
			}

			// A row's height is the tallest of its cells when their text wraps inside the column
			// widths. Key -1 then gets the tallest header cell.
			if (rowHeights.Count == 0)
			{
				foreach (DataRow dr in this.Rows)
				{
					int rHeight = 0;
					foreach (DataColumn dc in this.Columns)
					{
						int textHeight = Convert.ToInt32(e.Graphics.MeasureString(dr[dc].ToString(), PrintProperties.Font, Convert.ToInt32(columnWidths[dc.ColumnName])).Height);
						if (textHeight > rHeight)
						{
							rHeight = textHeight;
						}
					}
					// Keyed by position in Rows, the same index that lastRowPrinted and
					// RowSpecificStyle use.
					rowHeights.Add(Rows.IndexOf(dr), rHeight);
				}

				int cHeight = 0;
				foreach (DataColumn dc in this.Columns)
				{
					string columnheading = "";
					if (FormatProperties.ColumnNames[dc.ColumnName] == null)
					{
						columnheading = dc.ColumnName;
					}
					else
					{
						columnheading = FormatProperties.ColumnNames[dc.ColumnName].ToString();
					}
					int textHeight = Convert.ToInt32(e.Graphics.MeasureString(columnheading, PrintProperties.Font, Convert.ToInt32(columnWidths[dc.ColumnName])).Height);
					if (textHeight > cHeight)
					{
						cHeight = textHeight;
					}
				}
				rowHeights.Add(-1, cHeight);
			}

			// The header is drawn at y = 10 on every page. Each column's x is 10 plus the widths
			// of the columns to its left.
			foreach (DataColumn dc in this.Columns)
			{
				int x = 10;
				for (int i = this.Columns.IndexOf(dc) - 1; i >= 0; i--)
				{
					x = x + Convert.ToInt32(columnWidths[this.Columns[i].ColumnName]);
				}

				int y = 10;

				int width = Convert.ToInt32(columnWidths[dc.ColumnName]);

				int height = Convert.ToInt32(rowHeights[-1]);

				Rectangle rect = new Rectangle(x, y, width, height);
				// The inner rectangle is inset 1 pixel so the fill leaves the border visible.
				Rectangle recttext = new Rectangle(x + 1, y + 1, width - 2, height - 2);
				e.Graphics.DrawRectangle(PrintProperties.TableBorderPen, rect);

				String cbackground = "";
				// The header's CSS colors are reused with '#' stripped for GetColor. A missing key
				// leaves "", which GetColor turns into black.
				if (StyleProperties.HeaderStyle.ContainsKey("background-color"))
				{
					cbackground = StyleProperties.HeaderStyle["background-color"].Replace("#","");
				}

				String ccolor = "";
				if (StyleProperties.HeaderStyle.ContainsKey("color"))
				{
					ccolor = StyleProperties.HeaderStyle["color"].Replace("#", "");
				}

				e.Graphics.FillRectangle(new SolidBrush(GetColor(cbackground)), recttext);
				string columnheading = "";
				if (FormatProperties.ColumnNames[dc.ColumnName] == null)
				{
					columnheading = dc.ColumnName;
				}
				else
				{
					columnheading = FormatProperties.ColumnNames[dc.ColumnName].ToString();
				}
				e.Graphics.DrawString(columnheading, PrintProperties.Font, new SolidBrush(GetColor(ccolor)), recttext);
			}

			foreach (DataRow dr in this.Rows)
			{
				// Skips rows already drawn on earlier pages.
				if (Rows.IndexOf(dr) > lastRowPrinted)
				{
					foreach (DataColumn dc in this.Columns)
					{
						int x = 10;
						for (int i = this.Columns.IndexOf(dc) - 1; i >= 0; i--)
						{
							x = x + Convert.ToInt32(columnWidths[this.Columns[i].ColumnName]);
						}

						// y starts below the header and adds the heights of the rows drawn earlier
						// on this page. Example: header 20, lastRowPrinted 4, this row 7 gives y =
						// 10 + 20 + h6 + h5.
						int y = 10 + Convert.ToInt32(rowHeights[-1]);
						for (int i = Rows.IndexOf(dr) - 1; i > lastRowPrinted; i--)
						{
							y = y + Convert.ToInt32(rowHeights[i]);
						}

						int width = Convert.ToInt32(columnWidths[dc.ColumnName]);

						int height = Convert.ToInt32(rowHeights[Rows.IndexOf(dr)]);

						// The check runs on the row's first column, before any of its cells are
						// drawn. The previous row becomes lastRowPrinted, and this row starts the
						// next page.
						if (height + y > bottomMargin)
						{
							e.HasMorePages = true;
							lastRowPrinted = Rows.IndexOf(dr) - 1;
							return;
						}

						String rbackground = "";
						if (StyleProperties.RowStyle.ContainsKey("background-color"))
						{
							rbackground = StyleProperties.RowStyle["background-color"].Replace("#","");
						}

						String rcolor = "";
						if (StyleProperties.RowStyle.ContainsKey("color"))
						{
							rcolor = StyleProperties.RowStyle["color"].Replace("#","");
						}

						String arbackground = "";
						if (StyleProperties.AlternatingRowStyle.ContainsKey("background-color"))
						{
							arbackground = StyleProperties.AlternatingRowStyle["background-color"].Replace("#","");
						}

						String arcolor = "";
						if (StyleProperties.AlternatingRowStyle.ContainsKey("color"))
						{
							arcolor = StyleProperties.AlternatingRowStyle["color"].Replace("#","");
						}

						Rectangle rect = new Rectangle(x, y, width, height);
						Rectangle recttext = new Rectangle(x + 1, y + 1, width - 2, height - 2);
						// Colors follow the same precedence as ToHTML: a RowSpecificStyle entry
						// for this index, else RowStyle on even indexes and AlternatingRowStyle on
						// odd ones.
						if (StyleProperties.RowSpecificStyle.ContainsKey(Rows.IndexOf(dr)))
						{
							String srbackground = "";
							if (StyleProperties.RowSpecificStyle[Rows.IndexOf(dr)].ContainsKey("background-color"))
							{
								srbackground = StyleProperties.RowSpecificStyle[Rows.IndexOf(dr)]["background-color"].Replace("#", "");
							}
							String srcolor = "";
							if (StyleProperties.RowSpecificStyle[Rows.IndexOf(dr)].ContainsKey("color"))
							{
								srcolor = StyleProperties.RowSpecificStyle[Rows.IndexOf(dr)]["color"].Replace("#", "");
							}
							e.Graphics.DrawRectangle(PrintProperties.TableBorderPen, rect);
							e.Graphics.FillRectangle(new SolidBrush(GetColor(srbackground)), recttext);
							e.Graphics.DrawString(dr[dc].ToString(), PrintProperties.Font, new SolidBrush(GetColor(srcolor)), recttext);
						}
						else
						{
							if (Rows.IndexOf(dr) % 2 == 0)
							{
								e.Graphics.DrawRectangle(PrintProperties.TableBorderPen, rect);
								e.Graphics.FillRectangle(new SolidBrush(GetColor(rbackground)), recttext);
								e.Graphics.DrawString(dr[dc].ToString(), PrintProperties.Font, new SolidBrush(GetColor(rcolor)), recttext);
							}
							else
							{
								e.Graphics.DrawRectangle(PrintProperties.TableBorderPen, rect);
								e.Graphics.FillRectangle(new SolidBrush(GetColor(arbackground)), recttext);
								e.Graphics.DrawString(dr[dc].ToString(), PrintProperties.Font, new SolidBrush(GetColor(arcolor)), recttext);
							}
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Sends the ToHTML output as an HTML body through MailProperties.SmtpClient and wraps any
		/// send failure.
		/// </summary>
		public void SendMail(string from, string to, string subject)
		{
			MailMessage msg = new MailMessage(from, to, subject, ToHTML());
			msg.IsBodyHtml = true;
			try
			{
				MailProperties.SmtpClient.Send(msg);
			}
			catch (Exception e)
			{
				throw new Exception("Exception Occured While Sending Email", e);
			}
		}

		/// <summary>
		/// Opens a hidden Word instance and builds a table with a header row plus one row per data
		/// row. Every column is written: headings come from ColumnNames where mapped, else the
		/// column name, and each cell gets its value's ToString. It then saves to fileName and
		/// quits Word.
		/// </summary>
		public void ToWord(string fileName)
		{
			Word.Application application = new Word.Application();
			// The thread culture is en-US while Word is driven and is restored on both success and
			// failure.
			CultureInfo ci = Thread.CurrentThread.CurrentCulture;
			// Passing Missing.Value by ref leaves the optional COM arguments at their defaults.
			object missing = Missing.Value;
			object file = fileName;
			object falseValue = false;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				application.Visible = false;
				Word.Document document = application.Documents.Add(ref missing, ref falseValue, ref missing, ref falseValue);
				Word.Range rng = document.Range(0, 0);
				object AutoFitBehavior = Word.WdAutoFitBehavior.wdAutoFitContent;
				object DefaultTableBehavior = Word.WdDefaultTableBehavior.wdWord9TableBehavior;
				// Word cells are 1-based and row 1 is the header, so data row j goes to Word row j
				// + 2.
				Word.Table table = document.Tables.Add(rng, this.Rows.Count + 1, this.Columns.Count, ref DefaultTableBehavior, ref AutoFitBehavior);
				for (int i = 0; i < this.Columns.Count; i++)
				{
					if (FormatProperties.ColumnNames.ContainsKey(this.Columns[i].ColumnName))
					{
						table.Cell(1, i + 1).Range.Text = FormatProperties.ColumnNames[this.Columns[i].ColumnName].ToString();
					}
					else
					{
						table.Cell(1, i + 1).Range.Text = this.Columns[i].ColumnName;
					}
				}
				for (int j = 0; j < this.Rows.Count; j++)
				{
					for (int k = 0; k < this.Columns.Count; k++)
					{
						table.Cell(j + 2, k + 1).Range.Text = this.Rows[j][k].ToString();
					}
				}
				document.SaveAs(ref file, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
				application.Quit(ref falseValue, ref missing, ref missing);
				Thread.CurrentThread.CurrentCulture = ci;
			}
			catch (Exception e)
			{
				// Word is closed without saving before the error is rethrown.
				application.Quit(ref falseValue, ref missing, ref missing);
				Thread.CurrentThread.CurrentCulture = ci;
				throw new Exception("Exception Occured While Generating Word Document", e);
			}
		}

		/// <summary>
		/// Follows the same flow as ToWord for Excel: headings go in row 1 and cell text from row 2
		/// of the first worksheet. Columns are autofitted and the workbook is saved as
		/// xlOpenXMLWorkbook. Values are written as strings.
		/// </summary>
		public void ToExcel(string fileName)
		{
			Excel.Application excelApplication = new Excel.Application();
			CultureInfo ci = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				excelApplication.Visible = false;
				Excel.Workbook workbook = excelApplication.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
				Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets[1];
				// Empties the new sheet's rows and columns before writing.
				worksheet.Rows.Delete(false);
				worksheet.Columns.Delete(false);
				for (int i = 0; i < this.Columns.Count; i++)
				{
					if (FormatProperties.ColumnNames.ContainsKey(this.Columns[i].ColumnName))
					{
						worksheet.Cells[1, i + 1] = FormatProperties.ColumnNames[this.Columns[i].ColumnName].ToString();
					}
					else
					{
						worksheet.Cells[1, i + 1] = this.Columns[i].ColumnName;
					}
				}
				for (int j = 0; j < this.Rows.Count; j++)
				{
					for (int k = 0; k < this.Columns.Count; k++)
					{
						worksheet.Cells[j + 2, k + 1] = this.Rows[j][k].ToString();
					}
				}
				worksheet.Columns.AutoFit();
				workbook.SaveAs(fileName, Excel.XlFileFormat.xlOpenXMLWorkbook, null, null, null, null, Excel.XlSaveAsAccessMode.xlNoChange, null, null, null, null, null);
				excelApplication.Quit();
				Thread.CurrentThread.CurrentCulture = ci;
			}
			catch (Exception e)
			{
				excelApplication.Quit();
				Thread.CurrentThread.CurrentCulture = ci;
				throw new Exception("Exception Occured While Generating Excel Document", e);
			}
		}

		#endregion

		/// <summary>
		/// Wires Command and Connection into Adapter, and SqlCommandBuilder derives the update,
		/// delete and insert commands from that select command. The adapter then loads the query
		/// result into this table. The command text and connection must therefore be set on
		/// DataProperties first. Errors from building the commands are not wrapped.
		/// </summary>
		public void Fill()
		{
			DataProperties.Command.Connection = DataProperties.Connection;
			DataProperties.Adapter.SelectCommand = DataProperties.Command;
			DataProperties.Adapter.UpdateCommand = new SqlCommandBuilder(DataProperties.Adapter).GetUpdateCommand();
			DataProperties.Adapter.DeleteCommand = new SqlCommandBuilder(DataProperties.Adapter).GetDeleteCommand();
			DataProperties.Adapter.InsertCommand = new SqlCommandBuilder(DataProperties.Adapter).GetInsertCommand();
			try
			{
				DataProperties.Adapter.Fill(this);
			}
			catch (Exception e)
			{
				throw new Exception("Exception Occured While Filling DataTable", e);
			}
		}

		/// <summary>
		/// Sends added, changed and deleted rows back through the commands Fill created, wrapping
		/// any failure.
		/// </summary>
		public void Update()
		{
			try
			{
				DataProperties.Adapter.Update(this);
			}
			catch (Exception e)
			{
				throw new Exception("Exception Occured While Updating DataTable", e);
			}
		}
	}
}
