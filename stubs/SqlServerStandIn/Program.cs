// A stand-in for Microsoft SQL Server, which can't be had here: it speaks the part of TDS that
// LINQ to SQL sends for TaskPlannerDatabase's calls and runs each statement in PostgreSQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
	public static class Program
	{
		// The settings are the arguments: the port to listen on, then the PostgreSQL connection string.
		public static void Main(string[] args)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => new Session(client, args[1]).Run()).Start();
			}
		}
	}

	internal sealed class Session
	{
		private static readonly DateTime mEpoch = new DateTime(1900, 1, 1);
		private readonly TcpClient mClient;
		private readonly NetworkStream mStream;
		private readonly NpgsqlConnection mDatabase;
		private readonly MemoryStream mReply = new MemoryStream();
		private readonly BinaryWriter mWriter;
		private NpgsqlTransaction mTransaction;
		private long mTransactionCount;

		public Session(TcpClient client, string databaseConnection)
		{
			mClient = client;
			mStream = client.GetStream();
			mDatabase = new NpgsqlConnection(databaseConnection);
			mWriter = new BinaryWriter(mReply);
		}

		public void Run()
		{
			using (mClient)
			using (mDatabase)
			{
				try
				{
					while (true)
					{
						byte type;
						BinaryReader reader = new BinaryReader(new MemoryStream(ReadMessage(out type)), Encoding.Unicode);
						switch (type)
						{
							case 0x12:
								// PRELOGIN: version 10 (SQL Server 2008), encryption not supported
								mWriter.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2 });
								break;
							// The login message is never read: any login name and password are
							// accepted and the PostgreSQL connection is opened, whereas SQL Server
							// checks the credentials.
							case 0x10:
								mDatabase.Open();
								WriteToken(0xAD, Build(writer =>
								{
									writer.Write((byte)1);
									writer.Write(0x04000074);
									WriteName(writer, "SqlServerStandIn");
									writer.Write(10);
								}));
								WriteToken(0xE3, new byte[] { 7, 5, 9, 4, 0xD0, 0, 0x34, 0 });
								WriteDone(0, 0);
								break;
							case 0x01:
								SkipHeaders(reader);
								Execute(Encoding.Unicode.GetString(reader.ReadBytes((int)reader.BaseStream.Length)), new List<NpgsqlParameter>());
								break;
							case 0x03:
								ExecuteRpc(reader);
								break;
							case 0x0E:
								ExecuteTransactionRequest(reader);
								break;
						}
						Send();
					}
				}
				catch (IOException)
				{
				}
				catch (Exception exception)
				{
					Console.WriteLine(exception.Message);
				}
			}
		}

		private byte[] ReadMessage(out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			do
			{
				mStream.ReadExactly(header);
				type = header[0];
				byte[] packet = new byte[(header[2] << 8 | header[3]) - 8];
				mStream.ReadExactly(packet);
				message.Write(packet);
			}
			while ((header[1] & 1) == 0);
			return message.ToArray();
		}

		private void Send()
		{
			byte[] reply = mReply.ToArray();
			mReply.SetLength(0);
			int offset = 0;
			do
			{
				int length = Math.Min(reply.Length - offset, 4088);
				byte status = (byte)(offset + length == reply.Length ? 1 : 0);
				mStream.Write(new byte[] { 4, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
				mStream.Write(reply, offset, length);
				offset += length;
			}
			while (offset < reply.Length);
		}

		private static void SkipHeaders(BinaryReader reader)
		{
			reader.ReadBytes(reader.ReadInt32() - 4);
		}

		// sp_executesql: the statement, its declarations, then one parameter each.
		private void ExecuteRpc(BinaryReader reader)
		{
			SkipHeaders(reader);
			// name length 0xFFFF, procedure id, option flags
			reader.ReadBytes(6);
			List<object> values = new List<object>();
			List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				string name = new string(reader.ReadChars(reader.ReadByte()));
				bool isOutput = (reader.ReadByte() & 1) != 0;
				values.Add(ReadValue(reader));
				if (values.Count > 2 && !isOutput)
				{
					parameters.Add(new NpgsqlParameter(name.TrimStart('@'), values[values.Count - 1]));
				}
			}
			Execute((string)values[0], parameters);
		}

		private static object ReadValue(BinaryReader reader)
		{
			byte type = reader.ReadByte();
			if (type == 0x26 || type == 0x68 || type == 0x6F)
			{
				// INTN, BITN, DATETIMEN: maximum length, then length and value
				reader.ReadByte();
				byte[] data = reader.ReadBytes(reader.ReadByte());
				if (data.Length == 0)
				{
					return DBNull.Value;
				}
				if (type == 0x68)
				{
					return data[0] != 0;
				}
				if (type == 0x6F)
				{
					return mEpoch.AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(data, 4) / 0.3));
				}
				return data.Length == 2 ? (object)BitConverter.ToInt16(data, 0) : BitConverter.ToInt32(data, 0);
			}
			// NVARCHAR and VARBINARY: maximum length, collation, then the value
			int maxLength = reader.ReadUInt16();
			if (type != 0xA5)
			{
				reader.ReadBytes(5);
			}
			byte[] bytes;
			if (maxLength == 0xFFFF)
			{
				bytes = ReadPartiallyLengthPrefixed(reader);
			}
			else
			{
				int length = reader.ReadUInt16();
				bytes = length == 0xFFFF ? null : reader.ReadBytes(length);
			}
			if (bytes == null)
			{
				return DBNull.Value;
			}
			return type == 0xA5 ? bytes : Encoding.Unicode.GetString(bytes);
		}

		private static byte[] ReadPartiallyLengthPrefixed(BinaryReader reader)
		{
			if (reader.ReadUInt64() == ulong.MaxValue)
			{
				return null;
			}
			MemoryStream value = new MemoryStream();
			for (int length = reader.ReadInt32(); length > 0; length = reader.ReadInt32())
			{
				value.Write(reader.ReadBytes(length));
			}
			return value.ToArray();
		}

		private void ExecuteTransactionRequest(BinaryReader reader)
		{
			SkipHeaders(reader);
			// Any request other than begin (5) and commit (7) rolls back, and the rest of the
			// request is not read. So the isolation level that a begin asks for is ignored,
			// whereas SQL Server applies it.
			int request = reader.ReadUInt16();
			byte[] descriptor = BitConverter.GetBytes(request == 5 ? ++mTransactionCount : mTransactionCount);
			if (request == 5)
			{
				mTransaction = mDatabase.BeginTransaction();
			}
			else if (request == 7)
			{
				mTransaction.Commit();
			}
			else
			{
				mTransaction.Rollback();
			}
			// ENVCHANGE: begin (8) gives the new descriptor, commit (9) and rollback (10) the old one
			WriteToken(0xE3, Build(writer =>
			{
				writer.Write(request == 5 ? new byte[] { 8, 8 } : new byte[] { (byte)(request + 2), 0, 8 });
				writer.Write(descriptor);
				if (request == 5)
				{
					writer.Write((byte)0);
				}
			}));
			WriteDone(0, 0);
		}

		// Rewrites LINQ to SQL's SQL Server text into PostgreSQL's; parameter values are not touched.
		private void Execute(string text, List<NpgsqlParameter> parameters)
		{
			Match call = Regex.Match(text, @"^EXEC @RETURN_VALUE = (\[\w+\]\.\[(\w+)\]) ?(.*)$", RegexOptions.Singleline);
			string procedure = call.Success ? call.Groups[2].Value : null;
			if (call.Success)
			{
				text = string.Format("SELECT * FROM {0}({1})", call.Groups[1].Value, Regex.Replace(call.Groups[3].Value, @"@\w+ = ", ""));
			}
			text = Regex.Replace(text, @"\] = ([01])\b", match => match.Groups[1].Value == "1" ? "] = true" : "] = false");
			text = Regex.Replace(text, @"\[(\w+)\]", "\"$1\"").Replace("CONVERT(Int,SCOPE_IDENTITY())", "CAST(lastval() AS int)").Replace("SCOPE_IDENTITY()", "lastval()");
			text = Regex.Replace(text, @"\n\s*\n", ";\n");
			try
			{
				using (NpgsqlCommand command = new NpgsqlCommand(text, mDatabase))
				{
					command.Parameters.AddRange(parameters.ToArray());
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						do
						{
							if (reader.FieldCount > 0 && reader.GetName(0) == procedure)
							{
								// the procedure's integer result goes back as @RETURN_VALUE
								reader.Read();
								mWriter.Write((byte)0xAC);
								mWriter.Write((ushort)0);
								WriteName(mWriter, "@RETURN_VALUE");
								mWriter.Write(new byte[] { 1, 0, 0, 0, 0, 0, 0 });
								WriteValue(typeof(int), reader.GetValue(0), true);
							}
							else if (reader.FieldCount > 0)
							{
								WriteResultSet(reader);
							}
						}
						while (reader.NextResult());
						WriteDone(reader.RecordsAffected < 0 ? 0 : 0x10, Math.Max(reader.RecordsAffected, 0));
					}
				}
			}
			catch (PostgresException exception)
			{
				// Only unique violations and foreign key violations get SQL Server's numbers, 2627
				// and 547; every other PostgreSQL error becomes 50000. All errors are sent with
				// state 1 and severity 16, whereas SQL Server gives each error its own.
				int number = exception.SqlState == "23505" ? 2627 : exception.SqlState == "23503" ? 547 : 50000;
				WriteToken(0xAA, Build(writer =>
				{
					writer.Write(number);
					writer.Write((byte)1);
					writer.Write((byte)16);
					writer.Write((ushort)exception.MessageText.Length);
					writer.Write(Encoding.Unicode.GetBytes(exception.MessageText));
					WriteName(writer, "SqlServerStandIn");
					WriteName(writer, "");
					writer.Write(0);
				}));
				WriteDone(2, 0);
			}
		}

		private void WriteResultSet(NpgsqlDataReader reader)
		{
			mWriter.Write((byte)0x81);
			mWriter.Write((ushort)reader.FieldCount);
			for (int column = 0; column < reader.FieldCount; column++)
			{
				// user type 0, nullable
				mWriter.Write(new byte[] { 0, 0, 0, 0, 1, 0 });
				WriteValue(reader.GetFieldType(column), null, true);
				WriteName(mWriter, reader.GetName(column));
			}
			while (reader.Read())
			{
				mWriter.Write((byte)0xD1);
				for (int column = 0; column < reader.FieldCount; column++)
				{
					WriteValue(reader.GetFieldType(column), reader.GetValue(column), false);
				}
			}
			WriteDone(1, 0);
		}

		// Writes the TYPE_INFO of the type, then the value unless it is null. Strings and binaries
		// go as NVARCHAR(MAX) and VARBINARY(MAX), integers as INTN, bool as BITN, DateTime as DATETIMEN.
		private void WriteValue(Type type, object value, bool withTypeInfo)
		{
			bool isLarge = type == typeof(string) || type == typeof(byte[]);
			byte size = (byte)(type == typeof(short) ? 2 : type == typeof(DateTime) ? 8 : type == typeof(bool) ? 1 : 4);
			if (withTypeInfo)
			{
				byte typeCode = (byte)(type == typeof(string) ? 0xE7 : type == typeof(byte[]) ? 0xA5 : type == typeof(bool) ? 0x68 : type == typeof(DateTime) ? 0x6F : 0x26);
				mWriter.Write(isLarge ? new byte[] { typeCode, 0xFF, 0xFF } : new byte[] { typeCode, size });
				if (type == typeof(string))
				{
					mWriter.Write(new byte[] { 9, 4, 0xD0, 0, 0x34 });
				}
			}
			if (value == null)
			{
				return;
			}
			if (value is DBNull)
			{
				mWriter.Write(isLarge ? BitConverter.GetBytes(ulong.MaxValue) : new byte[] { 0 });
				return;
			}
			if (isLarge)
			{
				byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes((string)value);
				mWriter.Write((ulong)bytes.Length);
				if (bytes.Length > 0)
				{
					mWriter.Write(bytes.Length);
					mWriter.Write(bytes);
				}
				mWriter.Write(0);
				return;
			}
			mWriter.Write(size);
			if (value is DateTime)
			{
				DateTime time = (DateTime)value;
				mWriter.Write((time - mEpoch).Days);
				mWriter.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
			}
			else
			{
				mWriter.Write(BitConverter.GetBytes(Convert.ToInt32(value)), 0, size);
			}
		}

		private void WriteDone(int status, long count)
		{
			mWriter.Write((byte)0xFD);
			mWriter.Write((ushort)status);
			mWriter.Write((ushort)0);
			mWriter.Write(count);
		}

		private void WriteToken(byte token, byte[] body)
		{
			mWriter.Write(token);
			mWriter.Write((ushort)body.Length);
			mWriter.Write(body);
		}

		private static void WriteName(BinaryWriter writer, string name)
		{
			writer.Write((byte)name.Length);
			writer.Write(Encoding.Unicode.GetBytes(name));
		}

		private static byte[] Build(Action<BinaryWriter> write)
		{
			MemoryStream body = new MemoryStream();
			write(new BinaryWriter(body));
			return body.ToArray();
		}
	}
}
