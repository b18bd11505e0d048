// Stand-in for Microsoft Word (Microsoft.Office.Interop.Word), a host program these machines lack.
// It holds only what ExtendedDataTable.ToWord calls: a document keeps its tables, and SaveAs writes them
// to the named file as plain text, one table row a line, cells separated by tabs.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
	public enum WdAutoFitBehavior
	{
		wdAutoFitContent = 1
	}

	public enum WdDefaultTableBehavior
	{
		wdWord9TableBehavior = 1
	}

	public class Application
	{
		private bool _Visible = true;
		private Documents _Documents = new Documents();

		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}

		public Documents Documents
		{
			get { return _Documents; }
		}

		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
		}
	}

	public class Documents
	{
		public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
		{
			return new Document();
		}
	}

	public class Document
	{
		private Tables _Tables = new Tables();

		public Tables Tables
		{
			get { return _Tables; }
		}

		/// <summary>
		/// Start and End are ignored and a new empty Range is returned, unlike Word, which returns
		/// the span between those character positions.
		/// </summary>
		public Range Range(int Start, int End)
		{
			return new Range();
		}

		public void SaveAs(ref object FileName, ref object Option2, ref object Option3, ref object Option4, ref object Option5, ref object Option6, ref object Option7, ref object Option8, ref object Option9, ref object Option10, ref object Option11, ref object Option12, ref object Option13, ref object Option14, ref object Option15, ref object Option16)
		{
			using (StreamWriter writer = new StreamWriter(FileName.ToString()))
			{
				foreach (Table table in Tables)
				{
					for (int i = 0; i < table.Cells.GetLength(0); i++)
					{
						string[] line = new string[table.Cells.GetLength(1)];
						for (int j = 0; j < line.Length; j++)
						{
							line[j] = table.Cells[i, j].Range.Text;
						}
						writer.WriteLine(string.Join("\t", line));
					}
				}
			}
		}
	}

	public class Tables : List<Table>
	{
		/// <summary>
		/// The Range, DefaultTableBehavior and AutoFitBehavior arguments are ignored; Word places
		/// the table at that range and applies those behaviours.
		/// </summary>
		public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
		{
			Table table = new Table(NumRows, NumColumns);
			base.Add(table);
			return table;
		}
	}

	public class Table
	{
		private Cell[,] _Cells;

		public Table(int rows, int columns)
		{
			_Cells = new Cell[rows, columns];
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					_Cells[i, j] = new Cell();
				}
			}
		}

		public Cell[,] Cells
		{
			get { return _Cells; }
		}

		public Cell Cell(int Row, int Column)
		{
			return _Cells[Row - 1, Column - 1];
		}
	}

	public class Cell
	{
		private Range _Range = new Range();

		public Range Range
		{
			get { return _Range; }
		}
	}

	public class Range
	{
		private string _Text = "";

		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}
	}
}
