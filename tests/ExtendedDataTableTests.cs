/*
 * xUnit tests drive ExtendedDataTable through each output path: wrapping and importing DataTables,
 * styled HTML, printing to a preview controller or into a web response, mail to a folder or to a
 * closed port, Word and Excel export, and fill and update against the in-process Server from the
 * SqlServer namespace. Most tests build their data with People, whose first name holds HTML
 * special characters so escaping shows up. File outputs go to new paths from TempFile, so runs do
 * not collide.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using ExtendedDataTableLibrary;
using ExtendedDataTableLibrary.Properties;
using SqlServer;
using Xunit;

namespace ExtendedDataTableLibrary.Tests
{
	public class ExtendedDataTableTests
	{
		/// <summary>
		/// Row i gets Id i+1, a name cycling through the three entries and Score 15+i; for example
		/// count 3 gives (1, "A &lt;&amp;&gt;", 15), (2, "Bob", 16), (3, "Cy", 17).
		/// </summary>
		private static DataTable People(int count)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Id", typeof(int));
			dt.Columns.Add("Name", typeof(string));
			dt.Columns.Add("Score", typeof(int));
			string[] names = { "A <&>", "Bob", "Cy" };
			for (int i = 0; i < count; i++)
			{
				dt.Rows.Add(i + 1, names[i % 3], 15 + i);
			}
			return dt;
		}

		/// <summary>
		/// Only builds a path from a new GUID in the temp folder; nothing is created, so callers
		/// make the folder or let the export write the file.
		/// </summary>
		private static string TempFile()
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		}

		#region Wrap and render

		[Fact]
		public void WrapsAndImportsATable()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(3));
			Assert.Equal(new[] { "Id", "Name", "Score" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Equal(typeof(int), table.Columns["Score"].DataType);
			Assert.Equal(new object[] { 2, "Bob", 16 }, table.Rows[1].ItemArray);

			DataTable other = new DataTable();
			other.Columns.Add("City", typeof(string));
			other.Rows.Add("Oslo");
			// Import is expected to replace both columns and rows, not append: afterwards only
			// City and its single row remain.
			table.ImportDataTable(other);
			Assert.Single(table.Columns);
			Assert.Equal("Oslo", Assert.Single(table.Rows.Cast<DataRow>()).ItemArray[0]);
		}

		[Fact]
		public void RendersStyledHtmlOfTheNamedColumns()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(3));
			table.StyleProperties.TableStyle = new Style { { "border", "1px" } };
			table.StyleProperties.HeaderStyle = new Style { { "color", "white" } };
			table.StyleProperties.RowStyle = new Style { { "color", "black" } };
			table.StyleProperties.AlternatingRowStyle = new Style { { "color", "gray" } };
			// Key 2 is the zero-based row index, so Cy, the third row, is expected red instead of
			// the black its turn in the alternation would give.
			table.StyleProperties.RowSpecificStyle.Add(2, new Style { { "color", "red" } });
			// Id gets no entry in ColumnNames and is absent from the expected HTML, so only named
			// columns are rendered.
			table.FormatProperties.ColumnNames.Add("Name", "Full Name");
			table.FormatProperties.ColumnNames.Add("Score", "Score");
			table.FormatProperties.ColumnAlignments.Add("Score", "right");
			// The format pads each score to three digits, so 15 renders as "015".
			table.FormatProperties.ColumnFormats.Add("Score", "{0:000}");
			Assert.Equal("<table style=\"border:1px;\"><tr style=\"color:white;\"><td align=center>Full Name</td><td align=center>Score</td></tr>"
				+ "<tr style=\"color:black;\"><td>A &lt;&amp;&gt;</td><td align=right>015</td></tr>"
				+ "<tr style=\"color:gray;\"><td>Bob</td><td align=right>016</td></tr>"
				+ "<tr style=\"color:red;\"><td>Cy</td><td align=right>017</td></tr></table>", table.ToHTML());

			// With no rows a single "No Records" cell is expected to span all three columns.
			Assert.Contains("<tr><td colspan=3>No Records</td></tr>", new ExtendedDataTable(People(0)).ToHTML());
		}

		#endregion

		#region Print

		/// <summary>
		/// Looks for an exact ARGB match in a fixed box near the top-left of a page image (x 11 to
		/// 39, y 11 to 79), where the heading and first row are drawn.
		/// </summary>
		private static bool Shows(Bitmap page, Color color)
		{
			for (int x = 11; x < 40; x++)
			{
				for (int y = 11; y < 80; y++)
				{
					if (page.GetPixel(x, y).ToArgb() == color.ToArgb())
					{
						return true;
					}
				}
			}
			return false;
		}

		[Fact]
		public void PrintsPagesWithTheStyledHeadingOnAPrinter()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(80));
			table.StyleProperties.RowSpecificStyle.Add(1, new Style { { "background-color", "#ff0000" } });
			// PreviewPrintController renders pages to images instead of a printer, so the test can
			// count pages and read pixels.
			PreviewPrintController controller = new PreviewPrintController();
			table.PrintProperties.PrintDocument.PrintController = controller;
			table.Print();
			PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
			// 80 rows are expected to fill two pages, and the first page should show both the
			// heading colour and the red row.
			Assert.Equal(2, pages.Length);
			Assert.True(Shows((Bitmap)pages[0].Image, Color.FromArgb(0x07, 0x5b, 0x98)));
			Assert.True(Shows((Bitmap)pages[0].Image, Color.Red));

			// The import replaces the data but keeps StyleProperties, which is why the red row is
			// still expected; 160 rows should give three pages.
			table.ImportDataTable(People(160));
			controller = new PreviewPrintController();
			table.PrintProperties.PrintDocument.PrintController = controller;
			table.Print();
			pages = controller.GetPreviewPageInfo();
			Assert.Equal(3, pages.Length);
			Assert.True(Shows((Bitmap)pages[0].Image, Color.Red));
		}

		[Fact]
		public void PrintsFromAWebPage()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(2));
			StringWriter writer = new StringWriter();
			// With a current HttpContext, Print is expected to write the table's HTML and a
			// window.print script to the response instead of printing.
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer));
			try
			{
				table.Print();
				// Flush moves the buffered response into the StringWriter so its text can be
				// compared.
				HttpContext.Current.Response.Flush();
			}
			finally
			{
				// Cleared in finally so later tests do not take the web path even if Print throws.
				HttpContext.Current = null;
			}
			Assert.Equal(table.ToHTML() + "<script language='javascript'>window.print()</script>", writer.ToString());
		}

		#endregion

		#region Mail and Office

		[Fact]
		public void MailsTheTableAsHtml()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(2));
			string folder = TempFile();
			Directory.CreateDirectory(folder);
			table.MailProperties.SmtpClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
			table.MailProperties.SmtpClient.PickupDirectoryLocation = folder;
			table.SendMail("from@example.com", "to@example.com", "People");
			string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(folder)));
			Assert.Contains("Subject: People", mail);
			Assert.Contains("From: from@example.com", mail);
			Assert.Contains("To: to@example.com", mail);
			Assert.Contains("text/html", mail);
			Assert.Contains("<td>Bob</td>", mail);

			// Binding port 0 yields a free port; stopping the listener leaves nothing there, so
			// the SMTP connection fails and the wrapped error can be checked.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			table.MailProperties.SmtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
			table.MailProperties.SmtpClient.Host = "127.0.0.1";
			table.MailProperties.SmtpClient.Port = port;
			// Assert.Throws requires exactly Exception, not a subclass, so this checks that
			// SendMail wraps the failure.
			Exception e = Assert.Throws<Exception>(() => table.SendMail("from@example.com", "to@example.com", "People"));
			Assert.Equal("Exception Occured While Sending Email", e.Message);
		}

		[Fact]
		public void ExportsToWord()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(2));
			table.FormatProperties.ColumnNames.Add("Id", "Number");
			string file = TempFile();
			table.ToWord(file);
			// Unlike ToHTML, unnamed columns keep their own names here and the text is written
			// unescaped.
			Assert.Equal(new[] { "Number\tName\tScore", "1\tA <&>\t15", "2\tBob\t16" }, File.ReadAllLines(file));
		}

		[Fact]
		public void ExportsToExcel()
		{
			ExtendedDataTable table = new ExtendedDataTable(People(2));
			table.FormatProperties.ColumnNames.Add("Id", "Number");
			string file = TempFile();
			table.ToExcel(file);
			Assert.Equal(new[] { "Number\tName\tScore", "1\tA <&>\t15", "2\tBob\t16" }, File.ReadAllLines(file));
		}

		#endregion

		#region SQL Server

		private static void Execute(string connectionString, string text)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				new SqlCommand(text, connection).ExecuteNonQuery();
			}
		}

		private static ExtendedDataTable Load(string connectionString)
		{
			ExtendedDataTable table = new ExtendedDataTable();
			table.DataProperties.Connection.ConnectionString = connectionString;
			table.DataProperties.Command.CommandText = "select * from People";
			table.Fill();
			return table;
		}

		[Fact]
		public void FillsAndUpdatesThroughSqlServer()
		{
			// Port 0 lets the system choose; server.Port reads the bound port. The background
			// thread ends with the test process.
			Server server = new Server(0, ":memory:");
			new Thread(server.Run) { IsBackground = true }.Start();
			string connectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=sa;Encrypt=false";
			Execute(connectionString, "create table People (Id int primary key, Name nvarchar(50)); insert into People values (1, 'Ann'), (2, 'Bob'), (3, 'Cy')");
			ExtendedDataTable table = Load(connectionString);
			table.Rows[0]["Name"] = "Anna";
			table.Rows.Add(4, "Dee");
			table.Rows[1].Delete();
			// One Update is expected to apply the edit, the insert and the delete, as the reload
			// shows.
			table.Update();

			ExtendedDataTable reloaded = Load(connectionString);
			Assert.Equal(new[] { "1 Anna", "3 Cy", "4 Dee" }, reloaded.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]));

			// The stored name is changed outside the table, so it no longer matches the value the
			// table loaded; the next Update is expected to fail with a DBConcurrencyException
			// wrapped in a plain Exception.
			Execute(connectionString, "update People set Name = 'Zed' where Id = 1");
			reloaded.Rows[0]["Name"] = "Ann";
			Exception e = Assert.Throws<Exception>(() => reloaded.Update());
			Assert.Equal("Exception Occured While Updating DataTable", e.Message);
			Assert.IsType<DBConcurrencyException>(e.InnerException);
		}

		#endregion
	}
}
