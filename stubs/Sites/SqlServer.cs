// Stand-in for SQL Server (127.0.0.1:1433): a small TDS 7.4 listener for Mono's SqlClient that runs each SQL batch,
// or RPC of sp_executesql with its nvarchar/datetime parameters, on an in-memory SQLite database made by web/App_Data/schema.sql.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace Sites;

public static class SqlServer
{
    static readonly SqliteConnection db = new("Data Source=:memory:");
    static readonly byte[] collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS

    public static async Task Run(int port)
    {
        db.Open();
        using (SqliteCommand schema = new(File.ReadAllText("web/App_Data/schema.sql"), db))
        {
            schema.ExecuteNonQuery();
        }
        await Program.Listen(port, Serve);
    }

    // one message after another: read it (all its packets), answer it
    static async Task Serve(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            byte[] head = new byte[8];
            try
            {
                while (true)
                {
                    MemoryStream message = new();
                    do
                    {
                        await stream.ReadExactlyAsync(head);
                        byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                        await stream.ReadExactlyAsync(body);
                        message.Write(body);
                    }
                    while ((head[1] & 1) == 0);
                    // Any other message type, such as a transaction manager request (0x0E), ends
                    // the connection here, whereas SQL Server would answer it.
                    byte[] answer = head[0] switch
                    {
                        0x12 => PreLogin(),
                        0x10 => Login(),
                        0x01 or 0x03 => Answer(head[0] == 0x03, message.ToArray()),
                        0x06 => Tokens(w => Done(w, 0xFD, 0x20, 0)),
                        _ => throw new IOException("TDS message type " + head[0]),
                    };
                    await Send(stream, answer);
                }
            }
            catch (IOException) // also the end of the stream
            {
            }
        }
    }

    // the answer in packets of at most 4096 bytes (the client's smallest packet size)
    static async Task Send(Stream stream, byte[] data)
    {
        byte id = 1;
        for (int at = 0; ; at += 4088)
        {
            int n = Math.Min(4088, data.Length - at);
            bool last = at + n == data.Length;
            await stream.WriteAsync(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            await stream.WriteAsync(data.AsMemory(at, n));
            if (last) break;
        }
    }

    // VERSION 11.0, ENCRYPTION NOT_SUP: nothing is encrypted, not even the login
    static byte[] PreLogin() => [0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 0x02];

    /// <summary>
    /// Every login is accepted with no check of user name or password, whereas SQL Server checks
    /// them and sends LOGINACK (0xAD) only on success.
    /// </summary>
    static byte[] Login() => Tokens(w =>
    {
        Token(w, 0xAD, t =>
        {
            t.Write((byte)1);
            t.Write([0x74, 0x00, 0x00, 0x04]); // TDS 7.4
            BVarChar(t, "SQL Server stand-in");
            t.Write([11, 0, 0, 0]);
        });
        Token(w, 0xE3, t =>
        {
            t.Write((byte)1);
            BVarChar(t, "mobileLib");
            BVarChar(t, "master");
        });
        Token(w, 0xE3, t =>
        {
            t.Write((byte)7);
            t.Write((byte)5);
            t.Write(collation);
            t.Write((byte)0);
        });
        Done(w, 0xFD, 0, 0);
    });

    // a batch (its text) or an RPC of sp_executesql (@stmt, @params, then the parameters), run on SQLite
    static byte[] Answer(bool rpc, byte[] d)
    {
        try
        {
            int p = BitConverter.ToInt32(d, 0); // skip ALL_HEADERS
            string sql;
            List<(string Name, object Value)> args = new();
            if (!rpc)
            {
                sql = Encoding.Unicode.GetString(d, p, d.Length - p);
            }
            else
            {
                if (BitConverter.ToUInt16(d, p) != 0xFFFF || BitConverter.ToUInt16(d, p + 2) != 10)
                {
                    throw new NotSupportedException("only sp_executesql is served");
                }
                for (p += 6; p < d.Length;)
                {
                    string name = Encoding.Unicode.GetString(d, p + 1, d[p] * 2);
                    p += 1 + d[p] * 2;
                    byte status = d[p], type = d[p + 1];
                    p += 2;
                    object value = null;
                    if (type == 0xE7 && BitConverter.ToUInt16(d, p) != 0xFFFF)
                    {
                        int n = BitConverter.ToUInt16(d, p + 7);
                        value = n == 0xFFFF ? null : Encoding.Unicode.GetString(d, p + 9, n);
                        p += 9 + (n == 0xFFFF ? 0 : n);
                    }
                    else if (type == 0x6F && d[p] == 8)
                    {
                        // Only the 8-byte datetime form is decoded; a 4-byte smalldatetime value,
                        // which SQL Server accepts, is skipped and passed on as null.
                        if (d[p + 1] == 8)
                        {
                            value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, p + 2))
                                .AddMilliseconds(BitConverter.ToUInt32(d, p + 6) * 10 / 3.0).ToString("yyyy-MM-dd HH:mm:ss.fff");
                        }
                        p += 2 + d[p + 1];
                    }
                    else
                    {
                        throw new NotSupportedException($"parameter {name}: TDS type 0x{type:X2} is not served");
                    }
                    if ((status & 2) != 0)
                    {
                        throw new ArgumentException($"The parameterized query expects the parameter '{name}', which was not supplied.");
                    }
                    args.Add((name, value));
                }
                sql = (string)args[0].Value;
                args.RemoveRange(0, 2);
            }
            return Tokens(w => Execute(w, sql, args, rpc));
        }
        catch (Exception e) when (e is SqliteException || e is NotSupportedException || e is ArgumentException)
        {
            return Tokens(w =>
            {
                Token(w, 0xAA, t =>
                {
                    // Every error goes out as number 50000 with state 1 and class 16, whereas SQL
                    // Server sends the number and severity of the actual error.
                    t.Write(50000);
                    t.Write((byte)1);
                    t.Write((byte)16);
                    t.Write((ushort)e.Message.Length);
                    t.Write(Encoding.Unicode.GetBytes(e.Message));
                    BVarChar(t, "stand-in");
                    BVarChar(t, "");
                    t.Write(1);
                });
                Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
            });
        }
    }

    // rows go back as nvarchar columns; an RPC ends as sp_executesql does (DONEINPROC, RETURNSTATUS 0, DONEPROC)
    static void Execute(BinaryWriter w, string sql, List<(string Name, object Value)> args, bool rpc)
    {
        long count = 0;
        lock (db)
        {
            using SqliteCommand command = new(sql, db);
            foreach (var (name, value) in args)
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            using SqliteDataReader reader = command.ExecuteReader();
            if (reader.FieldCount > 0)
            {
                w.Write((byte)0x81);
                w.Write((ushort)reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    w.Write(0);
                    w.Write((ushort)1); // nullable
                    w.Write((byte)0xE7);
                    w.Write((ushort)8000);
                    w.Write(collation);
                    BVarChar(w, reader.GetName(i));
                }
                for (; reader.Read(); count++)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // GetString turns every SQLite value into text, so an integer column
                        // reaches the client as a string, where SQL Server would send an int.
                        byte[] value = reader.IsDBNull(i) ? null : Encoding.Unicode.GetBytes(reader.GetString(i));
                        w.Write((ushort)(value?.Length ?? 0xFFFF));
                        w.Write(value ?? []);
                    }
                }
            }
            else
            {
                count = reader.RecordsAffected;
            }
        }
        Done(w, rpc ? (byte)0xFF : (byte)0xFD, 0x10, count);
        if (rpc)
        {
            w.Write((byte)0x79);
            w.Write(0);
            Done(w, 0xFE, 0, 0);
        }
    }

    static byte[] Tokens(Action<BinaryWriter> write)
    {
        MemoryStream data = new();
        write(new BinaryWriter(data));
        return data.ToArray();
    }

    // a token with a 2-byte length before its body
    static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
    {
        byte[] data = Tokens(body);
        w.Write(type);
        w.Write((ushort)data.Length);
        w.Write(data);
    }

    static void Done(BinaryWriter w, byte type, ushort status, long count)
    {
        w.Write(type);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}
