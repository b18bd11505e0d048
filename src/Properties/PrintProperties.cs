/*
 * Holds the print document, font and border pen used by ExtendedDataTable's printing; defaults are
 * 12-point Times New Roman and a black pen.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace ExtendedDataTableLibrary.Properties
{
	public class PrintProperties
	{
		private PrintDocument _PrintDocument = new PrintDocument();
		private Font _Font = new Font("Times New Roman", 12);
		private Pen _TableBorderPen = new Pen(Brushes.Black);

		public PrintDocument PrintDocument
		{
			get { return _PrintDocument; }
		}

		public Font Font
		{
			get { return _Font; }
		}

		public Pen TableBorderPen
		{
			get { return _TableBorderPen; }
		}
	}
}
