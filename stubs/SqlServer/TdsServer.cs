// A stand-in for SQL Server: answers the TDS 7.4 messages that System.Data.SqlClient sends on
// 127.0.0.1 (pre-login, login, SQL batch, RPC, attention) and hands the SQL to Database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Calritra.Stubs.SqlServer
{
    public sealed class TdsServer : IDisposable
    {
        private const byte Done = 0xFD, DoneProc = 0xFE, IntN = 0x26, FltN = 0x6D, NVarChar = 0xE7, VarBinary = 0xA5;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpListener listener;
        private readonly Database database = new();

        /// <summary>
        /// Port 0 takes a free port, which Port then gives.
        /// </summary>
        public TdsServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            Task.Run(Accept);
        }

        public void Dispose() => listener.Stop();

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var (type, message) = Receive(stream);
                        // An attention is answered with a DONE carrying the attention bit and
                        // stops nothing, since each request here has finished before the next
                        // message is read; SQL Server cancels the running batch.
                        Send(stream, type switch
                        {
                            0x12 => Prelogin(),
                            0x10 => Login(),
                            0x06 => Tokens(w => WriteDone(w, Done, 0x20, 0, 0)),
                            _ => Request(type, message)
                        });
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static (byte Type, byte[] Message) Receive(Stream stream)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);
            return (header[0], message.ToArray());
        }

        private static void Send(Stream stream, byte[] payload)
        {
            int offset = 0;
            byte packet = 1;
            do
            {
                int size = Math.Min(4088, payload.Length - offset);
                byte last = (byte)(offset + size == payload.Length ? 1 : 0);
                // Packets are cut at 4096 bytes, 4088 of payload plus the 8-byte header, whatever
                // packet size the client asked for; SQL Server uses the size agreed at login.
                stream.Write(new byte[] { 0x04, last, (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, packet++, 0 });
                stream.Write(payload, offset, size);
                offset += size;
            }
            while (offset < payload.Length);
        }

        /// <summary>
        /// VERSION, ENCRYPTION not supported (so the client goes on without TLS), INSTOPT and MARS off.
        /// </summary>
        private static byte[] Prelogin() => new byte[]
        {
            0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
            15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00
        };

        /// <summary>
        /// Any login is accepted; its password is not read.
        /// </summary>
        private static byte[] Login() => Tokens(w =>
        {
            // Only the collation change and LOGINACK are sent; SQL Server's login reply also
            // carries database, language and packet-size changes.
            Token(w, 0xE3, b =>
            {
                b.Write((byte)7);
                b.Write((byte)Collation.Length);
                b.Write(Collation);
                b.Write((byte)0);
            });
            Token(w, 0xAD, b =>
            {
                b.Write((byte)1);
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                WriteName(b, "SQL Server stand-in");
                b.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            WriteDone(w, Done, 0, 0, 0);
        });

        /// <summary>
        /// A SQL batch, or an RPC: a procedure by name or sp_executesql. A failure becomes an
        /// ERROR token, and the connection stays usable.
        /// </summary>
        private byte[] Request(byte type, byte[] message)
        {
            try
            {
                var reader = new BinaryReader(new MemoryStream(message));
                reader.ReadBytes(reader.ReadInt32() - 4);
                if (type == 0x01)
                {
                    return Reply(database.Execute(null, Encoding.Unicode.GetString(reader.ReadBytes(message.Length)), []), null);
                }
                if (type != 0x03)
                {
                    // Transaction manager requests, which SqlClient sends for BeginTransaction,
                    // end here as errors, while SQL Server serves them.
                    throw new NotSupportedException($"TDS message type 0x{type:X2} is not served.");
                }
                int length = reader.ReadUInt16();
                string procedure = length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length * 2));
                if (procedure == null && reader.ReadUInt16() != 10)
                {
                    throw new NotSupportedException("Of the procedures called by id, only sp_executesql is served.");
                }
                reader.ReadUInt16();
                var parameters = new List<Parameter>();
                while (reader.BaseStream.Position < message.Length)
                {
                    string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                    bool output = (reader.ReadByte() & 0x01) != 0;
                    parameters.Add(new Parameter(name, ReadValue(reader), output));
                }
                var results = procedure == null
                    ? database.Execute(null, (string)parameters[0].Value, parameters.Skip(2).ToList())
                    : database.Execute(procedure, null, parameters);
                return Reply(results, parameters);
            }
            catch (Exception e)
            {
                return Tokens(w =>
                {
                    Token(w, 0xAA, b =>
                    {
                        b.Write(50000);
                        b.Write((byte)1);
                        b.Write((byte)16);
                        b.Write((ushort)e.Message.Length);
                        b.Write(Encoding.Unicode.GetBytes(e.Message));
                        WriteName(b, "SQL Server stand-in");
                        WriteName(b, "");
                        b.Write(1);
                    });
                    WriteDone(w, Done, 0x02, 0, 0);
                });
            }
        }

        /// <summary>
        /// Each result with its DONE. An RPC's output parameters take their values from the
        /// columns of the same names in the last row set, which is then not sent as rows.
        /// </summary>
        private static byte[] Reply(List<Result> results, List<Parameter> rpc)
        {
            var outputs = Enumerable.Range(0, rpc?.Count ?? 0).Where(i => rpc[i].Output).ToList();
            var source = outputs.Count > 0 ? results.LastOrDefault(r => r.Columns != null) : null;
            return Tokens(w =>
            {
                foreach (var result in results.Where(r => !ReferenceEquals(r, source)))
                {
                    if (result.Columns != null)
                    {
                        WriteRows(w, result);
                    }
                    WriteDone(w, Done, 0x11, result.Columns != null ? 0xC1 : 0, result.Affected);
                }
                if (rpc == null)
                {
                    WriteDone(w, Done, 0, 0, 0);
                    return;
                }
                // The RETURNSTATUS is always 0, whereas SQL Server sends the value the procedure
                // returned.
                w.Write((byte)0x79);
                w.Write(0);
                foreach (int i in outputs)
                {
                    int column = Array.FindIndex(source?.Columns ?? [], c => string.Equals("@" + c, rpc[i].Name, StringComparison.OrdinalIgnoreCase));
                    object value = column >= 0 && source.Rows.Count > 0 ? source.Rows[0][column] : DBNull.Value;
                    byte kind = Kind(value);
                    w.Write((byte)0xAC);
                    w.Write((ushort)i);
                    WriteName(w, rpc[i].Name);
                    w.Write((byte)1);
                    w.Write(0u);
                    w.Write((ushort)1);
                    WriteType(w, kind);
                    WriteValue(w, kind, value);
                }
                WriteDone(w, DoneProc, 0, 0, 0);
            });
        }

        /// <summary>
        /// COLMETADATA with each column's type taken from its first value that isn't null, then a
        /// ROW token a row.
        /// </summary>
        private static void WriteRows(BinaryWriter w, Result result)
        {
            // Types follow the values, not declared column types: every integer goes as 8-byte
            // INTN, and a column with no non-null value goes as nvarchar(max), where SQL Server
            // sends each column's declared type.
            var kinds = Enumerable.Range(0, result.Columns.Length)
                .Select(i => Kind(result.Rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull))).ToArray();
            w.Write((byte)0x81);
            w.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                w.Write(0u);
                w.Write((ushort)1);
                WriteType(w, kinds[i]);
                WriteName(w, result.Columns[i]);
            }
            foreach (var row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < kinds.Length; i++)
                {
                    WriteValue(w, kinds[i], row[i]);
                }
            }
        }

        private static byte Kind(object value) => value switch
        {
            long => IntN,
            double => FltN,
            byte[] => VarBinary,
            _ => NVarChar
        };

        private static void WriteType(BinaryWriter w, byte kind)
        {
            w.Write(kind);
            if (kind is IntN or FltN)
            {
                w.Write((byte)8);
                return;
            }
            w.Write((ushort)0xFFFF);
            if (kind == NVarChar)
            {
                w.Write(Collation);
            }
        }

        /// <summary>
        /// Numbers as 8-byte INTN or FLTN, text and bytes as PLP (total length, one chunk, terminator).
        /// </summary>
        private static void WriteValue(BinaryWriter w, byte kind, object value)
        {
            bool isNull = value is null or DBNull;
            if (kind is IntN or FltN)
            {
                w.Write((byte)(isNull ? 0 : 8));
                if (!isNull && kind == IntN)
                {
                    w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                else if (!isNull)
                {
                    w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                return;
            }
            if (isNull)
            {
                w.Write(ulong.MaxValue);
                return;
            }
            var bytes = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            w.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                w.Write(bytes.Length);
                w.Write(bytes);
            }
            w.Write(0);
        }

        /// <summary>
        /// One RPC parameter's TYPE_INFO and value, for the types that SqlClient sends for the
        /// library's values.
        /// </summary>
        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type is IntN or 0x68 or FltN or 0x6F)
            {
                r.ReadByte();
                int size = r.ReadByte();
                return size == 0 ? DBNull.Value : type switch
                {
                    IntN => (object)(size switch { 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() }),
                    0x68 => (object)(long)r.ReadByte(),
                    FltN => (object)(size == 4 ? r.ReadSingle() : r.ReadDouble()),
                    _ => (object)new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() / 0.3)
                };
            }
            if (type is NVarChar or VarBinary)
            {
                int max = r.ReadUInt16();
                if (type == NVarChar)
                {
                    r.ReadBytes(Collation.Length);
                }
                byte[] data = max == 0xFFFF ? ReadPlp(r) : ReadShort(r);
                return data == null ? DBNull.Value : type == NVarChar ? Encoding.Unicode.GetString(data) : data;
            }
            if (type == 0x63)
            {
                r.ReadInt32();
                r.ReadBytes(Collation.Length);
                return Encoding.Unicode.GetString(r.ReadBytes(r.ReadInt32()));
            }
            // Other parameter types, such as datetime2 or decimal, are refused here, while SQL
            // Server accepts them.
            throw new NotSupportedException($"TDS type 0x{type:X2} is not served.");
        }

        private static byte[] ReadShort(BinaryReader r)
        {
            int size = r.ReadUInt16();
            return size == 0xFFFF ? null : r.ReadBytes(size);
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            var data = new MemoryStream();
            for (uint size; (size = r.ReadUInt32()) != 0;)
            {
                data.Write(r.ReadBytes((int)size));
            }
            return data.ToArray();
        }

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var buffer = new MemoryStream();
            using (var writer = new BinaryWriter(buffer))
            {
                write(writer);
            }
            return buffer.ToArray();
        }

        private static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
        {
            var bytes = Tokens(body);
            w.Write(type);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        private static void WriteName(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        private static void WriteDone(BinaryWriter w, byte token, int status, int command, long count)
        {
            w.Write(token);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(count);
        }
    }
}
