// Stand-in for Microsoft Excel (Microsoft.Office.Interop.Excel), a host program these machines lack.
// It holds only what ExtendedDataTable.ToExcel calls: a worksheet keeps its cells, and SaveAs writes them
// to the named file as plain text, one sheet row a line, cells separated by tabs.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlWBATemplate
	{
		xlWBATWorksheet = -4167
	}

	public enum XlFileFormat
	{
		xlOpenXMLWorkbook = 51
	}

	public enum XlSaveAsAccessMode
	{
		xlNoChange = 1
	}

	public class Application
	{
		private bool _Visible = true;
		private Workbooks _Workbooks = new Workbooks();

		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}

		public Workbooks Workbooks
		{
			get { return _Workbooks; }
		}

		public void Quit()
		{
		}
	}

	public class Workbooks
	{
		public Workbook Add(object Template)
		{
			return new Workbook();
		}
	}

	public class Workbook
	{
		private Hashtable _Worksheets = new Hashtable();

		public Workbook()
		{
			_Worksheets.Add(1, new Worksheet());
		}

		public Hashtable Worksheets
		{
			get { return _Worksheets; }
		}

		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
		{
			SortedDictionary<int, SortedDictionary<int, object>> cells = ((Worksheet)Worksheets[1]).Cells.Values;
			using (StreamWriter writer = new StreamWriter(Filename.ToString()))
			{
				foreach (SortedDictionary<int, object> row in cells.Values)
				{
					int columns = 0;
					foreach (int column in row.Keys)
					{
						columns = column;
					}
					string[] line = new string[columns];
					foreach (KeyValuePair<int, object> cell in row)
					{
						line[cell.Key - 1] = cell.Value.ToString();
					}
					writer.WriteLine(string.Join("\t", line));
				}
			}
		}
	}

	public class Worksheet
	{
		private Range _Cells = new Range();

		public Range Cells
		{
			get { return _Cells; }
		}

		public Range Rows
		{
			get { return _Cells; }
		}

		public Range Columns
		{
			get { return _Cells; }
		}
	}

	public class Range
	{
		private SortedDictionary<int, SortedDictionary<int, object>> _Values = new SortedDictionary<int, SortedDictionary<int, object>>();

		public SortedDictionary<int, SortedDictionary<int, object>> Values
		{
			get { return _Values; }
		}

		public object this[object RowIndex, object ColumnIndex]
		{
			set
			{
				if (!_Values.ContainsKey((int)RowIndex))
				{
					_Values.Add((int)RowIndex, new SortedDictionary<int, object>());
				}
				_Values[(int)RowIndex][(int)ColumnIndex] = value;
			}
		}

		/// <summary>
		/// Shift is ignored and every stored cell is cleared, because Cells, Rows and Columns all
		/// return one Range; Excel deletes just the cells of the range it is called on.
		/// </summary>
		public object Delete(object Shift)
		{
			_Values.Clear();
			return null;
		}

		/// <summary>
		/// No sizes change here, whereas Excel fits column widths or row heights to their contents.
		/// </summary>
		public object AutoFit()
		{
			return null;
		}
	}
}
