/*
 * Drives the Device and Command classes against FakeIO, an emulated device with three ports, the
 * third of which answers in boot mode. Connected attaches a Device to FakeIO, answers the
 * port-select message itself and queues every message the device sends. Each test starts an action
 * and then calls WaitFor(MessageID.End) to collect that action's messages in order. Subclasses of
 * FakeIO corrupt reads or drop the boot command to reach failure paths, and Image reads the
 * emulated memory by reflection so downloads can be compared with it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DeviceLib;
using DeviceLib.Unit;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// A device on FakeIO, connected through the detector and the select message as the main
        /// window does it; every message it sent is kept.
        /// </summary>
        private class Connected
        {
            public readonly FakeIO IO;
            public readonly Device Device;
            /// <summary>
            /// The OnMessage handler fills this queue and WaitFor drains it; BlockingCollection
            /// lets WaitFor block until the next message is added.
            /// </summary>
            public readonly BlockingCollection<DeviceLib.Message> Messages = new BlockingCollection<DeviceLib.Message>();
            /// <summary>
            /// Set when the select message arrives; it stays null until then.
            /// </summary>
            public List<string> Names;

            public Connected(string port, FakeIO io = null)
            {
                IO = io ?? new FakeIO();
                Device = new Device(IO);
                Device.OnMessage += msg =>
                {
                    if (msg is MessageSelect select)
                    {
                        Names = select.Names;
                        // Picks the first port whose name starts with the given text, so "COM1"
                        // would also match a longer name that begins with COM1.
                        select.Index = select.Names.FindIndex(n => n.StartsWith(port));
                    }
                    Messages.Add(msg);
                };
                Device.Connect();
                // Waiting for End uses up the connect messages, so a later WaitFor sees only the
                // messages of the next action.
                WaitFor(MessageID.End);
            }

            public List<DeviceLib.Message> WaitFor(MessageID id)
            {
                var seen = new List<DeviceLib.Message>();
                DeviceLib.Message msg;
                do
                {
                    // Each message gets up to 20 seconds, with no limit on the whole wait.
                    // Messages before the wanted one are kept, and the returned list ends with the
                    // match.
                    Assert.True(Messages.TryTake(out msg, 20000), "no " + id + " message");
                    seen.Add(msg);
                } while (msg.ID != id);
                return seen;
            }
        }

        [Fact]
        public void ConnectFindsThreePortsAndReadsTheConfiguration()
        {
            var c = new Connected("COM1");
            Assert.Equal(3, c.Names.Count);
            Assert.True(c.Device.Ready);
            Assert.False(c.Device.BootMode);
            // This is the same 324.12 that DataTests sees as Wavelength(0).
            Assert.Equal(324.12, c.Device.Cfg.device.sconst[0], 6);
            Assert.Equal(8, c.Device.Cfg.device.iconst.Length);
            Assert.True(c.Device.MemoryLast > 0);
            Assert.Equal(65536, c.Device.MemorySize);
            Assert.Equal("1.4.0.0", Command.VE(c.IO));
        }

        [Fact]
        public void ThirdPortAnswersInBootMode()
        {
            // The third port answers in boot mode, and there MemorySize is 0.
            var c = new Connected("COM3");
            Assert.True(c.Device.Ready);
            Assert.True(c.Device.BootMode);
            Assert.Equal(0, c.Device.MemorySize);
        }

        [Fact]
        public void MemoryReadReturnsTheImageWithoutChecksums()
        {
            var c = new Connected("COM1");
            c.Device.MemoryRead();
            var seen = c.WaitFor(MessageID.End);
            var data = seen.OfType<MessageData>().Single().Data;
            // The data is MemoryLast bytes long, not MemorySize, and matches the start of the
            // emulated memory byte for byte, so no checksum bytes remain in it.
            Assert.Equal(c.Device.MemoryLast, data.Length);
            Assert.Equal(Image(c.IO).Take(data.Length), data);
            Assert.Contains(seen, m => m.ID == MessageID.Progress && m.ToText() == "Memory Read 100%");
        }

        [Fact]
        public void MemoryEraseLeavesNothingUsed()
        {
            var c = new Connected("COM1");
            c.Device.MemoryErase();
            c.WaitFor(MessageID.End);
            Assert.Equal(0, c.Device.MemoryLast);
            Assert.Equal(0, Command.ML(c.IO));

            // Erased memory still reads, as zeros.
            var hardware = new FakeHardware();
            hardware.memoryErase();
            var read = Encoding.ASCII.GetBytes("MR0,10\0");
            hardware.Write(read.Length, read);
            var block = new byte[11];
            Assert.Equal(11, hardware.Read(11, block));
            Assert.All(block, b => Assert.Equal(0, b));
        }

        [Fact]
        public void FirmwareUploadGoesThroughBootModeAndBack()
        {
            var c = new Connected("COM1");
            var file = Path.GetTempFileName();
            // 600 bytes whose values wrap through 0 to 255, since (byte)i keeps only the low byte.
            File.WriteAllBytes(file, Enumerable.Range(0, 600).Select(i => (byte)i).ToArray());
            c.Device.UploadFirmware(file);
            var seen = c.WaitFor(MessageID.End);
            var connects = seen.OfType<MessageConnect>().ToList();
            // The upload sends two connect messages: the first in boot mode, the second back in
            // normal mode.
            Assert.Equal(new[] { true, false }, connects.Select(m => m.BootMode));
            Assert.Equal(new[] { "Upload 43%", "Upload 85%", "Upload 100%" },
                seen.Where(m => m.ID == MessageID.Progress).Select(m => m.ToText()));
            Assert.False(c.Device.BootMode);
            // A missing file throws from the UploadFirmware call itself.
            Assert.Throws<Exception>(() => c.Device.UploadFirmware(file + ".missing"));

            // A device that stays out of boot mode ends the upload with an error.
            var stuck = new Connected("COM1", new NoBootIO());
            stuck.Device.UploadFirmware(file);
            // With the RB command dropped, the upload puts this ERROR text among the messages up
            // to End.
            Assert.Contains(stuck.WaitFor(MessageID.End), m => m.ID == MessageID.ERROR && m.ToText() == "Device is not in boot mode");
        }

        [Fact]
        public void CommandWaitsForThePARReply()
        {
            var io = new FakeIO();
            var progress = new List<int>();
            // Progress goes through the callback and its last value is 100; the reply holds a uint
            // 100 first and a float second.
            var values = io.SPC("RC1", null, p => progress.Add(p));
            Assert.Equal(100u, values[0]);
            Assert.IsType<float>(values[1]);
            Assert.Equal(100, progress.Last());

            // Another command's reply, sent while the PAR reading is made, waits until it is read.
            io.Write(4, Encoding.ASCII.GetBytes("RC1\0"));
            Assert.Equal(6, io.Read(6, new byte[6]));
            io.Write(5, Encoding.ASCII.GetBytes("RITG\0"));
            // Waiting 3.5 seconds lets the PAR reading finish, after which the RITG reply comes
            // out whole in one 10-byte read.
            Thread.Sleep(3500);
            var reply = new byte[10];
            Assert.Equal(10, io.Read(10, reply));
            Assert.Equal(new byte[] { 3, 1, 0, 0, 0, 10, 0, 0, 0, 0 }, reply);
            // SPC still reads RC1 correctly afterwards, so no bytes from the earlier exchange are
            // left in the stream.
            Assert.Equal(100u, io.SPC("RC1")[0]);
        }

        [Fact]
        public void CommandReadsScopeClockAndConstants()
        {
            var io = new FakeIO();
            // The scope reply carries 256 float values as its second item.
            var scope = Command.SPC(io, "RC2");
            Assert.Equal(256, ((float[])scope[1]).Length);

            var clock = (ushort[])Command.SPC(io, "RC3")[0];
            // The clock is six ushort values with the year first, and the year equals the current
            // year.
            Assert.Equal(DateTime.Now.Year, clock[0]);
            Assert.Equal(6, clock.Length);

            var constants = new object[] { 1.5, 2.0, 3.0, 4.0, 5.0, 6.5 };
            // RC6 replies with nothing; RC5 then returns the six values just written.
            Assert.Empty(io.SPC("RC6", constants));
            Assert.Equal(constants, io.SPC("RC5"));
            // Fewer constants set the first ones.
            Assert.True(System.Threading.Tasks.Task.Run(() => io.SPC("RC6", new object[] { 7.0, 8.0 })).Wait(5000), "RC6 never answered");
            Assert.Equal(new object[] { 7.0, 8.0, 3.0, 4.0, 5.0, 6.5 }, io.SPC("RC5"));

            // The integration time is one int record, so the next reply is read whole.
            Assert.Equal(10u, io.SPC("RITG")[0]);
            // RD1234 answers with eight items.
            Assert.Equal(8, io.SPC("RD1234").Length);
        }

        [Fact]
        public void BadChecksumIsRefused()
        {
            var io = new CorruptIO();
            // One flipped bit makes MR throw InvalidDataException instead of returning the bytes.
            Assert.Throws<InvalidDataException>(() => Command.MR(io, new byte[300], 0, 300, null));

            // A failed download hands on no data, but an error.
            var c = new Connected("COM1", new CorruptIO());
            c.Device.MemoryRead();
            var seen = c.WaitFor(MessageID.End);
            // Through Device the same failure sends an ERROR message and no MessageData before
            // End.
            Assert.Empty(seen.OfType<MessageData>());
            Assert.Contains(seen, m => m.ID == MessageID.ERROR);
        }

        [Fact]
        public void UnansweredCommandGivesAnError()
        {
            // The unknown command XX yields a reply holding a single Error item instead of
            // throwing; Throw then raises an Exception whose message names the command.
            var reply = Command.SPC(new FakeIO(), "XX");
            var error = Assert.IsType<Error>(Assert.Single(reply));
            Assert.Contains("XX", Assert.Throws<Exception>(() => error.Throw()).Message);
        }

        [Fact]
        public void XmlExtensionReadsTheControlLayout()
        {
            var x = new XmlExtension(
                "<online width=\"900\" height=\"450\"><tabpage caption=\"Main\">" +
                "<control name=\"PAR\" caption=\"Get\" type=\"single\" x=\"1\" y=\"2\" width=\"125\" height=\"100\" timer=\"\">" +
                "<!-- get --><command>RC1</command></control>" +
                "<graf x=\"130\" y=\"1\" width=\"700\" height=\"400\"><page caption=\"PAR\" name=\"PAR\">" +
                "<axisx caption=\"lambda\" constants=\"1.5;2\"><command>RC5</command></axisx><axisy caption=\"y\"/></page></graf>" +
                "</tabpage><tabpage caption=\"Parent\"><tabpage caption=\"Child\"/></tabpage></online>");
            Assert.Equal(900, x.controlWidth);
            var pages = x.GetTabPages();
            // GetTabPages returns the two top-level tabpages only; the Child page nested in Parent
            // is counted by CountOfChildTabPage.
            Assert.Equal(2, pages.Length);
            Assert.False(x.ChildTabPage(pages[0]));
            Assert.Equal(1, x.CountOfChildTabPage(pages[1]));
            var control = pages[0].ChildNodes[0];
            Assert.Equal("single", x.GetType(control));
            // Index 0 gives RC1 even though an XML comment comes first in the control; index 1 has
            // no command and gives an empty string.
            Assert.Equal("RC1", x.GetCommand(control, 0));
            Assert.Equal("", x.GetCommand(control, 1));
            Assert.Equal(new System.Drawing.Point(1, 2), x.GetPosition(control));
            // An empty timer attribute gives "", and the absent save attribute gives null.
            Assert.Equal("", x.Timer(control));
            Assert.Null(x.SaveMeasure(control));
            // The path is graf, then page, then axisx; its constants attribute "1.5;2" splits on
            // ';' into doubles.
            var axis = pages[0].ChildNodes[1].ChildNodes[0].ChildNodes[0];
            Assert.Equal(new[] { 1.5, 2 }, x.GetConstants(axis));
            // Here GetCommand receives the command element itself and still returns RC5.
            Assert.Equal("RC5", x.GetCommand(axis.ChildNodes[0], 0));
        }

        private static byte[] Image(FakeIO io)
        {
            // Reads FakeIO's private FHwd field, then the hardware's private Memory field, which
            // is the byte array the emulated device holds.
            var hardware = typeof(FakeIO).GetField("FHwd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(io);
            return (byte[])hardware.GetType().GetField("Memory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hardware);
        }

        /// <summary>
        /// Flips a bit in what the emulated device sends.
        /// </summary>
        private class CorruptIO : FakeIO
        {
            public override int Read(int len, byte[] data)
            {
                int read = base.Read(len, data);
                // Only the lowest bit of the first byte of each read is flipped, and that is
                // enough for the checksum check to fail.
                data[0] ^= 1;
                return read;
            }
        }

        /// <summary>
        /// Ignores the command that switches the emulated device to boot mode.
        /// </summary>
        private class NoBootIO : FakeIO
        {
            /// <summary>
            /// Commands starting with RB are reported as fully written but never reach the emulated
            /// device, so it stays out of boot mode.
            /// </summary>
            public override int Write(int len, byte[] data) => data[0] == 'R' && data[1] == 'B' ? len : base.Write(len, data);
        }
    }
}
