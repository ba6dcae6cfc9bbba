/*
 * Carries device commands over a serial port at 115200 baud and supplies the detector that finds
 * the right port. Reads return however many bytes arrived before a timeout rather than throwing,
 * and each write first discards pending input so that a reply is read only after its request.
 * SerialDetector runs on a background thread and holds the lock on this SerialIO while it opens
 * each port in turn and asks for a greeting. It then lets the listener pick one of the matching
 * ports, opens it again and reports that device's greeting, version and configuration.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace DeviceLib
{
    /// <summary>
    /// The device link over a serial port. Reads wait at most ReadTimeout for each byte.
    /// </summary>
    public class SerialIO : IO
    {
        private const int ReadTimeout = 1000;
        /// <summary>
        /// Both timeouts are 1000 ms, so a silent device stalls each read or write for about a
        /// second.
        /// </summary>
        private readonly SerialPort port = new SerialPort { BaudRate = 115200, ReadTimeout = ReadTimeout, WriteTimeout = ReadTimeout };
        private readonly SerialDetector detector;

        public SerialIO()
        {
            // One detector per SerialIO, shared by every GetDetector call.
            detector = new SerialDetector(this);
        }

        /// <summary>
        /// Closing first lets the same object move from one port to another during the scan.
        /// </summary>
        public void Open(string name)
        {
            if (port.IsOpen)
                port.Close();
            port.PortName = name;
            port.Open();
        }

        /// <summary>
        /// Reopens the port under its current name after a 500 ms pause.
        /// </summary>
        public override void Reopen()
        {
            if (port.IsOpen)
                port.Close();
            Thread.Sleep(500);
            port.Open();
        }

        public override int Read(int len, byte[] data)
        {
            int done = 0;
            try
            {
                // Each port.Read may return fewer bytes than asked, so it loops until len bytes
                // have arrived or a TimeoutException stops it.
                while (done < len)
                    done += port.Read(data, done, len - done);
            }
            catch (TimeoutException)
            {
            }
            // On a timeout this is the partial count, possibly 0, and the caller decides what that
            // means.
            return done;
        }

        public override int Write(int len, byte[] data)
        {
            // Drops any unread input, such as a late reply to an earlier command, before the new
            // request goes out.
            port.DiscardInBuffer();
            port.Write(data, 0, len);
            return len;
        }

        /// <summary>
        /// Reads until a 0 byte or a timeout; the 0 is not included.
        /// </summary>
        public override string ReadString()
        {
            var text = new StringBuilder();
            byte[] ch = new byte[1];
            // Each byte becomes one char by direct cast; a timeout ends the string early, so an
            // unanswered command yields "".
            while (Read(1, ch) == 1 && ch[0] != 0)
                text.Append((char)ch[0]);
            return text.ToString();
        }

        public override Detector GetDetector()
        {
            return detector;
        }

        public override void Dispose()
        {
            port.Dispose();
        }

        /// <summary>
        /// Probes every serial port for a device greeting, like FakeDetector does with its ports.
        /// </summary>
        private class SerialDetector : Detector
        {
            private readonly SerialIO io;
            private Thread thread;

            public SerialDetector(SerialIO io)
            {
                this.io = io;
            }

            public override void Run()
            {
                thread = new Thread(Find) { IsBackground = true };
                thread.Start();
            }

            public override void Abort()
            {
                thread?.Abort();
                thread = null;
            }

            private void Find()
            {
                // Holding the IO lock for the whole scan makes commands from other threads wait
                // until the scan ends.
                lock (io)
                {
                    Invoke(new Message(MessageID.Start, ""));
                    var found = new List<string>();
                    // A port that throws while opening or on WH is skipped, and one that answers
                    // without the expected prefix is not listed.
                    foreach (string name in SerialPort.GetPortNames())
                    {
                        Invoke(new Message(MessageID.Text, "Try connect to " + name));
                        try
                        {
                            io.Open(name);
                            if (Command.WH(io).StartsWith("SpectraPen"))
                                found.Add(name);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Clears the status text before the choice is offered.
                    Invoke(new Message(MessageID.Text, ""));
                    // The listener sets the index through MessageSelect; a negative index, which
                    // is also the result when no port matched, skips connecting.
                    int index = Select(found);
                    if (index >= 0)
                    {
                        io.Open(found[index]);
                        string hello = Command.WH(io);
                        string version = Command.VE(io);
                        // In boot mode DI is not sent and the configuration is reported as empty.
                        Invoke(new MessageConnect(hello, version, Utils.Util.IsBoot(hello) ? "" : Command.DI(io)));
                    }
                    Invoke(new Message(MessageID.End, ""));
                }
            }
        }
    }
}
