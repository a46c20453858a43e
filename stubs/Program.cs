// SQL Server stand-in (not SQL Server): a small TDS 7.4 listener on 127.0.0.1 that speaks the part of the
// protocol that Mono's System.Data.SqlClient uses and hands every SQL batch and procedure call on to
// PostgreSQL, logging in there with the login's user, password and database.
// Usage: dotnet SqlServerStandIn.dll [port, 1433] [PostgreSQL host, 127.0.0.1]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

// Each connection runs on its own thread, which reads whole TDS messages and answers PRELOGIN,
// LOGIN7, SQL batch and RPC messages from PostgreSQL. Any other message type gets an empty reply,
// where SQL Server would act on attention and other requests.
byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };	// SQL_Latin1_General_CP1_CI_AS
string pgHost = args.Length > 1 ? args[1] : "127.0.0.1";
var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
listener.Start();
while (true)
{
	var client = listener.AcceptTcpClient();
	new Thread(() => Serve(client)) { IsBackground = true }.Start();
}

void Serve(TcpClient client)
{
	var stream = client.GetStream();
	var output = new MemoryStream();
	var w = new BinaryWriter(output);
	NpgsqlConnection? db = null;
	int packetSize = 4096;

	void VarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
	void Token(byte token, Action body)
	{
		w.Write(token);
		long at = output.Position;
		w.Write((ushort)0);
		body();
		long end = output.Position;
		output.Position = at;
		w.Write((ushort)(end - at - 2));
		output.Position = end;
	}
	void Done(byte token, int status, int command, long count)
	{
		w.Write(token); w.Write((ushort)status); w.Write((ushort)command); w.Write(count);
	}
	void Error(int number, byte level, string message) => Token(0xAA, () =>
	{
		w.Write(number); w.Write((byte)1); w.Write(level);
		w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
		VarChar("localhost"); VarChar(""); w.Write(1);
	});
	void Failed(Exception e, byte doneToken)	// PostgreSQL's own words, then the DONE or DONEPROC with its error bit
	{
		// Every PostgreSQL failure comes back as error 50000 at severity 16, unlike SQL Server,
		// which gives each error its own number and severity.
		Error(50000, 16, e is PostgresException p ? p.MessageText : e.Message);
		Done(doneToken, 2, 0, 0);
	}
	void Send(byte type)
	{
		var data = output.ToArray();
		int at = 0, packet = 1;
		do
		{
			int n = Math.Min(packetSize - 8, data.Length - at);
			stream.Write(new byte[] { type, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)packet++, 0 });
			stream.Write(data, at, n);
			at += n;
		} while (at < data.Length);
		output.SetLength(0);
	}
	string Field(byte[] m, int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);

	try
	{
		while (true)
		{
			// one message: packets up to the one marked end of message
			var message = new MemoryStream();
			var header = new byte[8];
			do
			{
				stream.ReadExactly(header);
				var part = new byte[(header[2] << 8 | header[3]) - 8];
				stream.ReadExactly(part);
				message.Write(part);
			} while ((header[1] & 1) == 0);
			byte[] m = message.ToArray();

			if (header[0] == 0x12)	// PRELOGIN: version 16.0, encryption not supported
			{
				w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
			}
			else if (header[0] == 0x10)	// LOGIN7
			{
				packetSize = BitConverter.ToInt32(m, 8);
				string user = Field(m, 40), database = Field(m, 68);
				var password = m.Skip(BitConverter.ToUInt16(m, 44)).Take(BitConverter.ToUInt16(m, 46) * 2)
					.Select(b => (byte)((b ^ 0xA5) >> 4 | (b ^ 0xA5) << 4)).ToArray();
				try
				{
					db = new NpgsqlConnection(new NpgsqlConnectionStringBuilder { Host = pgHost, Username = user, Password = Encoding.Unicode.GetString(password), Database = database }.ConnectionString);
					db.Open();
				}
				catch (Exception)
				{
					Error(18456, 14, "Login failed for user '" + user + "'.");
					Done(0xFD, 2, 0, 0);
					Send(4);
					return;
				}
				Token(0xE3, () => { w.Write((byte)1); VarChar(database); VarChar(""); });
				Token(0xE3, () => { w.Write((byte)7); w.Write((byte)5); w.Write(collation); w.Write((byte)0); });
				// The packet size the client asks for is always granted, whereas SQL Server keeps
				// it within a range of its own.
				Token(0xE3, () => { w.Write((byte)4); VarChar(packetSize.ToString(CultureInfo.InvariantCulture)); VarChar("4096"); });
				Token(0xAD, () => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); VarChar("SQL Server stand-in"); w.Write(new byte[] { 16, 0, 0, 0 }); });
				Done(0xFD, 0, 0, 0);
			}
			else if (header[0] == 0x01)	// SQL batch, after its headers
			{
				int start = BitConverter.ToInt32(m, 0);
				try
				{
					using var command = new NpgsqlCommand(Encoding.Unicode.GetString(m, start, m.Length - start), db);
					using var reader = command.ExecuteReader();
					do
					{
						if (reader.FieldCount == 0)
							continue;
						// int2 and int4 as INT, int8 as BIGINT, anything else as NVARCHAR(MAX) text
						var sizes = new int[reader.FieldCount];
						w.Write((byte)0x81); w.Write((ushort)reader.FieldCount);
						for (int i = 0; i < reader.FieldCount; i++)
						{
							var type = reader.GetFieldType(i);
							sizes[i] = type == typeof(short) || type == typeof(int) ? 4 : type == typeof(long) ? 8 : 0;
							w.Write(0); w.Write((ushort)1);
							if (sizes[i] > 0) { w.Write((byte)0x26); w.Write((byte)sizes[i]); }
							else { w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(collation); }
							VarChar(reader.GetName(i));
						}
						long rows = 0;
						while (reader.Read())
						{
							w.Write((byte)0xD1);
							for (int i = 0; i < reader.FieldCount; i++)
							{
								object value = reader.GetValue(i);
								if (sizes[i] > 0 && value is DBNull)
									w.Write((byte)0);
								else if (sizes[i] == 4)
									{ w.Write((byte)4); w.Write(Convert.ToInt32(value)); }
								else if (sizes[i] == 8)
									{ w.Write((byte)8); w.Write(Convert.ToInt64(value)); }
								else if (value is DBNull)
									w.Write(ulong.MaxValue);
								else
								{
									var text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)!);
									w.Write((long)text.Length);
									if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
									w.Write(0);
								}
							}
							rows++;
						}
						Done(0xFD, 0x11, 0xC1, rows);
					} while (reader.NextResult());
					Done(0xFD, reader.RecordsAffected >= 0 ? 0x10 : 0, 0, Math.Max(reader.RecordsAffected, 0));
				}
				catch (Exception e)
				{
					Failed(e, 0xFD);
				}
			}
			else if (header[0] == 0x03)	// RPC: the PostgreSQL function of that name, with the parameters in order
			{
				try
				{
					int at = BitConverter.ToInt32(m, 0);
					int nameLength = BitConverter.ToUInt16(m, at);
					string procedure = Encoding.Unicode.GetString(m, at + 2, nameLength * 2);
					at += 4 + nameLength * 2;
					using var command = new NpgsqlCommand { Connection = db };
					while (at < m.Length)
					{
						at += m[at] * 2 + 2;	// name and status flags
						byte type = m[at++];
						object value;
						if (type == 0x26)	// INTN
						{
							int length = m[at + 1];
							value = length == 0 ? DBNull.Value : BitConverter.ToInt32(m, at + 2);
							at += 2 + length;
						}
						else if (type == 0xE7)	// NVARCHAR
						{
							int length = BitConverter.ToUInt16(m, at + 7);
							value = length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(m, at + 9, length);
							at += 9 + (length == 0xFFFF ? 0 : length);
						}
						else
							throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
						command.Parameters.Add(new NpgsqlParameter { Value = value });
					}
					// The call becomes a SELECT of a PostgreSQL function, and its one result,
					// turned into an int, is sent as the return status. SQL Server instead runs a
					// stored procedure and can also return result sets and output parameters.
					command.CommandText = "SELECT " + procedure + "(" + string.Join(", ", command.Parameters.Select((_, i) => "$" + (i + 1))) + ")";
					int status = Convert.ToInt32(command.ExecuteScalar());
					w.Write((byte)0x79); w.Write(status);
					Done(0xFE, 0, 0, 0);
				}
				catch (Exception e)
				{
					Failed(e, 0xFE);
				}
			}
			Send(4);
		}
	}
	catch (IOException) { }
	finally
	{
		db?.Dispose();
		client.Dispose();
	}
}
