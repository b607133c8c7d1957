// Stand-in for Microsoft SQL Server: the TDS 7.4 side, as much as System.Data.SqlClient needs:
// PRELOGIN (no encryption), LOGIN7, SQL batches, RPC sp_executesql, attention; results as
// COLMETADATA, ROW and DONE tokens, and an ERROR token when SQLite fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class Tds
    {
        const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // SQL_Latin1_General_CP1_CI_AS

        readonly TcpClient client;
        readonly Stream stream;
        readonly Catalogs catalogs;
        Session session;
        int packetSize = 4096;

        public Tds(TcpClient client, Catalogs catalogs)
        {
            this.client = client;
            this.catalogs = catalogs;
            stream = client.GetStream();
        }

        public void Serve()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = Receive(out type)) != null)
                {
                    if (type == 0x12) PreLogin();
                    else if (type == 0x10) Login(message);
                    else if (type == 0x01) Reply(session.Execute(Encoding.Unicode.GetString(message, Headers(message), message.Length - Headers(message)), null), false);
                    else if (type == 0x03) Rpc(message);
                    else if (type == 0x06) Send(new Writer().Done(DONE, DONE_ATTN, 0, 0));
                    else Reply(new List<Result> { new Result { Error = "TDS message type " + type + " is not supported." } }, false);
                }
            }
            catch (IOException) { }
            finally
            {
                if (session != null) session.Dispose();
                client.Dispose();
            }
        }

        static int Headers(byte[] m) => BitConverter.ToInt32(m, 0);

        byte[] Receive(out byte type)
        {
            var payload = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null) return null;
                type = header[0];
                byte[] body = ReadExactly(((header[2] << 8) | header[3]) - 8);
                if (body == null) return null;
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return payload.ToArray();
            }
        }

        byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0) return null;
            return buffer;
        }

        void Send(Writer w)
        {
            byte[] data = w.ToArray();
            int chunk = packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += chunk)
            {
                int len = Math.Min(chunk, data.Length - offset);
                bool last = offset + len >= data.Length;
                var header = new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, id++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(data, offset, len);
                if (last) break;
            }
            stream.Flush();
        }

        void PreLogin()
        {
            // options VERSION, ENCRYPTION (not supported, so no TLS), INSTOPT, MARS; then their data
            var w = new Writer();
            w.Bytes(0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF);
            w.Bytes(15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00);
            Send(w);
        }

        void Login(byte[] m)
        {
            packetSize = BitConverter.ToInt32(m, 8);
            string database = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), 2 * BitConverter.ToUInt16(m, 70));
            if (database == "") database = "master";
            var w = new Writer();
            if (!catalogs.Exists(database))
            {
                w.Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                Send(w.Done(DONE, DONE_ERROR, 0, 0));
                return;
            }
            session = new Session(catalogs, database);
            w.Token(0xAD, t => t.Bytes(1, 0x74, 0, 0, 4).BVarChar("Microsoft SQL Server").Bytes(15, 0, 0x07, 0xD0));
            w.Token(0xE3, t => t.Bytes(1).BVarChar(database).BVarChar("master"));
            w.Token(0xE3, t => t.Bytes(7, 5).Bytes(Collation).Bytes(0));
            w.Token(0xE3, t => t.Bytes(4).BVarChar(packetSize.ToString(CultureInfo.InvariantCulture)).BVarChar("4096"));
            Send(w.Done(DONE, 0, 0, 0));
        }

        void Rpc(byte[] m)
        {
            int p = Headers(m);
            ushort nameLength = BitConverter.ToUInt16(m, p);
            string proc = nameLength == 0xFFFF ? (BitConverter.ToUInt16(m, p + 2) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(m, p + 2))
                                               : Encoding.Unicode.GetString(m, p + 2, 2 * nameLength);
            p += nameLength == 0xFFFF ? 4 : 2 + 2 * nameLength;
            p += 2;  // option flags
            var names = new List<string>();
            var values = new List<object>();
            string missing = null;
            while (p < m.Length)
            {
                int length = m[p++];
                names.Add(Encoding.Unicode.GetString(m, p, 2 * length));
                p += 2 * length;
                bool isDefault = (m[p++] & 0x02) != 0;
                values.Add(ReadValue(m, ref p));
                if (isDefault && missing == null) missing = names[names.Count - 1];
            }
            List<Result> results;
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count < 1 || !(values[0] is string))
                results = new List<Result> { new Result { Error = "Could not find stored procedure '" + proc + "'." } };
            else if (missing != null)
                results = new List<Result> { new Result { Error = "The parameterized query '(" + values[1] + ")" + values[0] + "' expects the parameter '" + missing + "', which was not supplied." } };
            else
            {
                var parameters = new Dictionary<string, object>();
                for (int i = 2; i < names.Count; i++) parameters[names[i]] = values[i];
                results = session.Execute((string)values[0], parameters);
            }
            Reply(results, true);
        }

        // One parameter's TYPE_INFO and value, for the types SqlParameter sends.
        static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            int length;
            object value;
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:  // INTN, BITN, FLTN, DATETIMN
                    length = m[++p];
                    p++;
                    if (length == 0) return DBNull.Value;
                    if (type == 0x26) value = length == 1 ? m[p] : length == 2 ? BitConverter.ToInt16(m, p) : length == 4 ? BitConverter.ToInt32(m, p) : BitConverter.ToInt64(m, p);
                    else if (type == 0x68) value = m[p] != 0 ? 1L : 0L;
                    else if (type == 0x6D) value = length == 4 ? BitConverter.ToSingle(m, p) : BitConverter.ToDouble(m, p);
                    else value = Text(Epoch.AddDays(BitConverter.ToInt32(m, p)).AddTicks((long)Math.Round(BitConverter.ToUInt32(m, p + 4) * (TimeSpan.TicksPerSecond / 300.0))));
                    p += length;
                    return value;
                case 0x6A: case 0x6C:  // DECIMALN, NUMERICN
                    int scale = m[p + 2];
                    length = m[p + 3];
                    p += 4;
                    if (length == 0) return DBNull.Value;
                    var magnitude = new byte[16];
                    Array.Copy(m, p + 1, magnitude, 0, length - 1);
                    value = (double)new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), m[p] == 0, (byte)scale);
                    p += length;
                    return value;
                case 0xE7: case 0xEF:  // NVARCHAR, NCHAR
                    ushort max = BitConverter.ToUInt16(m, p);
                    p += 7;  // max length, collation
                    if (max != 0xFFFF)
                    {
                        length = BitConverter.ToUInt16(m, p);
                        p += 2;
                        if (length == 0xFFFF) return DBNull.Value;
                        value = Encoding.Unicode.GetString(m, p, length);
                        p += length;
                        return value;
                    }
                    if (BitConverter.ToUInt64(m, p) == ulong.MaxValue) { p += 8; return DBNull.Value; }
                    var text = new MemoryStream();
                    for (p += 8; (length = BitConverter.ToInt32(m, p)) != 0; p += 4 + length) text.Write(m, p + 4, length);
                    p += 4;
                    return Encoding.Unicode.GetString(text.ToArray());
                case 0x63:  // NTEXT
                    p += 9;  // max length, collation
                    length = BitConverter.ToInt32(m, p);
                    p += 4;
                    if (length == -1) return DBNull.Value;
                    value = Encoding.Unicode.GetString(m, p, length);
                    p += length;
                    return value;
                default:
                    throw new IOException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }

        static string Text(DateTime d) => d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        void Reply(List<Result> results, bool rpc)
        {
            var w = new Writer();
            byte done = rpc ? DONEINPROC : DONE;
            for (int i = 0; i < results.Count; i++)
            {
                Result r = results[i];
                ushort more = (ushort)(rpc || i < results.Count - 1 ? DONE_MORE : 0);
                if (r.Error != null)
                {
                    w.Error(50000, r.Error);
                    w.Done(done, (ushort)(DONE_ERROR | more), 0, 0);
                    continue;
                }
                if (r.Names != null) Rows(w, r);
                w.Done(done, (ushort)(more | (r.Count >= 0 ? DONE_COUNT : 0)), (ushort)(r.Names != null ? 0xC1 : 0), Math.Max(r.Count, 0));
            }
            if (rpc)
            {
                w.Bytes(0x79).Int(0);
                w.Done(DONEPROC, (ushort)(results.Any(r => r.Error != null) ? DONE_ERROR : 0), 0, 0);
            }
            Send(w);
        }

        static void Rows(Writer w, Result r)
        {
            w.Bytes(0x81).Short(r.Names.Length);
            for (int i = 0; i < r.Names.Length; i++)
            {
                w.Int(0).Short(0x0001);  // user type; nullable
                switch (r.Kinds[i])
                {
                    case 'i': w.Bytes(0x26, 4); break;
                    case 'l': w.Bytes(0x26, 8); break;
                    case 'f': w.Bytes(0x6D, 8); break;
                    case 'd': w.Bytes(0x6F, 8); break;
                    default: w.Bytes(0xE7).Short(0xFFFF).Bytes(Collation); break;
                }
                w.BVarChar(r.Names[i]);
            }
            foreach (object[] row in r.Rows)
            {
                w.Bytes(0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    object v = row[i];
                    bool isNull = v == DBNull.Value;
                    switch (r.Kinds[i])
                    {
                        case 'i': if (isNull) w.Bytes(0); else w.Bytes(4).Int(Convert.ToInt32(v)); break;
                        case 'l': if (isNull) w.Bytes(0); else w.Bytes(8).Long(Convert.ToInt64(v)); break;
                        case 'f': if (isNull) w.Bytes(0); else w.Bytes(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                        case 'd':
                            if (isNull) { w.Bytes(0); break; }
                            DateTime d = DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                            int days = (d.Date - Epoch).Days;
                            if (ticks >= 300L * 86400) { days++; ticks = 0; }
                            w.Bytes(8).Int(days).Int((int)ticks);
                            break;
                        default:
                            if (isNull) { w.Long(-1); break; }
                            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                            w.Long(text.Length);
                            if (text.Length > 0) w.Int(text.Length).Bytes(text);
                            w.Int(0);
                            break;
                    }
                }
            }
        }

        class Writer
        {
            readonly MemoryStream s = new MemoryStream();
            public byte[] ToArray() => s.ToArray();
            public Writer Bytes(params byte[] b) { s.Write(b, 0, b.Length); return this; }
            public Writer Short(int v) => Bytes(BitConverter.GetBytes((ushort)v));
            public Writer Int(int v) => Bytes(BitConverter.GetBytes(v));
            public Writer Long(long v) => Bytes(BitConverter.GetBytes(v));
            public Writer BVarChar(string v) => Bytes((byte)v.Length).Bytes(Encoding.Unicode.GetBytes(v));
            public Writer UsVarChar(string v) => Short(v.Length).Bytes(Encoding.Unicode.GetBytes(v));
            public Writer Token(byte token, Action<Writer> body)
            {
                var t = new Writer();
                body(t);
                return Bytes(token).Short((int)t.s.Length).Bytes(t.ToArray());
            }
            public Writer Done(byte token, ushort status, ushort command, long count) => Bytes(token).Short(status).Short(command).Long(count);
            public Writer Error(int number, string message) =>
                Token(0xAA, t => t.Int(number).Bytes(1, 16).UsVarChar(message).BVarChar("SqlServerStandIn").BVarChar("").Int(1));
        }
    }
}
