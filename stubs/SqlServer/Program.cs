// Stand-in SQL Server for the library's tests and example: a loopback TDS listener that speaks enough of MS-TDS for
// System.Data.SqlClient (prelogin, login, SQL batch, RPC, transaction manager request, attention) and hands every
// statement on to SQLite (Mono.Data.Sqlite) on one database file, one SQLite connection for each client connection.
// No sign-in (any login is accepted), no encryption. It keeps CREATE PROCEDURE for itself; an RPC that names the
// procedure runs its body on SQLite with the RPC's values bound to the same @names. No other T-SQL is translated.
// Usage: mono SqlServer.exe PORT DATABASE_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
namespace SqlServer
{
	class Program
	{
		internal static string Database;
		internal static readonly Dictionary<string, string> Procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static void Main(string[] args)
		{
			Database = args[1];
			var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
			}
		}
	}

	class Session
	{
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly SqliteConnection sqlite;
		readonly MemoryStream buffer = new MemoryStream();
		readonly BinaryWriter w;
		long transaction;

		public Session(TcpClient client)
		{
			this.client = client;
			stream = client.GetStream();
			sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Program.Database }.ConnectionString);
			w = new BinaryWriter(buffer);
		}

		public void Run()
		{
			using (client)
			using (sqlite)
			{
				try
				{
					sqlite.Open();
					byte type;
					for (byte[] message; (message = ReadMessage(out type)) != null; Send())
					{
						try { Handle(type, new BinaryReader(new MemoryStream(message))); }
						catch (Exception e) { Error(e.Message, type == 3); }
					}
				}
				catch (IOException) { }   // the client went away
			}
		}

		byte[] ReadMessage(out byte type)
		{
			var message = new MemoryStream();
			var header = new byte[8];
			do
			{
				if (!ReadFull(header)) { type = 0; return null; }
				var body = new byte[(header[2] << 8 | header[3]) - 8];
				if (!ReadFull(body)) { type = 0; return null; }
				message.Write(body, 0, body.Length);
			} while ((header[1] & 1) == 0);   // until end of message
			type = header[0];
			return message.ToArray();
		}

		bool ReadFull(byte[] bytes)
		{
			for (int offset = 0, n; offset < bytes.Length; offset += n)
				if ((n = stream.Read(bytes, offset, bytes.Length - offset)) <= 0) return false;
			return true;
		}

		// Sends what Handle wrote as tabular result packets (type 4).
		void Send()
		{
			var data = buffer.ToArray();
			buffer.SetLength(0);
			int offset = 0;
			byte packet = 1;
			do
			{
				int n = Math.Min(4088, data.Length - offset), length = n + 8;
				bool last = offset + n == data.Length;
				stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, packet++, 0 }, 0, 8);
				stream.Write(data, offset, n);
				offset += n;
			} while (offset < data.Length);
		}

		void Handle(byte type, BinaryReader r)
		{
			switch (type)
			{
				case 0x12:   // PRELOGIN: VERSION 11.0, ENCRYPTION 2 (not supported)
					w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
					break;
				case 0x10:   // LOGIN7: any login is accepted; LOGINACK for TDS 7.4
					string name = "SQLite stand-in";
					w.Write((byte)0xAD);
					w.Write((ushort)(10 + name.Length * 2));
					w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
					BVarChar(name);
					w.Write(new byte[] { 11, 0, 0, 0 });
					w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0 });   // ENVCHANGE: collation, which SqlClient needs for strings
					Done(0xFD, 0, 0);
					break;
				case 0x01:   // SQL batch
					SkipHeaders(r);
					Execute(Encoding.Unicode.GetString(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position))), null, false);
					break;
				case 0x03:   // RPC
					Rpc(r);
					break;
				case 0x0E:   // transaction manager request
					Transaction(r);
					break;
				case 0x06:   // attention
					Done(0xFD, 0x20, 0);
					break;
				default:
					throw new NotSupportedException("TDS message type " + type + " is not supported by the stand-in.");
			}
		}

		static void SkipHeaders(BinaryReader r)
		{
			r.ReadBytes(r.ReadInt32() - 4);   // ALL_HEADERS: its first DWORD is its length
		}

		void Execute(string sql, List<SqliteParameter> parameters, bool rpc)
		{
			var procedure = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+([^\s@]+)(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (procedure.Success)
			{
				lock (Program.Procedures) Program.Procedures[procedure.Groups[1].Value] = procedure.Groups[3].Value;
				Done((byte)(rpc ? 0xFE : 0xFD), 0, 0);
				return;
			}
			using (var command = new SqliteCommand(sql, sqlite))
			{
				if (parameters != null) foreach (var parameter in parameters) command.Parameters.Add(parameter);
				using (var reader = command.ExecuteReader())
				{
					do
					{
						if (reader.FieldCount > 0) Rows(reader, rpc);
					} while (reader.NextResult());
					int count = reader.RecordsAffected;
					Done((byte)(rpc ? 0xFE : 0xFD), (ushort)(count >= 0 ? 0x10 : 0), Math.Max(count, 0));
				}
			}
		}

		// COLMETADATA, ROWs and DONE for one result; a column is bigint, float or nvarchar(max) as SQLite's values are.
		void Rows(SqliteDataReader reader, bool rpc)
		{
			int fields = reader.FieldCount;
			var kinds = new int[fields];
			var rows = new List<object[]>();
			while (reader.Read())
			{
				var row = new object[fields];
				reader.GetValues(row);
				rows.Add(row);
				for (int i = 0; i < fields; i++) kinds[i] = Math.Max(kinds[i], Kind(row[i]));
			}
			w.Write((byte)0x81);
			w.Write((ushort)fields);
			for (int i = 0; i < fields; i++)
			{
				w.Write(0);   // user type
				w.Write((ushort)1);   // flags: nullable
				if (kinds[i] == 1) w.Write(new byte[] { 0x26, 8 });
				else if (kinds[i] == 2) w.Write(new byte[] { 0x6D, 8 });
				else w.Write(new byte[] { 0xE7, 0xFF, 0xFF, 9, 4, 0xD0, 0, 0x34 });
				BVarChar(reader.GetName(i));
			}
			foreach (var row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < fields; i++)
				{
					bool isNull = row[i] is DBNull;
					if (kinds[i] == 1 || kinds[i] == 2)
					{
						w.Write((byte)(isNull ? 0 : 8));
						if (!isNull && kinds[i] == 1) w.Write(Convert.ToInt64(row[i]));
						if (!isNull && kinds[i] == 2) w.Write(Convert.ToDouble(row[i]));
					}
					else if (isNull) w.Write(ulong.MaxValue);
					else
					{
						var text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
						w.Write((long)text.Length);
						if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
						w.Write(0);   // PLP terminator
					}
				}
			}
			Done((byte)(rpc ? 0xFF : 0xFD), 0x11, rows.Count);
		}

		static int Kind(object value)
		{
			if (value is DBNull) return 0;
			if (value is long || value is int || value is short || value is byte || value is bool) return 1;
			return value is double || value is float || value is decimal ? 2 : 3;
		}

		// sp_executesql (proc id 10): @stmt, @params, then the values; otherwise a procedure kept by CREATE PROCEDURE.
		void Rpc(BinaryReader r)
		{
			SkipHeaders(r);
			int length = r.ReadUInt16();
			string name = length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length * 2));
			if (name == null) r.ReadUInt16();
			r.ReadUInt16();   // option flags
			var values = new List<SqliteParameter>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
				r.ReadByte();   // status flags
				values.Add(new SqliteParameter(parameter, Value(r)));
			}
			string body;
			if (name == null)
			{
				body = (string)values[0].Value;
				values.RemoveRange(0, 2);
			}
			else lock (Program.Procedures)
			{
				if (!Program.Procedures.TryGetValue(name, out body)) throw new Exception("Could not find stored procedure '" + name + "'.");
			}
			Execute(body, values, true);
		}

		static object Value(BinaryReader r)
		{
			byte type = r.ReadByte();
			if (type == 0x26 || type == 0x68 || type == 0x6D)   // INTN, BITN, FLTN
			{
				r.ReadByte();
				int n = r.ReadByte();
				if (n == 0) return DBNull.Value;
				if (type == 0x6D) return n == 4 ? r.ReadSingle() : r.ReadDouble();
				return n == 1 ? r.ReadByte() : n == 2 ? r.ReadInt16() : n == 4 ? r.ReadInt32() : r.ReadInt64();
			}
			if (type != 0xE7) throw new NotSupportedException("Parameter type " + type + " is not supported by the stand-in.");
			int max = r.ReadUInt16();   // NVARCHAR
			r.ReadBytes(5);   // collation
			if (max != 0xFFFF)
			{
				int n = r.ReadUInt16();
				return n == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(n));
			}
			if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;   // nvarchar(max): PLP chunks
			var text = new MemoryStream();
			for (int n; (n = r.ReadInt32()) != 0; ) text.Write(r.ReadBytes(n), 0, n);
			return Encoding.Unicode.GetString(text.ToArray());
		}

		// Begin (5), commit (7) or rollback (8) on SQLite, answered by ENVCHANGE 8, 9 or 10.
		void Transaction(BinaryReader r)
		{
			SkipHeaders(r);
			int request = r.ReadUInt16();
			string sql = request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : request == 8 ? "ROLLBACK" : null;
			if (sql == null) throw new NotSupportedException("Transaction request " + request + " is not supported by the stand-in.");
			using (var command = new SqliteCommand(sql, sqlite)) command.ExecuteNonQuery();
			w.Write(new byte[] { 0xE3, 11, 0 });
			if (request == 5)   // new value: the descriptor that the client sends back
			{
				w.Write(new byte[] { 8, 8 });
				w.Write(++transaction);
				w.Write((byte)0);
			}
			else   // old value: the descriptor that ends
			{
				w.Write(new byte[] { (byte)(request + 2), 0, 8 });
				w.Write(transaction);
			}
			Done(0xFD, 0, 0);
		}

		void Error(string message, bool rpc)
		{
			w.Write((byte)0xAA);
			w.Write((ushort)(14 + message.Length * 2));
			w.Write(50000);
			w.Write((byte)1);   // state
			w.Write((byte)16);   // class
			w.Write((ushort)message.Length);
			w.Write(Encoding.Unicode.GetBytes(message));
			BVarChar("");   // server
			BVarChar("");   // procedure
			w.Write(0);   // line
			Done((byte)(rpc ? 0xFE : 0xFD), 2, 0);
		}

		void Done(byte token, ushort status, long count)
		{
			w.Write(token);
			w.Write(status);
			w.Write((ushort)0);   // current command
			w.Write(count);
		}

		void BVarChar(string text)
		{
			w.Write((byte)text.Length);
			w.Write(Encoding.Unicode.GetBytes(text));
		}
	}
}
