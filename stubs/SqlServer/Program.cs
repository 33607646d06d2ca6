// Stand-in for Microsoft SQL Server used only to run this site: speaks TDS and hands each statement to MariaDB.
//
// Usage: dotnet SqlServer.dll <listenPort> "<MySqlConnector connection string>"
// Listens on 127.0.0.1, one thread and one MariaDB connection per client. No TLS, no authentication:
// any login is accepted. Written from the MS-TDS specification (TDS 7.4); see Tsql.cs for the SQL translation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using MySqlConnector;

/// <summary>
/// Accepts TDS connections on the loopback port and starts one background thread per client. Each
/// Session reads whole messages, answers prelogin and login, turns SQL batches and sp_executesql
/// calls into MariaDB statements through Tsql, and writes every reply back as a TDS token stream.
/// Unlike SQL Server, it takes any login without checking the user name or password, offers no
/// encryption, and runs each client's requests one at a time on that client's single MariaDB
/// connection.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: dotnet SqlServer.dll <listenPort> \"<MySqlConnector connection string>\"");
            return 2;
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0], CultureInfo.InvariantCulture));
        listener.Start();
        Console.WriteLine("listening on " + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, args[1]).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>A numeric or bit parameter value, kept as its invariant-culture SQL text.</summary>
sealed class Num
{
    public readonly string Text;
    public Num(string text) { Text = text; }
}

sealed class Session
{
    const int PacketSize = 4096;
    // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, flags, version, SortId 52.
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly TcpClient client;
    readonly NetworkStream net;
    readonly string connectionString;
    MySqlConnection db;
    byte packetId;

    public Session(TcpClient client, string connectionString)
    {
        this.client = client;
        this.connectionString = connectionString;
        client.NoDelay = true;
        net = client.GetStream();
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                int type = ReadMessage(out byte[] payload);
                if (type < 0) break;
                switch (type)
                {
                    case 0x12: Send(PreLogin()); break;
                    case 0x10: Send(Login(payload)); break;
                    case 0x01: Send(Execute(() => Batch(payload))); break;
                    case 0x03: Send(Rpc(payload)); break;
                    // An attention message gets a DONE token with the attention flag 0x20. Unlike
                    // SQL Server, nothing is cancelled here, because the previous request was
                    // answered in full before this message was read.
                    case 0x06: Send(Tokens(w => Done(w, 0x20, 0, 0))); break;
                    default:
                        Send(Tokens(w =>
                        {
                            Error(w, 50000, "unsupported TDS packet type 0x" + type.ToString("X2"));
                            Done(w, 0x02, 0, 0);
                        }));
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException)
        {
            // client went away
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("connection ended: " + e);
        }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    // ---- packets ----

    /// <summary>Reads one whole message (all packets up to end-of-message); returns its type or -1 on disconnect.</summary>
    int ReadMessage(out byte[] payload)
    {
        var body = new MemoryStream();
        payload = null;
        var header = new byte[8];
        int type = -1;
        while (true)
        {
            if (!ReadExact(header, 8)) return -1;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            var part = new byte[length - 8];
            if (!ReadExact(part, part.Length)) return -1;
            body.Write(part, 0, part.Length);
            // Status 0x01 = end of message; 0x08/0x10 (reset connection) are harmless here.
            if ((header[1] & 0x01) != 0) break;
        }
        payload = body.ToArray();
        return type;
    }

    bool ReadExact(byte[] buffer, int count)
    {
        int done = 0;
        while (done < count)
        {
            int n = net.Read(buffer, done, count - done);
            if (n == 0) return false;
            done += n;
        }
        return true;
    }

    /// <summary>Sends a token stream as a tabular-result message (type 0x04) in packets of at most 4096 bytes.</summary>
    void Send(byte[] data)
    {
        int offset = 0;
        do
        {
            int chunk = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + chunk == data.Length;
            var packet = new byte[chunk + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[4] = 0x00; packet[5] = 0x33; // SPID
            packet[6] = ++packetId;
            Buffer.BlockCopy(data, offset, packet, 8, chunk);
            net.Write(packet, 0, packet.Length);
            offset += chunk;
        } while (offset < data.Length);
    }

    static byte[] Tokens(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.Unicode, true)) write(w);
        return ms.ToArray();
    }

