/*
 * Seeds a People table in SQL Server, loads it into an ExtendedDataTable with Fill, and gives Name
 * and Salary display names, a two-decimal format and right alignment. It then writes HTML, Word
 * and Excel files, drops a mail into a pickup folder and prints. Last, it renames one row, saves
 * it with Update and reloads the table to show the stored change.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using ExtendedDataTableLibrary;

namespace Example
{
	public class Program
	{
		private static ExtendedDataTable Load(string connectionString)
		{
			ExtendedDataTable table = new ExtendedDataTable();
			table.DataProperties.Connection.ConnectionString = connectionString;
			table.DataProperties.Command.CommandText = "select * from People";
			table.Fill();
			return table;
		}

		public static void Main(string[] args)
		{
			// The connection string and MailPickupDirectory both come from the app config; a
			// missing entry makes these lookups throw before any file is written.
			string connectionString = ConfigurationManager.ConnectionStrings["People"].ConnectionString;
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				new SqlCommand("create table People (Id int primary key, Name nvarchar(50), Salary float); insert into People values (1, 'Ann', 5200.5), (2, 'Bob', 4100), (3, 'Cy', 3900.25)", connection).ExecuteNonQuery();
			}
			ExtendedDataTable table = Load(connectionString);
			table.FormatProperties.ColumnNames.Add("Name", "Full Name");
			// Salary is mapped to its own name because, as the tests expect of ToHTML, only
			// columns listed in ColumnNames are rendered, so Id stays out of the HTML.
			table.FormatProperties.ColumnNames.Add("Salary", "Salary");
			table.FormatProperties.ColumnFormats.Add("Salary", "{0:N2}");
			table.FormatProperties.ColumnAlignments.Add("Salary", "right");

			Directory.CreateDirectory("output");
			File.WriteAllText("output/people.html", table.ToHTML());
			table.ToWord(Path.GetFullPath("output/people.doc"));
			table.ToExcel(Path.GetFullPath("output/people.xlsx"));
			table.MailProperties.SmtpClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
			table.MailProperties.SmtpClient.PickupDirectoryLocation = Path.GetFullPath(ConfigurationManager.AppSettings["MailPickupDirectory"]);
			table.SendMail("example@localhost", "team@localhost", "People");
			table.Print();

			table.Rows[1]["Name"] = "Robert";
			table.Update();
			foreach (DataRow row in Load(connectionString).Rows)
			{
				Console.WriteLine(string.Join("\t", row.ItemArray));
			}
		}
	}
}
