/*
 * Drives one device reached through an IO object: a detector raises connection messages, and every
 * message, whether from the detector or from this class, passes through DoMessage. DoMessage
 * updates the Ready, Busy and BootMode flags and then hands the message to OnMessage subscribers.
 * Long operations run on pool tasks and bracket their work with Start and End messages, so Busy
 * stays set while they run. A background thread polls the used-memory value each second while the
 * device is ready and idle. Firmware upload locks the IO object, moves the device into boot mode,
 * erases, writes numbered 256-byte packets and then returns the device to normal mode.
 */
using System;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

using log4net;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace DeviceLib
{
    public class Device : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the single instance that Get hands out.
        /// </summary>
        private static Device FDevice = null;

        public bool BootMode { get; private set; }
        public bool Busy { get; private set; }
        public bool Ready { get; private set; }
        public int MemoryLast { get; private set; }
        public int MemorySize { get; private set; }

        private Detector FDetector;
        private Thread FCheckSize;
        public event MessageEvent OnMessage;
        private IO FIO;

        public Config Cfg = new Config();

        /// <summary>
        /// Subscribes DoMessage to the detector so detector messages update this object's flags
        /// too, then starts the polling thread; IsBackground lets the process exit while that
        /// thread still loops.
        /// </summary>
        public Device(IO fio)
        {
            FIO = fio;
            BootMode = false;
            Ready = false;

            FDetector = FIO.GetDetector();
            FDetector.OnMessage += new MessageEvent(DoMessage);
            FCheckSize = new Thread(CheckMemLast);
            FCheckSize.IsBackground = true;
            FCheckSize.Start();
        }

        public void Dispose()
        {
            // The polling thread sends nothing once the device is no longer ready.
            Ready = false;
            // A new delegate for the same instance and method compares equal, so this removes the
            // subscription added in the constructor.
            FDetector.OnMessage -= new MessageEvent(DoMessage);
            FIO.Dispose();
        }

        /// <summary>
        /// Only the first call creates the device; later calls return that device and ignore their
        /// fio argument.
        /// </summary>
        public static Device Get(IO fio)
        {
            if (FDevice == null)
                FDevice = new Device(fio);
            return FDevice;
        }

        public void Connect()
        {
            // Stops a search that may still be running and starts a new one off the caller's
            // thread.
            Task.Factory.StartNew (() =>
            {
                FDetector.Abort();
                FDetector.Run();
            });
        }

        public void UploadFirmware(string name)
        {
            // Checked on the caller's thread, so a busy device fails at once with an exception
            // instead of inside the task.
            if (Busy == true)
                throw new Exception("Device is busy");

            if (!File.Exists(name))
                throw new Exception("File not exists");

            Task.Factory.StartNew(() =>
            {
                Invoke(new Message(MessageID.Start, "Upload Firmware"));
                try
                {
                    // The stream is disposed whether or not the upload throws; an error becomes an
                    // ERROR message, and End is sent in both cases, so Busy is cleared either way.
                    using (Stream fin = File.OpenRead(name))
                        UploadFirmware(fin);
                } catch(Exception e)
                {
                    log.Error(e);
                    Invoke(new Message(MessageID.ERROR, e.Message));
                }
                Invoke(new Message(MessageID.End, "Upload Firmware .. Finish"));
            });
        }

        public void MemoryRead()
        {
            if (Busy == true)
                throw new Exception("Device is busy");

            // Reads the memory size on the caller's thread; a size of zero returns without any
            // Start or End message.
            int size = Command.ML(FIO);
            if (size == 0)
                return;

            Task.Factory.StartNew(() =>
            {
                Invoke(new Message(MessageID.Start, "Memory Read"));
                try
                {
                    byte[] list = MemRead(size);
                    Invoke(new MessageData(list));
                } catch(Exception e)
                {
                    log.Error(e);
                    Invoke(new Message(MessageID.ERROR, e.Message));
                }
                Invoke(new Message(MessageID.End, "Memory Read .. Finish"));
            });
        }

        public void MemoryErase()
        {
            Task.Factory.StartNew(() =>
            {
                // Busy is set here before the Start message too, and on failure End is still sent
                // with an error text, so Busy ends false either way.
                Busy = true;
                try
                {
                    Invoke(new Message(MessageID.Start, "Memory Erase ..."));
                    Command.ME(FIO);
                    ReadMemLast();
                    Invoke(new Message(MessageID.End, "Memory Erased"));
                } catch(Exception e)
                {
                    log.Error(e);
                    Invoke(new Message(MessageID.ERROR, e.Message));
                    Invoke(new Message(MessageID.End, "Memory Erase .. Error"));
                }

                Busy = false;
            });
        }

        private byte[] MemRead(int size)
        {
            // Turns each percentage reported by the read into a Progress message.
            Command.Progress progress = delegate(int percent)
            {
                Invoke(new Message(MessageID.Progress, string.Format("Memory Read {0}%", percent)));
            };

            byte[] list = new byte[size];
            try
            {
                Command.MR(FIO, list, 0, size, progress);
            } catch(Exception e)
            {
                // A failed read is not handed on as data.
                log.Error(e);
                throw;
            }
            return list;
        }

        /// <summary>
        /// Catches exceptions raised while updating state, such as a failed configuration or memory
        /// read on Connect, so the calling task or polling thread keeps running.
        /// </summary>
        private void Invoke(Message msg)
        {
            try
            {
                DoMessage(msg);
            } catch(Exception e)
            {
                log.Error(e);
            }
        }

        private void DoMessage(Message msg)
        {
            switch(msg.ID)
            {
                case MessageID.Connect:
                    Ready = true;
                    // ReadConfigure sets BootMode from the message before it is tested below; in
                    // boot mode the memory values are not read.
                    ReadConfigure(msg as MessageConnect);
                    if (BootMode == false)
                    {
                        ReadMemLast();
                        ReadMemSize();
                    }
                    break;

                case MessageID.Disconnect:
                    Ready = false;
                    break;

                case MessageID.Start:
                    Busy = true;
                    break;

                case MessageID.End:
                    Busy = false;
                    break;
            }

            // Subscriber exceptions are logged and shown in a message box instead of reaching the
            // sender.
            try
            {
                if (OnMessage != null)
                    OnMessage(msg);
            } catch(Exception e)
            {
                log.Error(e);
                MessageBox.Show(e.ToString());
            }
        }

        private void CheckMemLast()
        {
            while (true)
            {
                Thread.Sleep(1000);
                // Detector Start and End messages also toggle Busy, so polling pauses during a
                // search as well as during uploads, reads and erases.
                if (Ready == true)
                    if (Busy == false)
                    {
                        // A failed read is ignored, and the Check message still goes out with the
                        // previous MemoryLast.
                        try { ReadMemLast(); } catch { }
                        Invoke(new Message(MessageID.Check, "Memory Last"));
                    }
            }
        }

        private void ReadMemLast()
        {
            MemoryLast = Command.ML(FIO);
        }

        private void ReadMemSize()
        {
            MemorySize = Command.MS(FIO);
        }

        private void ReadConfigure(MessageConnect msg)
        {
            BootMode = msg.BootMode;
            if (BootMode == false)
            {
                // Configuration is read only in normal mode; in boot mode Cfg keeps its earlier
                // values.
                string str = Command.DI(FIO);
                log.Info("ReadConfiguration:" + str);
                Cfg.Deserialize(str);
            }
        }

#region UpLoad

        private void UploadFirmware(Stream bin)
        {
            // Each packet is a two-byte packet number, 256 data bytes and one checksum byte, 259
            // bytes in all.
            int dataSize = 256;
            int packSize = 2 + dataSize;
            lock (FIO)
            {
                if (BootMode == false)
                    SwitchToBoot();

                // BootMode changes only through the connect message raised by SwitchToBoot, so
                // this fails when that message does not report boot mode.
                if (BootMode == false)
                    throw new Exception("Device is not in boot mode");

                if (!ProgErase())
                    throw new Exception("Error in command PE");

                // An empty file skips the loop, so the percentage below never divides by zero.
                int remainingData = (Int32)bin.Length;
                int fileSize = remainingData;
                int Address = 0;
                Byte[] Pack = new Byte[packSize + 1];

                while (remainingData > 0)
                {
                    int SendSize = (remainingData > dataSize) ? dataSize : remainingData;
                    // The packet number goes high byte first: packet 300 is sent as 1 and 44.
                    Pack[0] = (Byte)(Address / 256);
                    Pack[1] = (Byte)(Address % 256);
                    bin.Read(Pack, 2, SendSize);
                    Byte CheckSum = 0;
                    for (int i = 0; i < packSize; i++)
                        CheckSum += Pack[i];
                    // Makes all 259 bytes sum to zero modulo 256: a sum of 55 gives 201, and a sum
                    // of 0 gives 256, which casts to 0.
                    Pack[packSize] = (Byte)(256 - CheckSum);

                    if (!ProgramWrite(Pack))
                        throw new Exception("Error in command PW");

                    Address++;
                    remainingData -= SendSize;
                    // For a 600-byte file the three packets report 43, 85 and 100 percent.
                    int Percent = (int)Math.Round(100 - 100.0f * remainingData / fileSize);
                    Invoke(new Message(MessageID.Progress, string.Format("Upload {0}%", Percent)));
                }

                if (!ProgramComplete())
                    throw new Exception("Error in command PC");

                SwitchToNormal();
            }
        }

        private void SwitchToNormal()
        {
            Command.RN(FIO);
            Thread.Sleep(500);

            FIO.Reopen();
            string hello = Command.WH(FIO);
            string ver = Command.VE(FIO);

            string config = Command.DI(FIO);
            // This connect message runs through DoMessage, which resets BootMode and, in normal
            // mode, reloads Cfg and the memory values.
            Invoke(new MessageConnect(hello, ver, config));
        }

        private bool ProgramComplete()
        {
            return Command.PC(FIO);
        }

        private bool ProgramWrite(Byte[] data)
        {
            return Command.PW(FIO, data);
        }

        private bool ProgErase()
        {
            return Command.PE(FIO);
        }

        private void SwitchToBoot()
        {
            if (BootMode == true)
                return;

            Command.SwitchToBoot(FIO);
            FIO.Reopen();
            string hello = Command.WH(FIO);
            string ver = Command.VE(FIO);

            string config = "";
            // No configuration is sent in boot mode; DoMessage takes BootMode from this message,
            // and the caller checks it afterwards.
            Invoke(new MessageConnect(hello, ver, config));
        }

#endregion
    }
}
