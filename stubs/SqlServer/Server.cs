// Stand-in for Microsoft SQL Server, which these machines lack: it speaks the part of TDS that
// System.Data.SqlClient uses (pre-login, login, SQL batches, sp_executesql, results, row counts, errors)
// on 127.0.0.1 and hands every statement to SQLite through Mono.Data.Sqlite, one database for all connections.
// Usage: mono SqlServer.exe PORT [DATABASE FILE]; without a file the database is in memory.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
	public class Server
	{
		private TcpListener _Listener;
		private SqliteConnection _Database;

		public Server(int port, string database)
		{
			_Database = new SqliteConnection("Data Source=" + database);
			_Database.Open();
			_Listener = new TcpListener(IPAddress.Loopback, port);
			_Listener.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			new Server(Convert.ToInt32(args[0]), args.Length > 1 ? args[1] : ":memory:").Run();
		}

		public void Run()
		{
			while (true)
			{
				TcpClient client = _Listener.AcceptTcpClient();
				new Thread(() =>
				{
					try
					{
						Serve(client);
					}
					catch (IOException)
					{
					}
				}) { IsBackground = true }.Start();
			}
		}

		#region Messages

		private void Serve(TcpClient client)
		{
			using (client)
			{
				Stream stream = client.GetStream();
				byte[] header = new byte[8];
				while (true)
				{
					MemoryStream message = new MemoryStream();
					do
					{
						if (!ReadFully(stream, header, 8))
						{
							return;
						}
						byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
						ReadFully(stream, payload, payload.Length);
						message.Write(payload, 0, payload.Length);
					}
					while ((header[1] & 0x01) == 0);
					byte type = header[0];
					BinaryReader reader = new BinaryReader(new MemoryStream(message.ToArray()), Encoding.Unicode);
					MemoryStream answer = new MemoryStream();
					BinaryWriter writer = new BinaryWriter(answer, Encoding.Unicode);
					if (type == 0x12)
					{
						writer.Write(new byte[] { 0x00, 0, 26, 0, 6, 0x01, 0, 32, 0, 1, 0x02, 0, 33, 0, 1, 0x03, 0, 34, 0, 0, 0x04, 0, 34, 0, 1, 0xFF, 11, 0, 12, 56, 0, 0, 0x02, 0x00, 0x00 });
					}
					else if (type == 0x10)
					{
						// Any login is answered as a success: the user name and password in the
						// message are never read, whereas SQL Server checks them.
						writer.Write(new byte[] { 0xE3, 8, 0, 0x07, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
						writer.Write((byte)0xAD);
						writer.Write((short)(1 + 4 + 1 + 2 * "SqlServer".Length + 4));
						writer.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
						WriteBVarChar(writer, "SqlServer");
						writer.Write(new byte[] { 0x0B, 0x00, 0x0C, 0x38 });
						WriteDone(writer, 0, 0, 0);
					}
					else
					{
						reader.ReadBytes(reader.ReadInt32() - 4);
						string text;
						Dictionary<string, object> parameters = new Dictionary<string, object>();
						if (type == 0x01)
						{
							text = Encoding.Unicode.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
						}
						else
						{
							reader.ReadBytes(6);
							while (reader.BaseStream.Position < reader.BaseStream.Length)
							{
								string name = new string(reader.ReadChars(reader.ReadByte()));
								reader.ReadByte();
								parameters.Add(parameters.Count < 2 ? parameters.Count.ToString() : name, ReadParameter(reader));
							}
							text = (string)parameters["0"];
							parameters.Remove("0");
							parameters.Remove("1");
						}
						Execute(text, parameters, writer);
					}
					byte[] data = answer.ToArray();
					for (int offset = 0; offset < data.Length; offset += 4088)
					{
						int length = Math.Min(4088, data.Length - offset);
						byte last = (byte)(offset + length == data.Length ? 0x01 : 0x00);
						stream.Write(new byte[] { 0x04, last, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 0, 0 }, 0, 8);
						stream.Write(data, offset, length);
					}
				}
			}
		}

		private static bool ReadFully(Stream stream, byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0)
				{
					return false;
				}
				read += n;
			}
			return true;
		}

		private static object ReadParameter(BinaryReader reader)
		{
			byte type = reader.ReadByte();
			if (type == 0xE7)
			{
				ushort maxLength = reader.ReadUInt16();
				reader.ReadBytes(5);
				if (maxLength != 0xFFFF)
				{
					ushort length = reader.ReadUInt16();
					return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(reader.ReadBytes(length));
				}
				if (reader.ReadInt64() == -1)
				{
					return DBNull.Value;
				}
				MemoryStream plp = new MemoryStream();
				for (int chunk = reader.ReadInt32(); chunk != 0; chunk = reader.ReadInt32())
				{
					plp.Write(reader.ReadBytes(chunk), 0, chunk);
				}
				return Encoding.Unicode.GetString(plp.ToArray());
			}
			reader.ReadByte();
			byte size = reader.ReadByte();
			switch (size == 0 ? 0 : type)
			{
				case 0x26: return size == 8 ? reader.ReadInt64() : (object)reader.ReadInt32();
				case 0x6D: return reader.ReadDouble();
				case 0x68: return reader.ReadBoolean();
				case 0: return DBNull.Value;
				// Only the parameter types handled in this method are read; any other type throws,
				// while SQL Server accepts all of its types.
				default: throw new NotSupportedException("TDS type " + type);
			}
		}

		#endregion

		#region Results

		private void Execute(string text, Dictionary<string, object> parameters, BinaryWriter writer)
		{
			const string schemaOnly = "SET FMTONLY ON;";
			bool schema = text.Contains(schemaOnly);
			if (schema)
			{
				text = text.Substring(text.IndexOf(schemaOnly) + schemaOnly.Length);
				text = text.Substring(0, text.LastIndexOf("SET FMTONLY OFF;"));
			}
			long start = writer.BaseStream.Position;
			try
			{
				// All connections share one SQLite connection under one lock, so statements run
				// one at a time and no session has transactions of its own, unlike SQL Server.
				lock (_Database)
				{
					using (SqliteCommand command = new SqliteCommand(text, _Database))
					{
						foreach (KeyValuePair<string, object> parameter in parameters)
						{
							command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value));
						}
						using (SqliteDataReader reader = command.ExecuteReader(schema ? CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly : CommandBehavior.KeyInfo))
						{
							do
							{
								if (reader.FieldCount > 0)
								{
									WriteResult(reader, schema, writer);
								}
							}
							while (reader.NextResult());
							WriteDone(writer, 0x10, 0xC5, reader.RecordsAffected);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any exception becomes one error message with the exception's text and the same
				// number and severity every time, and results already written for the batch are
				// dropped; SQL Server reports each error with its own number.
				writer.BaseStream.SetLength(start);
				writer.Write((byte)0xAA);
				writer.Write((short)(4 + 1 + 1 + 2 + 2 * e.Message.Length + 1 + 1 + 4));
				writer.Write(50000);
				writer.Write(new byte[] { 1, 16 });
				writer.Write((short)e.Message.Length);
				writer.Write(e.Message.ToCharArray());
				writer.Write(new byte[] { 0, 0, 0, 0, 0, 0 });
				WriteDone(writer, 0x02, 0, 0);
			}
		}

		private static void WriteResult(SqliteDataReader reader, bool schema, BinaryWriter writer)
		{
			DataTable columns = reader.GetSchemaTable();
			byte[] types = new byte[reader.FieldCount];
			writer.Write((byte)0x81);
			writer.Write((short)reader.FieldCount);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				writer.Write(0);
				writer.Write((short)0x0009);
				switch (Type.GetTypeCode(reader.GetFieldType(i)))
				{
					case TypeCode.Byte: case TypeCode.Int16: case TypeCode.Int32: types[i] = 4; writer.Write(new byte[] { 0x26, 4 }); break;
					case TypeCode.Int64: types[i] = 8; writer.Write(new byte[] { 0x26, 8 }); break;
					// Decimal columns are sent as doubles, so they lose the exact values SQL
					// Server would send for them.
					case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: types[i] = 0x6D; writer.Write(new byte[] { 0x6D, 8 }); break;
					case TypeCode.Boolean: types[i] = 0x68; writer.Write(new byte[] { 0x68, 1 }); break;
					// Every other column type, dates included, is sent as text, where SQL Server
					// sends each type in its own format.
					default: writer.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
				}
				WriteBVarChar(writer, reader.GetName(i));
			}
			if (schema)
			{
				List<string> tables = new List<string>();
				foreach (DataRow column in columns.Rows)
				{
					if (!tables.Contains(column["BaseTableName"].ToString()))
					{
						tables.Add(column["BaseTableName"].ToString());
					}
				}
				MemoryStream names = new MemoryStream();
				BinaryWriter namesWriter = new BinaryWriter(names, Encoding.Unicode);
				foreach (string table in tables)
				{
					namesWriter.Write((byte)1);
					namesWriter.Write((short)table.Length);
					namesWriter.Write(table.ToCharArray());
				}
				writer.Write((byte)0xA4);
				writer.Write((short)names.Length);
				writer.Write(names.ToArray());
				writer.Write((byte)0xA5);
				writer.Write((short)(3 * reader.FieldCount));
				for (int i = 0; i < reader.FieldCount; i++)
				{
					DataRow column = columns.Rows[i];
					writer.Write(new byte[] { (byte)(i + 1), (byte)(tables.IndexOf(column["BaseTableName"].ToString()) + 1), (byte)(true.Equals(column["IsKey"]) ? 0x08 : 0x00) });
				}
			}
			int rows = 0;
			while (reader.Read())
			{
				writer.Write((byte)0xD1);
				for (int i = 0; i < reader.FieldCount; i++)
				{
					object value = reader.GetValue(i);
					if (value == DBNull.Value)
					{
						writer.Write(types[i] == 0 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
						continue;
					}
					switch (types[i])
					{
						case 4: writer.Write((byte)4); writer.Write(Convert.ToInt32(value)); break;
						case 8: writer.Write((byte)8); writer.Write(Convert.ToInt64(value)); break;
						case 0x6D: writer.Write((byte)8); writer.Write(Convert.ToDouble(value)); break;
						case 0x68: writer.Write((byte)1); writer.Write(Convert.ToBoolean(value)); break;
						default:
							string s = Convert.ToString(value);
							writer.Write((short)(2 * s.Length));
							writer.Write(s.ToCharArray());
							break;
					}
				}
				rows++;
			}
			WriteDone(writer, 0x11, 0xC1, rows);
		}

		private static void WriteBVarChar(BinaryWriter writer, string s)
		{
			writer.Write((byte)s.Length);
			writer.Write(s.ToCharArray());
		}

		private static void WriteDone(BinaryWriter writer, short status, short command, long count)
		{
			writer.Write((byte)0xFD);
			writer.Write(status);
			writer.Write(command);
			writer.Write(count);
		}

		#endregion
	}
}
