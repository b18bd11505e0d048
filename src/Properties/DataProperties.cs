/*
 * Holds the SQL adapter, connection and command that ExtendedDataTable.Fill wires together and
 * Update reuses. Each is created once and exposed read-only, so callers configure them in place.
 */
using System.Data.SqlClient;

namespace ExtendedDataTableLibrary.Properties
{
	public class DataProperties
	{
		private SqlDataAdapter _Adapter = new SqlDataAdapter();
		private SqlConnection _Connection = new SqlConnection();
		private SqlCommand _Command = new SqlCommand();

		public SqlDataAdapter Adapter
		{
			get { return _Adapter; }
		}

		public SqlConnection Connection
		{
			get { return _Connection; }
		}

		public SqlCommand Command
		{
			get { return _Command; }
		}
	}
}