    // ---- login ----

    static byte[] PreLogin()
    {
        // Option table (token, offset BE, length BE) then the data. Offsets count from the start of the payload.
        byte[][] data =
        {
            new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, // VERSION 11.0.3128.0
            new byte[] { 0x02 },                    // ENCRYPTION: ENCRYPT_NOT_SUP
            new byte[] { 0x00 },                    // INSTOPT
            new byte[0],                            // THREADID
            new byte[] { 0x00 },                    // MARS off
        };
        var ms = new MemoryStream();
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            ms.WriteByte((byte)i);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(data[i].Length >> 8)); ms.WriteByte((byte)data[i].Length);
            offset += data[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (var d in data) ms.Write(d, 0, d.Length);
        return ms.ToArray();
    }

    byte[] Login(byte[] login7)
    {
        try
        {
            db = new MySqlConnection(connectionString);
            db.Open();
        }
        catch (Exception e)
        {
            return Tokens(w =>
            {
                Error(w, 18456, "Login failed: cannot reach MariaDB: " + e.Message, 14);
                Done(w, 0x02, 0, 0);
            });
        }
        bool featureExt = login7.Length > 27 && (login7[27] & 0x10) != 0; // OptionFlags3.fExtension
        return Tokens(w =>
        {
            EnvChange(w, 1, Unicode(db.Database), Unicode("master"));       // database
            EnvChange(w, 7, Collation, new byte[0]);                         // SQL collation
            // The packet size is always reported as 4096, whatever size the client asked for in
            // LOGIN7, whereas SQL Server takes the client's requested size.
            EnvChange(w, 4, Unicode("4096"), Unicode("4096"));               // packet size
            var ack = Tokens(a =>
            {
                a.Write((byte)1);                                            // interface: T-SQL
                a.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });              // TDS 7.4
                BVarChar(a, "Microsoft SQL Server");
                a.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            });
            w.Write((byte)0xAD); w.Write((ushort)ack.Length); w.Write(ack);   // LOGINACK
            if (featureExt) { w.Write((byte)0xAE); w.Write((byte)0xFF); }     // FEATUREEXTACK: nothing acknowledged
            Done(w, 0, 0, 0);
        });
    }

    // ---- requests ----

    static string Batch(byte[] p)
    {
        int headers = BitConverter.ToInt32(p, 0); // ALL_HEADERS: TotalLength includes itself
        return Encoding.Unicode.GetString(p, headers, p.Length - headers);
    }

    byte[] Rpc(byte[] p)
    {
        return Execute(() =>
        {
            string statement = null;
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var r = new Reader(p, BitConverter.ToInt32(p, 0));
            int nameLength = r.U16();
            if (nameLength == 0xFFFF)
            {
                int procId = r.U16();
                // Unlike SQL Server, which runs any stored procedure by RPC, this accepts only
                // sp_executesql (ProcID 10). Its parameter values are written into the statement
                // text as literals rather than being passed as parameters.
                if (procId != 10) throw new NotSupportedException("only sp_executesql is supported (ProcID " + procId + ")");
            }
            else
            {
                string name = r.Text(nameLength * 2);
                if (!name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("only sp_executesql is supported, not " + name);
            }
            r.U16(); // option flags
            int index = 0;
            while (!r.End && r.Peek() != 0xFF && r.Peek() != 0x80) // 0xFF/0x80: next RPC in a batch (unused)
            {
                string name = r.Text(r.U8() * 2);
                r.U8(); // status flags
                object value = r.Value();
                if (index == 0) statement = (string)value;
                else if (index > 1) parameters[name.StartsWith("@") ? name : "@" + name] = value;
                index++;
            }
            return Tsql.Bind(statement ?? "", parameters);
        });
    }

    /// <summary>Translates and runs one request; returns the whole reply as a token stream.</summary>
    byte[] Execute(Func<string> getSql)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms, Encoding.Unicode, true);
        long pending = -1; // row count of a result set whose DONE is not written yet
        try
        {
            string sql = Tsql.Translate(getSql(), ParameterCount);
            using (var cmd = new MySqlCommand(sql, db))
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var rows = ReadAll(reader);
                    if (pending >= 0) Done(w, 0x11, 0xC1, pending);
                    WriteResult(w, reader, rows);
                    pending = rows.Count;
                } while (reader.NextResult());
                reader.Close();
                if (pending >= 0) Done(w, 0x10, 0xC1, pending);
                else if (reader.RecordsAffected >= 0) Done(w, 0x10, 0, reader.RecordsAffected);
                else Done(w, 0, 0, 0);
            }
        }
        catch (Exception e)
        {
            if (pending >= 0) Done(w, 0x11, 0xC1, pending);
            var my = e as MySqlException;
            // The error carries MariaDB's own error number when MySqlConnector reports one, and
            // 50000 otherwise; it is not the number SQL Server would give for the same failure.
            Error(w, my != null && my.Number != 0 ? my.Number : 50000, e.Message);
            Done(w, 0x02, 0, 0);
        }
        w.Flush();
        return ms.ToArray();
    }

    /// <summary>Number of parameters of a stored procedure (0 if unknown); looked up once per name.</summary>
    static readonly Dictionary<string, int> parameterCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    int ParameterCount(string procedure)
    {
        lock (parameterCounts)
            if (parameterCounts.TryGetValue(procedure, out int known)) return known;
        using var cmd = new MySqlCommand("select count(*) from information_schema.parameters " +
            "where specific_schema = database() and specific_name = @p and routine_type = 'PROCEDURE'", db);
        cmd.Parameters.AddWithValue("@p", procedure);
        int count = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
        if (count > 0) lock (parameterCounts) parameterCounts[procedure] = count;
        return count;
    }

    // ---- results ----

    static List<string[]> ReadAll(MySqlDataReader reader)
    {
        var rows = new List<string[]>();
        while (reader.Read())
        {
            var row = new string[reader.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = Text(reader.GetValue(i));
            rows.Add(row);
        }
        return rows;
    }

    static string Text(object v)
    {
        switch (v)
        {
            case null: case DBNull _: return null;
            // Dates are sent as text to the whole second, where SQL Server would send a typed
            // datetime value with its fractional part.
            case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            case MySqlDateTime m:
                return string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
                    m.Year, m.Month, m.Day, m.Hour, m.Minute, m.Second);
            case byte[] b: return Encoding.UTF8.GetString(b);
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>COLMETADATA (every column NVARCHAR, NVARCHAR(MAX) if a value is longer than 4000) and ROW tokens.</summary>
    static void WriteResult(BinaryWriter w, MySqlDataReader reader, List<string[]> rows)
    {
        int n = reader.FieldCount;
        var plp = new bool[n];
        foreach (var row in rows)
            for (int i = 0; i < n; i++) plp[i] |= row[i] != null && row[i].Length > 4000;
        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            w.Write(0u);              // UserType
            w.Write((ushort)0x0001);  // Flags: nullable
            w.Write((byte)0xE7);      // NVARCHAR
            w.Write((ushort)(plp[i] ? 0xFFFF : 8000));
            w.Write(Collation);
            string name = reader.GetName(i) ?? "";
            BVarChar(w, name.Length > 255 ? name.Substring(0, 255) : name);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
            {
                byte[] bytes = row[i] == null ? null : Encoding.Unicode.GetBytes(row[i]);
                if (!plp[i])
                {
                    w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length));
                    if (bytes != null) w.Write(bytes);
                }
                else if (bytes == null) w.Write(ulong.MaxValue); // PLP_NULL
                else
                {
                    w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0) { w.Write((uint)bytes.Length); w.Write(bytes); }
                    w.Write(0u); // PLP terminator
                }
            }
        }
    }

    // ---- tokens ----

    static void Done(BinaryWriter w, ushort status, ushort curCmd, long rowCount)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(curCmd);
        w.Write((ulong)rowCount);
    }

    static void Error(BinaryWriter w, int number, string message, byte severity = 16)
    {
        if (message.Length > 4000) message = message.Substring(0, 4000);
        var body = Tokens(b =>
        {
            b.Write(number);
            b.Write((byte)1);          // state
            b.Write(severity);         // class
            b.Write((ushort)message.Length); b.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(b, "SqlServer"); // server name
            BVarChar(b, "");          // procedure name
            // The line number is always 1 and the server name is fixed, whereas SQL Server reports
            // the line of the failing statement.
            b.Write(1);               // line number
        });
        w.Write((byte)0xAA); w.Write((ushort)body.Length); w.Write(body);
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        // B_VARCHAR values carry a length in characters, B_VARBYTE in bytes.
        int div = type == 7 ? 1 : 2;
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write((byte)(newValue.Length / div)); w.Write(newValue);
        w.Write((byte)(oldValue.Length / div)); w.Write(oldValue);
    }

    static byte[] Unicode(string s) => Encoding.Unicode.GetBytes(s ?? "");

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}

