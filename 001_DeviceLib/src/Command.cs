/*
 * Encodes commands for the device and decodes its replies over an IO link, holding a lock on that
 * IO for each request and its reply so exchanges from different threads do not interleave. Plain
 * commands go through Send, which writes the ASCII name with a 0 terminator, and Text, which then
 * reads back a 0-terminated string; the short helpers build on these two. MR streams memory in
 * checksummed blocks. SPC builds typed records with Record, decodes the reply with ReadRecords and
 * Values, and repeats the request whenever the device answers with a wait record. Unanswered or
 * undecodable replies come back as an Error element, while a short read inside a record throws
 * IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace DeviceLib
{
    /// <summary>
    /// The device's commands. A command is its ASCII name, then one typed record per value, then a
    /// 0 end byte. A record is a type byte (ValueID), an int32 count and the values; replies use
    /// the same records and end with a 0 type byte. Each exchange holds the IO's lock.
    /// </summary>
    public static class Command
    {
        /// <summary>
        /// Receives a percentage; MR and SPC pass values from 0 up to 100.
        /// </summary>
        public delegate void Progress(int percent);

        /// <summary>
        /// Record types; the numbers are the type bytes on the wire.
        /// </summary>
        public enum ValueID
        {
            /// <summary>
            /// A 0 type byte ends a reply, which is where ReadRecords stops reading.
            /// </summary>
            none = 0,
            Str = 1,
            Ushort = 2,
            UINT16 = Ushort,
            Uint = 3,
            UINT32 = Uint,
            Float = 4,
            Double = 5,
            dateTime = 6,
            Wait = 7,
            Raw = 8,
        }

        /// <summary>
        /// Number of data bytes per MR block; each block is followed by one extra checksum byte.
        /// </summary>
        private const int BlockSize = 256;

        public static string WH(IO io) => Text(io, "WH");

        public static string VE(IO io) => Text(io, "VE");

        public static string DI(IO io) => Text(io, "DI");

        /// <summary>
        /// An empty or non-numeric reply, such as the empty string a timed-out read gives, makes
        /// int.Parse throw FormatException.
        /// </summary>
        public static int ML(IO io) => int.Parse(Text(io, "ML"));

        public static int MS(IO io) => int.Parse(Text(io, "MS"));

        /// <summary>
        /// These only send; no reply is read back.
        /// </summary>
        public static void ME(IO io) => Send(io, "ME");

        public static void RN(IO io) => Send(io, "RN");

        public static void SwitchToBoot(IO io) => Send(io, "RB");

        /// <summary>
        /// True only for the exact reply "OK"; any other text, including an empty one, gives false.
        /// </summary>
        public static bool PC(IO io) => Text(io, "PC") == "OK";

        public static bool PE(IO io) => Text(io, "PE") == "OK";

        public static bool PW(IO io, byte[] packet)
        {
            lock (io)
            {
                // The packet follows the command name directly, with no 0 terminator between or
                // after them, unlike Send.
                var data = new List<byte>(Encoding.ASCII.GetBytes("PW"));
                data.AddRange(packet);
                io.Write(data.Count, data.ToArray());
                return io.ReadString() == "OK";
            }
        }

        /// <summary>
        /// Reads size bytes of device memory into buffer at offset. They come in blocks of up to
        /// 256 bytes, each followed by a checksum byte that makes the block sum to 0.
        /// </summary>
        public static void MR(IO io, byte[] buffer, int offset, int size, Progress progress)
        {
            lock (io)
            {
                // The device gets start and end addresses, and the same offset indexes into
                // buffer, so buffer must hold at least offset + size bytes.
                Send(io, "MR" + offset + "," + (offset + size));
                int done = 0;
                while (done < size)
                {
                    int count = Math.Min(BlockSize, size - done);
                    // Reads the block plus its checksum byte; a short read throws IOException from
                    // ReadBytes.
                    byte[] block = ReadBytes(io, count + 1);
                    // The byte sum wraps modulo 256, so the bytes 0x10 and 0x20 with checksum 0xD0
                    // add up to 0x100, which is 0.
                    byte sum = 0;
                    foreach (byte b in block)
                        sum += b;
                    if (sum != 0)
                        throw new InvalidDataException("Memory read: checksum error at " + (offset + done));
                    Array.Copy(block, 0, buffer, offset + done, count);
                    done += count;
                    // For size 600 the blocks are 256, 256 and 88 bytes, reporting 42, 85 and 100.
                    progress?.Invoke(100 * done / size);
                }
            }
        }

        /// <summary>
        /// Sends a command with typed values and returns one element per record of the reply: a
        /// string for text, a scalar for a count of 1, an array otherwise. A wait record makes it
        /// wait that many milliseconds and ask again. A reply without any record gives an Error.
        /// </summary>
        public static object[] SPC(this IO io, string command, object[] values = null, Progress progress = null)
        {
            // The lock is held through any wait loops below, so other users of this IO block until
            // the final reply is read.
            lock (io)
            {
                while (true)
                {
                    // The whole request is rebuilt and resent after every wait record.
                    var data = new List<byte>(Encoding.ASCII.GetBytes(command));
                    // With null values only the command name and the end byte are sent.
                    foreach (object value in values ?? new object[0])
                        data.AddRange(Record(value));
                    data.Add(0);
                    io.Write(data.Count, data.ToArray());

                    byte[] type = new byte[1];
                    // SerialIO.Read returns 0 on a timeout, which lands here as a "no reply"
                    // Error.
                    if (io.Read(1, type) != 1)
                        return new object[] { new Error(command, "no reply") };
                    // A first type byte of 0 reaches ReadRecords, which then returns an empty
                    // array.
                    if (type[0] != (byte)ValueID.Wait)
                        return ReadRecords(io, command, type[0]);

                    // The wait is an int32 in milliseconds, read in the machine's byte order as
                    // BitConverter uses it.
                    int wait = BitConverter.ToInt32(ReadBytes(io, 4), 0);
                    // Sleeps in steps of at most 100 ms; for 250 it reports 0, 40 and 80, sleeping
                    // 100, 100 and 50. A wait of 0 or less skips the loop and resends at once.
                    for (int waited = 0; waited < wait; waited += 100)
                    {
                        progress?.Invoke(100 * waited / wait);
                        Thread.Sleep(Math.Min(100, wait - waited));
                    }
                    progress?.Invoke(100);
                }
            }
        }

        /// <summary>
        /// The caller has already read the first type byte and passes it in as type.
        /// </summary>
        private static object[] ReadRecords(IO io, string command, byte type)
        {
            var result = new List<object>();
            while (type != 0)
            {
                // Every record type carries its count before its data; for Str it is the number of
                // bytes.
                int count = BitConverter.ToInt32(ReadBytes(io, 4), 0);
                switch ((ValueID)type)
                {
                    case ValueID.Str:
                        result.Add(Encoding.ASCII.GetString(ReadBytes(io, count)));
                        break;
                    case ValueID.Ushort:
                        result.Add(Values(io, count, 2, (b, i) => BitConverter.ToUInt16(b, i)));
                        break;
                    case ValueID.Uint:
                        result.Add(Values(io, count, 4, (b, i) => BitConverter.ToUInt32(b, i)));
                        break;
                    case ValueID.Float:
                        result.Add(Values(io, count, 4, (b, i) => BitConverter.ToSingle(b, i)));
                        break;
                    case ValueID.Double:
                        result.Add(Values(io, count, 8, (b, i) => BitConverter.ToDouble(b, i)));
                        break;
                    // Wait, Raw and unknown types end decoding here: records already read are
                    // dropped and the rest of the reply stays unread.
                    default:
                        return new object[] { new Error(command, "unknown record type " + type) };
                }
                byte[] next = new byte[1];
                // A missing next type byte ends the reply as if it were 0.
                type = io.Read(1, next) == 1 ? next[0] : (byte)0;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Reads count × size bytes and converts each slice; a count of 1 gives a single boxed
        /// value, any other count gives an array, and a count of 0 gives an empty one.
        /// </summary>
        private static object Values<T>(IO io, int count, int size, Func<byte[], int, T> convert)
        {
            byte[] bytes = ReadBytes(io, count * size);
            var values = new T[count];
            for (int i = 0; i < count; i++)
                values[i] = convert(bytes, i * size);
            return count == 1 ? (object)values[0] : values;
        }

        /// <summary>
        /// Chooses the record by the runtime type of value; an int is sent as a Uint record with
        /// the same bits, so -1 goes out as 0xFFFFFFFF.
        /// </summary>
        private static IEnumerable<byte> Record(object value)
        {
            switch (value)
            {
                case byte b: return Record(ValueID.Str, 1, new[] { b });
                // ASCII encoding gives one byte per character, so s.Length matches the byte count.
                case string s: return Record(ValueID.Str, s.Length, Encoding.ASCII.GetBytes(s));
                case ushort u: return Record(ValueID.Ushort, 1, BitConverter.GetBytes(u));
                case int i: return Record(ValueID.Uint, 1, BitConverter.GetBytes(i));
                case uint u: return Record(ValueID.Uint, 1, BitConverter.GetBytes(u));
                case float f: return Record(ValueID.Float, 1, BitConverter.GetBytes(f));
                case double d: return Record(ValueID.Double, 1, BitConverter.GetBytes(d));
                case ushort[] a: return Record(ValueID.Ushort, a.Length, Bytes(a, 2));
                case int[] a: return Record(ValueID.Uint, a.Length, Bytes(a, 4));
                case uint[] a: return Record(ValueID.Uint, a.Length, Bytes(a, 4));
                case float[] a: return Record(ValueID.Float, a.Length, Bytes(a, 4));
                case double[] a: return Record(ValueID.Double, a.Length, Bytes(a, 8));
                // The message is built before io.Write, so an unsupported or null value throws
                // before anything is sent.
                default: throw new ArgumentException("Can't send a value of type " + (value?.GetType().Name ?? "null"));
            }
        }

        private static IEnumerable<byte> Record(ValueID type, int count, byte[] values)
        {
            // Layout: type byte, int32 count, then the value bytes.
            var record = new List<byte> { (byte)type };
            record.AddRange(BitConverter.GetBytes(count));
            record.AddRange(values);
            return record;
        }

        /// <summary>
        /// Buffer.BlockCopy copies the raw memory of a primitive array, so a ushort[3] yields 6
        /// bytes.
        /// </summary>
        private static byte[] Bytes(Array array, int size)
        {
            var bytes = new byte[array.Length * size];
            Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// The lock is reentrant, so callers that already hold it, such as Text and MR, can call
        /// this.
        /// </summary>
        private static void Send(IO io, string command)
        {
            lock (io)
            {
                byte[] data = Encoding.ASCII.GetBytes(command + "\0");
                io.Write(data.Length, data);
            }
        }

        /// <summary>
        /// Holding the lock across both steps keeps another thread's command from slipping in
        /// between the request and its reply.
        /// </summary>
        private static string Text(IO io, string command)
        {
            lock (io)
            {
                Send(io, command);
                return io.ReadString();
            }
        }

        /// <summary>
        /// Loops because a single Read may return fewer bytes than asked; a Read of 0 or less, as
        /// on a timeout, throws IOException.
        /// </summary>
        private static byte[] ReadBytes(IO io, int count)
        {
            byte[] data = new byte[count];
            int done = 0;
            while (done < count)
            {
                byte[] part = new byte[count - done];
                int read = io.Read(part.Length, part);
                if (read <= 0)
                    throw new IOException("The device sent too few bytes");
                Array.Copy(part, 0, data, done, read);
                done += read;
            }
            return data;
        }
    }

    /// <summary>
    /// Stands in a reply for a command the device did not answer.
    /// </summary>
    public class Error
    {
        public string Command { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// Stored as an element of the SPC result instead of being thrown, so callers check for it.
        /// </summary>
        public Error(string command, string text)
        {
            Command = command;
            Text = text;
        }

        /// <summary>
        /// Wraps the command and text in a plain Exception, for example "Command MR: no reply".
        /// </summary>
        public void Throw()
        {
            throw new Exception(string.Format("Command {0}: {1}", Command, Text));
        }
    }
}