/// <summary>Reads RPC parameters (TYPE_INFO and value) from a request payload.</summary>
sealed class Reader
{
    readonly byte[] p;
    int pos;

    public Reader(byte[] payload, int start) { p = payload; pos = start; }

    public bool End => pos >= p.Length;
    public byte Peek() => p[pos];
    public byte U8() => p[pos++];
    public int U16() { int v = BitConverter.ToUInt16(p, pos); pos += 2; return v; }
    public string Text(int bytes) { string s = Encoding.Unicode.GetString(p, pos, bytes); pos += bytes; return s; }
    byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(p, pos, b, 0, n); pos += n; return b; }

    /// <summary>Returns null, a string, or a Num.</summary>
    public object Value()
    {
        byte type = U8();
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR
            {
                int max = U16();
                pos += 5; // collation
                byte[] data = max == 0xFFFF ? Plp() : UsBytes();
                if (data == null) return null;
                return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(data);
            }
            case 0x63: case 0x23: // NTEXT, TEXT (SqlClient sends a long statement as NTEXT)
            {
                pos += 4 + 5; // max length, collation
                int len = BitConverter.ToInt32(p, pos);
                pos += 4;
                if (len < 0) return null;
                return (type == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(Bytes(len));
            }
            case 0x30: return new Num(U8().ToString(CultureInfo.InvariantCulture));                           // TINYINT
            case 0x34: return Int(2);                                                                         // SMALLINT
            case 0x38: return Int(4);                                                                         // INT
            case 0x7F: return Int(8);                                                                         // BIGINT
            case 0x32: return new Num(U8() != 0 ? "1" : "0");                                                 // BIT
            case 0x26: case 0x68: case 0x6D: case 0x6A: case 0x6C: // INTN, BITN, FLTN, DECIMALN, NUMERICN
            {
                U8(); // max length
                int scale = 0;
                if (type == 0x6A || type == 0x6C) { U8(); scale = U8(); } // precision, scale
                int len = U8();
                if (len == 0) return null;
                if (type == 0x26) return len == 1 ? new Num(U8().ToString(CultureInfo.InvariantCulture)) : Int(len);
                if (type == 0x68) return new Num(U8() != 0 ? "1" : "0");
                if (type == 0x6D)
                {
                    double d = len == 4 ? BitConverter.ToSingle(p, pos) : BitConverter.ToDouble(p, pos);
                    pos += len;
                    return new Num(d.ToString("R", CultureInfo.InvariantCulture));
                }
                bool positive = U8() == 1;
                string digits = new BigInteger(Bytes(len - 1), isUnsigned: true).ToString(CultureInfo.InvariantCulture);
                if (scale > 0)
                {
                    digits = digits.PadLeft(scale + 1, '0');
                    digits = digits.Substring(0, digits.Length - scale) + "." + digits.Substring(digits.Length - scale);
                }
                return new Num((positive ? "" : "-") + digits);
            }
            default:
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
        }
    }

    Num Int(int len)
    {
        long v = len == 2 ? BitConverter.ToInt16(p, pos) : len == 4 ? BitConverter.ToInt32(p, pos) : BitConverter.ToInt64(p, pos);
        pos += len;
        return new Num(v.ToString(CultureInfo.InvariantCulture));
    }

    byte[] UsBytes()
    {
        int len = U16();
        return len == 0xFFFF ? null : Bytes(len);
    }

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(p, pos);
        pos += 8;
        if (total == ulong.MaxValue) return null; // PLP_NULL
        var ms = new MemoryStream();
        while (true)
        {
            int chunk = BitConverter.ToInt32(p, pos);
            pos += 4;
            if (chunk == 0) break;
            ms.Write(p, pos, chunk);
            pos += chunk;
        }
        return ms.ToArray();
    }
}
