/*
 * Emulates a device's serial command protocol entirely in memory. The host sends a command through
 * Write, which matches its leading ASCII bytes to a handler. Most handlers clear Respond and build
 * a new reply. The host then drains that reply through Read or ReadByte, which advance the shared
 * Offset cursor. Replies are either bare text, or typed records (a type byte, a 4-byte count, then
 * the payload) closed by a 0 end byte. The constructor fills a byte image with stored spectra that
 * the ML, MR, MS and ME commands expose, and RC1 uses a background task plus AwaitRespond to
 * deliver a delayed second answer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;

namespace DeviceLib
{
    using System.Collections.Generic;
    using Unit.GPS;

    // Emulate the LM500 VIS hardware
    public class FakeHardware
    {
        /// <summary>
        /// Read cursor into Respond: Clear resets it to 0, and Read and ReadByte advance it past
        /// the bytes they hand out.
        /// </summary>
        private int Offset;
        /// <summary>
        /// Selects the WH reply text; Port, RB and RN all set it.
        /// </summary>
        private bool BootMode;

        /// <summary>
        /// Served by RITG and replaced by RITS; the constructor starts it at 10.
        /// </summary>
        private long integrationTime;
        /// <summary>
        /// Next free byte in Memory, which equals the number of bytes of stored spectra.
        /// InsertSpectrum advances it, MemErase resets it to 0, and the ML command reports it.
        /// </summary>
        private int ML;

        /// <summary>
        /// Assigning a port also sets BootMode: only the exact name "COM3" turns it on, and any
        /// other name turns it off. Later RB or RN commands can still change the flag.
        /// </summary>
        public string Port
        {
            get => FPort;
            set
            {
                FPort = value;
                BootMode = value == "COM3";
            }
        }

        /// <summary>
        /// With this default name BootMode stays false until a port is assigned.
        /// </summary>
        private string FPort = "COM1";
        /// <summary>
        /// Reply bytes waiting for the host; handlers fill it and Read or ReadByte drain it from
        /// Offset.
        /// </summary>
        private List<byte> Respond = new List<byte>();
        /// <summary>
        /// Spectra are stored back to back from address 0 in this 0x10000-byte (65536) image, the
        /// size that MS reports. MR reads its bytes from here.
        /// </summary>
        private byte[] Memory = new byte[0x10000];
        /// <summary>
        /// Holds the delayed RC1 reply: WaitPAR's continuation fills it after the wait, and the
        /// next RC1 moves it into Respond.
        /// </summary>
        private List<byte> AwaitRespond = new List<byte>();

        /// <summary>
        /// Six constants returned by RC5 and overwritten by RC6.
        /// </summary>
        private double[] constants = new double[] {0, 1, 0, 0, 0, 0};


        private enum ID
        {
            Unknown,
            Time,
            Spectrum
        }

        /// <summary>
        /// Stores eight spectra in order: three scopes, then a reference, then a transmittance and
        /// an absorbance that both carry the reference's returned address, then two more scopes.
        /// The other six are given reference 0.
        /// </summary>
        public FakeHardware()
        {
            integrationTime = 10;
            InsertSpectrum(0, Spectrum.TypeID.Scope);
            InsertSpectrum(0, Spectrum.TypeID.Scope);
            InsertSpectrum(0, Spectrum.TypeID.Scope);
            var r = InsertSpectrum(0, Spectrum.TypeID.Reference);
            InsertSpectrum(r, Spectrum.TypeID.Transmittance);
            InsertSpectrum(r, Spectrum.TypeID.Absorbance);
            InsertSpectrum(0, Spectrum.TypeID.Scope);
            InsertSpectrum(0, Spectrum.TypeID.Scope);
        }

        /// <summary>
        /// Builds a spectrum with generated data, its type, its reference and a fixed GPS position,
        /// and serializes it at ML. The MemoryStream covers only the unused tail of Memory, so the
        /// write cannot touch earlier spectra; a spectrum that does not fit throws, because that
        /// stream cannot grow. Returns ML plus FakeSaveTo's result, then moves ML past every byte
        /// written.
        /// </summary>
        private int InsertSpectrum(int reference, Spectrum.TypeID t)
        {
            Spectrum sp = new Spectrum(DateTime.Now);
            sp.GenData();
            sp.ID = t;
            sp.Reference = reference;
            sp.Gps = new GpsItem(sp.Time, new GpsCoor(10, 102, 'v'), new GpsCoor(10, 102, 'd'));
            using (Stream ms = new MemoryStream(Memory, ML, Memory.Length - ML))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                int address = ML + sp.FakeSaveTo(bw);
                // Position counts from the start of the tail segment, so it is exactly the number
                // of bytes this spectrum used.
                ML += (int) ms.Position;
                return address;
            }
        }


        /// <summary>
        /// Zeroes the whole image but leaves ML unchanged, whereas ME resets ML and keeps the
        /// bytes.
        /// </summary>
        public void memoryErase()
        {
            Array.Clear(Memory, 0, Memory.Length);
        }

        /// <summary>
        /// Copies up to len bytes of the pending reply into data, starting at the cursor, and
        /// returns how many it copied. Example: with a 10-byte reply, Offset 4 and len 8, len is
        /// cut to 6, bytes 4–9 are copied, Offset becomes 10, and further calls return 0.
        /// </summary>
        public int Read(int len, byte[] data)
        {
            int size = Respond.Count;
            if ((Offset + len) >= size)
                len = size - Offset;

            Array.Copy(Respond.ToArray(), Offset, data, 0, len);

            Offset += len;

            return len;
        }

        /// <summary>
        /// Each command pattern differs from every other at some byte it checks, so at most one
        /// handler runs per call. An unknown command, or one shorter than 2 bytes, leaves the
        /// previous reply readable. The method returns len in every case, as if all the bytes were
        /// taken; only RC1's delayed part runs after it returns.
        /// </summary>
        public int Write(int len, byte[] data)
        {
            if (len >= 2)
            {
                // write hardware rutine
                if (data[0] == 'W' && data[1] == 'H') WH(); // read String
                if (data[0] == 'V' && data[1] == 'E') VE(); // read String
                if (data[0] == 'D' && data[1] == 'I') DI(); // read String
                if (data[0] == 'R' && data[1] == 'B') RunBoot();
                if (data[0] == 'P' && data[1] == 'E') ProgramErase();
                if (data[0] == 'P' && data[1] == 'W') ProgramWrite(len, data);
                if (data[0] == 'P' && data[1] == 'C') ProgramComplete();
                if (data[0] == 'R' && data[1] == 'N') RunNormal();
                // memory handling
                if (data[0] == 'M' && data[1] == 'L') MemLast();
                if (data[0] == 'M' && data[1] == 'R') ReadMem(data);
                if (data[0] == 'M' && data[1] == 'S') MemSize();
                if (data[0] == 'M' && data[1] == 'E') MemErase();

                // app handling
                if (data[0] == 'O' && data[1] == 'C') OC(); // OC query
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '1') WaitPAR();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '2') SCOPE();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '3') GetTime();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '4') SetTime();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '5') GetDoubleConst();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '6') SetDoubleConst(data);
                if (data[0] == 'R' && data[1] == 'I' && data[2] == 'T' && data[3] == 'S') SetIntegrationTime(data);
                if (data[0] == 'R' && data[1] == 'I' && data[2] == 'T' && data[3] == 'G') GetIntegrationTime();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '8' && data[3] == '2' && data[4] == '3' && data[5] == '4')
                    GetCheckBoxValue();
                if (data[0] == 'R' && data[1] == 'C' && data[2] == '9' && data[3] == '2' && data[4] == '3' && data[5] == '4')
                    GetTrackBarValue();
                if (data[0] == 'R' && data[1] == 'D' && data[2] == '1' && data[3] == '2' && data[4] == '3' && data[5] == '4')
                    GetTrackBarValues();
                if (data[0] == 'R' && data[1] == 'H' && data[2] == '2' && data[3] == '2' && data[4] == '3' && data[5] == '5')
                    SetTrackBarValue();
                if (data[0] == 'R' && data[1] == 'G' && data[2] == '1' && data[3] == '2' && data[4] == '3' && data[5] == '5')
                    SetCheckBoxValue();
                if (data[0] == 'R' && data[1] == 'F' && data[2] == '2' && data[3] == '2' && data[4] == '4' && data[5] == '4')
                    SetTrackBarValues();
            }

            return len;
        }

        /// <summary>
        /// Returns the next reply byte (0–255) and advances the cursor, or -1 once the reply is
        /// used up. Replies without an end byte therefore end on -1.
        /// </summary>
        public int ReadByte()
        {
            var ret = -1;

            var size = Respond.Count;
            if (Offset < size)
            {
                ret = Respond[Offset];
                Offset++;
            }

            return ret;
        }

        /// <summary>
        /// Handles ME: after a 200 ms pause it drops the pending reply, sends nothing back, and
        /// rewinds ML so that MS and ML describe an empty store. The bytes in Memory stay as they
        /// were.
        /// </summary>
        public void MemErase()
        {
            Thread.Sleep(200);

            Clear();
            ML = 0;
        }

        /// <summary>
        /// Parses "MR", a decimal start address, one separator byte and a decimal end address, then
        /// appends Memory[start..end) to the reply without clearing it first. Data goes out in
        /// blocks of at most 256 bytes, each followed by a checksum byte, with no end byte.
        /// Example: start 0 and end 300 give a 256-byte block plus its checksum, then a 44-byte
        /// block plus its checksum, 302 bytes in all.
        /// </summary>
        private void ReadMem(byte[] data)
        {
            var offset = 2;
            var digits = "";
            for (; char.IsNumber((char) data[offset]); ++offset) digits += (char) data[offset];
            // Skips the single character between the two numbers, whatever it is.
            ++offset;
            int address = Convert.ToInt32(digits), remaining;

            digits = "";
            for (; char.IsNumber((char) data[offset]); ++offset) digits += (char) data[offset];
            // If end is not above start, remaining is 0 or less, the loop never runs and nothing
            // is appended.
            remaining = Convert.ToInt32(digits) - address;

            while (remaining > 0)
            {
                var count = remaining > 256 ? 256 : remaining;
                byte checksum = 0;
                var block = new byte[count];
                for (var i = 0; i < count; ++i)
                {
                    block[i] = Memory[address + i];
                    checksum += block[i];
                    AddByte(block[i]);
                }

                // The block sum plus this checksum is 0 modulo 256. Example: bytes that sum to
                // 0x30 give 0xD0, and a sum of 0 gives 0.
                checksum = (byte) ((256 - checksum) & 0xff);
                AddByte(checksum);

                remaining -= count;
                address += count;
            }
        }

        private void MemSize()
        {
            Clear();
            AddText(Memory.Length.ToString());
        }

        /// <summary>
        /// Sends ML as decimal text with no end byte; this is how many bytes of stored spectra MR
        /// can fetch from address 0.
        /// </summary>
        private void MemLast()
        {
            Clear();
            AddText(ML.ToString());
        }

        /// <summary>
        /// The PE, PW and PC replies are plain "OK" with no end byte.
        /// </summary>
        private void ProgramComplete()
        {
            Clear();
            AddText("OK");
        }

        /// <summary>
        /// Waits 10 ms and acknowledges; the payload is neither examined nor stored.
        /// </summary>
        private void ProgramWrite(int len, byte[] data)
        {
            Thread.Sleep(10);

            Clear();
            AddText("OK");
        }

        private void OC()
        {
            Clear();

            // Reads online.xml next to the executable, which is where CheckIfFileExist places it.
            // The frame is a text record (its type byte, a 4-byte little-endian length, the ASCII
            // text), then the 0 end byte. The character count equals the byte count only for ASCII
            // text.
            var text = File.ReadAllText(Path.GetDirectoryName(Application.ExecutablePath) + "\\online.xml");

            // The length is written as the int's 4 bytes in machine byte order.
            var lengthByte = BitConverter.GetBytes(text.Length);
            var xml = Encoding.ASCII.GetBytes(text);

            AddByte((byte) Command.ValueID.Str);
            for (var i = 0; i < lengthByte.Length; ++i) AddByte(lengthByte[i]);
            for (var i = 0; i < xml.Length; ++i) AddByte(xml[i]);

            AddEndByte();
        }

        /// <summary>
        /// " -Boot" is added to the name while BootMode is set, so the reply tells boot mode from
        /// normal mode.
        /// </summary>
        private void WH()
        {
            Clear();
            var text = "SpectraPen";
            if (BootMode) text += " -Boot";
            AddText(text);
            AddEndByte();
        }

        /// <summary>
        /// Fixed version text, closed by the end byte.
        /// </summary>
        private void VE()
        {
            Clear();
            var text = "1.4.0.0";
            AddText(text);
            AddEndByte();
        }

        /// <summary>
        /// Fixed descriptor text in a JSON-like form with unquoted keys, closed by the end byte.
        /// </summary>
        private void DI()
        {
            Clear();
            var text =
                "{device:{type:\"LM500-VIS\",front:\"Cosine corrector\",hw:\"2\",spectrometer:\"C11009MA\",led:\"-\",filters:\"-\",fw:\"12\",sconst:[3.2412E+02,1.8882E+00,1.1691E-05,-1.1118E-06,2.2360E-10,1.4351E-12],iconst:[6.6749E-04,-6.3284E-02,1.9865E-03,-3.1659E-05,2.7552E-07,-1.3186E-09,3.2679E-12,-3.2824E-15],lconst:[8.2007E-01,0.0000E+00,-2.9253E-10,2.2595E-15],tconst:[-2.2099E-07],serial:\"SN-SP-037\"}}";
            AddText(text);
            AddEndByte();
        }

        private string RealOnlineConfig()
        {
            return
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<online width=\"900\" height=\"450\"> <!-- size of test form and OnlineControl -->" +
                "<tabpage caption=\"Irradiance\"> <!-- name of MainTabPage-->" +
                "<control caption=\"Get\" type=\"vector\" y=\"1\" x=\"1\" name=\"Irradiance\" width=\"125\" height=\"100\" timer=\"\"><command>RC\" OC_GET_SCOPE_STR \"</command></control>" +
                "<graf height=\"455\" width=\"760\" y=\"1\" x=\"130\"><page caption=\"Irradiance\" name=\"Irradiance\"><axisx caption=\"lambda\" constants=\"3.2457E+02;1.88E+00;4.0129E-05;-1.52E-06;2.38E-09;-1.71E-12\"><command>RC\" OC_GET_WAVE_CALIB_STR \"</command></axisx><axisy caption=\"uW/cm2/nm\"/></page></graf>" +
                "</tabpage>" +
                "<tabpage caption=\"Photon flux density\">" +
                "<control caption=\"Get\" type=\"vector\" y=\"1\" x=\"1\" name=\"Photon flux density\" width=\"125\" height=\"100\" timer=\"\"><command>RC\" OC_GET_SCOPE_UE_STR \"</command></control>" +
                "<graf height=\"455\" width=\"760\" y=\"1\" x=\"130\"><page caption=\"Photon flux density\" name=\"Photon flux density\"><axisx caption=\"lambda\" constants=\"3.2457E+02;1.88E+00;4.0129E-05;-1.52E-06;2.38E-09;-1.71E-12\"><command>RC\" OC_GET_WAVE_CALIB_STR \"</command></axisx><axisy caption=\"umol/m2/s/nm\"/></page></graf>" +
                "</tabpage>" +
                "<tabpage caption=\"PAR\">" +
                "<control caption=\"Get PAR\" type=\"single\" y=\"1\" x=\"1\" name=\"PAR\" width=\"125\" height=\"100\" timer=\"\"><command>RC\" OC_GET_PAR_STR \"</command></control>" +
                "<graf height=\"455\" width=\"760\" y=\"1\" x=\"130\"><page caption=\"PAR\" name=\"PAR\"><axisx caption=\"time\" constants=\"\"><command></command></axisx><axisy caption=\"umol/m2/s/nm\"/></page></graf>" +
                "</tabpage>" +
                "<tabpage caption=\"Settings\">" +
                "<control name=\"Time synchronization\" caption=\"Sync\" x=\"1\" y=\"1\" type=\"dateTime\" width=\"125\" height=\"150\">" +
                "<command>RC\" OC_GET_TIME_STR \"</command>" +
                "<command>RC\" OC_SET_TIME_STR \"</command><!-- passed as parametr -->" +
                "</control>" +
                "<control name=\"Set\" caption=\"TracbarControl1\" x=\"1\" y=\"225\" type=\"trackBar\" width=\"125\" height=\"225\"><trackBarParam name=\"average\" caption=\"Average\" min=\"1\" max=\"10\" dataType=\"2\"><command>RC\" OC_GET_AVERAGE_STR \"</command><command>RC\" OC_SET_AVERAGE_STR \"</command></trackBarParam></control>" +
                "<control name=\"Set\" caption=\"TracbarControl2\" x=\"150\" y=\"225\" type=\"trackBar\" width=\"125\" height=\"225\"><trackBarParam name=\"Wavelength start\" caption=\"Wavelength start\" min=\"340\" max=\"780\" dataType=\"2\"><command>RC\" OC_GET_WAVE_START_STR \"</command><command>RC\" OC_SET_WAVE_START_STR \"</command></trackBarParam><trackBarParam name=\"Wavelength stop\" caption=\"Wavelength stop\" min=\"340\" max=\"780\" dataType=\"2\"><command>RC\" OC_GET_WAVE_STOP_STR \"</command><command>RC\" OC_SET_WAVE_STOP_STR \"</command></trackBarParam></control>" +
                "<control name=\"Set\" caption=\"TracbarControl\" x=\"280\" y=\"225\" type=\"trackBar\" width=\"125\" height=\"225\"><trackBarParam name=\"inttime\" caption=\"Integration time[ms]\" min=\"0\" max=\"10000\" dataType=\"2\" control=\"Scope\"><command>RC\" OC_GET_INTTIME_STR \"</command><command>RC\" OC_SET_INTTIME_STR \"</command></trackBarParam></control>" +
                "</tabpage>" +
                "<tabpage caption=\"Calibration\">" +
                "<control name=\"wave\" caption=\"Wavelength calibration\" x=\"1\" y=\"1\" type=\"calibration\" width=\"900\" height=\"150\" readonly=\"true\"><command>RC\" OC_GET_WAVE_CALIB_STR \"</command> <!--Get constant-->" +
                "<command>RC\" OC_SET_WAVE_CALIB_STR \"</command> <!--Set constant-->" +
                "</control>" +
                "<control name=\"lin\" caption=\"Linearity calibration\" x=\"1\" y=\"155\" type=\"calibration\" width=\"900\" height=\"150\" readonly=\"false\"><command>RC\" OC_GET_LIN_CALIB_STR \"</command> <!--Get constant-->" +
                "<command>RC\" OC_SET_LIN_CALIB_STR \"</command> <!--Set constant-->" +
                "</control>" +
                "<control name=\"lin\" caption=\"Radiometric calibration\" x=\"1\" y=\"309\" type=\"calibration\" width=\"900\" height=\"150\" readonly=\"false\"><command>RC\" OC_GET_INT_CALIB_STR \"</command> <!--Get constant-->" +
                "<command>RC\" OC_SET_INT_CALIB_STR \"</command> <!--Set constant-->" +
                "</control>" +
                "</tabpage>" +
                "</online>";
        }

        /// <summary>
        /// RB and RN only switch the mode flag and leave Respond alone, so the previous reply stays
        /// readable.
        /// </summary>
        private void RunBoot()
        {
            BootMode = true;
        }

        private void RunNormal()
        {
            BootMode = false;
        }

        private void ProgramErase()
        {
            Clear();
            AddText("OK");
        }

        /// <summary>
        /// Drops the pending reply and rewinds the cursor. Handlers call it first so that a new
        /// reply never follows leftover bytes.
        /// </summary>
        public void Clear()
        {
            Respond.Clear();
            Offset = 0;
        }

        /// <summary>
        /// Each char is cast to a byte, which keeps only its low 8 bits, so the text goes out one
        /// byte per character.
        /// </summary>
        private void AddText(string text)
        {
            for (var i = 0; i < text.Length; ++i) Respond.Add((byte) text[i]);
        }

        private void AddByte(byte b)
        {
            Respond.Add(b);
        }

        /// <summary>
        /// Counts the whole reply, including bytes already read past Offset.
        /// </summary>
        public int BytesToRead()
        {
            return Respond.Count;
        }

        private void PAR()
        {
            Clear();

            var type = (byte) Command.ValueID.Uint;
            var count = 1;
            var number = 100u;
            var countBytes = BitConverter.GetBytes(count);
            var num = BitConverter.GetBytes(number);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            type = (byte) Command.ValueID.Float;
            var value = (float) new Random().Next(10000, 50000);
            num = BitConverter.GetBytes(value);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            AddEndByte();
        }

        /// <summary>
        /// RC1 works in two phases. The first call replies at once with type 0x07 and 5000. After
        /// about 3 s, the PAR reply is parked in AwaitRespond. A later RC1 delivers that parked reply
        /// and its end byte in place of any earlier reply. Because the method is async void,
        /// Write returns right after the first reply is queued.
        /// </summary>
        private async void WaitPAR()
        {
            if (AwaitRespond.Count != 0)
            {
                Clear();
                Respond.AddRange(AwaitRespond.ToArray());
                AwaitRespond.Clear();
                return;
            }
            
            Clear();
            
            // Unlike the records elsewhere, this one has no count field: the type byte is followed
            // directly by the 4 bytes of 5000.
            var type = (byte) Command.ValueID.Wait;
            var time = 5000;
            var timeBytes = BitConverter.GetBytes(time);

            AddByte(type);
            for (var i = 0; i < timeBytes.Length; ++i) AddByte(timeBytes[i]);
            
            AddEndByte();
        
            // The await hands control back to Write after the first reply; the code below runs
            // once the task finishes.
            var reply = await WaitingAsync();

            AwaitRespond.AddRange(reply);
            // The end byte is parked with the reply, so delivering it needs no AddEndByte.
            AwaitRespond.Add(0x00);
        }

        /// <summary>
        /// Runs on a thread-pool task that spins for about 3 s. It then builds two records: a Uint
        /// record with count 1 holding 100, and a Float record with count 1 holding a random whole
        /// number from 10000 to 49999.
        /// </summary>
        private Task<byte[]> WaitingAsync()
        {
            return Task<byte[]>.Factory.StartNew(() =>
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                do
                {
                } while (stopwatch.Elapsed.Seconds < 3);

                var message = new List<byte>();
                stopwatch.Stop();
                var type = (byte) Command.ValueID.Uint;
                var count = 1;
                var number = 100u;
                var countBytes = BitConverter.GetBytes(count);
                var num = BitConverter.GetBytes(number);

                // The reply is built apart from Respond, which the host may be reading meanwhile.
                message.Add(type);
                message.AddRange(countBytes);
                message.AddRange(num);

                type = (byte) Command.ValueID.Float;
                var value = (float) new Random().Next(10000, 50000);
                num = BitConverter.GetBytes(value);

                message.Add(type);

                message.AddRange(countBytes);
                message.AddRange(num);

                return message.ToArray();
            });
        }

        private void GetIntegrationTime()
        {
            Clear();

            var type = (byte) Command.ValueID.Uint;
            var count = 1;
            // The value is written as 4 bytes, as an int record holds, after a count of 1.
            var number = (uint) integrationTime;
            var countBytes = BitConverter.GetBytes(count);
            var num = BitConverter.GetBytes(number);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            AddEndByte();
        }

        /// <summary>
        /// Takes bytes from index 9 up to, but not including, the last byte. After the 4-byte
        /// "RITS" this skips five more bytes, and ToInt32 reads the first four taken, in machine
        /// byte order. Example: 14 bytes of data give indices 9–12. With fewer than four such bytes
        /// ToInt32 throws. There is no Clear, so the end byte is appended to whatever reply is
        /// still pending.
        /// </summary>
        private void SetIntegrationTime(byte[] data)
        {
            var toread = new List<byte>();
            for (var i = 9; i < data.Length - 1; i++) toread.Add(data[i]);
            integrationTime = BitConverter.ToInt32(toread.ToArray(), 0);

            AddEndByte();
        }

        /// <summary>
        /// Replies with a Uint record holding 100, then a Float record of 256 random values from
        /// 1.1234 to 5.1455, then the end byte. That is 9 + 1029 + 1 = 1039 bytes.
        /// </summary>
        private void SCOPE()
        {
            Clear();

            var type = (byte) Command.ValueID.Uint;
            var count = 1;
            var number = 100u;
            var countBytes = BitConverter.GetBytes(count);
            var num = BitConverter.GetBytes(number);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            var pixel = 256;
            var scope = new float[pixel];

            type = (byte) Command.ValueID.Float;
            var random = new Random();
            for (var i = 0; i < scope.Length; ++i) scope[i] = random.Next(11234, 51456) / 10000f;
            var scopeByte = new byte[scope.Length * 4];
            // The count for this record is 256, not 1.
            countBytes = BitConverter.GetBytes(scope.Length);
            // BlockCopy copies the raw float bytes in machine order, 4 per value, giving 1024
            // bytes.
            Buffer.BlockCopy(scope, 0, scopeByte, 0, scopeByte.Length);

            AddByte(type);
            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < scopeByte.Length; ++i) AddByte(scopeByte[i]);

            AddEndByte();
        }

        /// <summary>
        /// Sends a Ushort record with count 6: year, month, day, hour and minute from the local
        /// clock, then the constant 3 in the last slot. The six values take 12 bytes after the
        /// count.
        /// </summary>
        private void GetTime()
        {
            Clear();

            var type = (byte) Command.ValueID.Ushort;
            ushort[] time = {
                Convert.ToUInt16(DateTime.Now.Year),
                Convert.ToUInt16(DateTime.Now.Month),
                Convert.ToUInt16(DateTime.Now.Day),
                Convert.ToUInt16(DateTime.Now.Hour),
                Convert.ToUInt16(DateTime.Now.Minute),
                Convert.ToUInt16(3)
            };

            var timeByte = new byte[time.Length * sizeof(ushort)];
            Buffer.BlockCopy(time, 0, timeByte, 0, timeByte.Length);
            var timeSize = BitConverter.GetBytes(time.Length);

            AddByte(type);
            for (var i = 0; i < timeSize.Length; ++i) AddByte(timeSize[i]);
            for (var i = 0; i < timeByte.Length; ++i) AddByte(timeByte[i]);

            AddEndByte();
        }

        /// <summary>
        /// Acknowledges RC4 with a Str record holding "OK": the type byte, the length 2 as 4 bytes,
        /// two ASCII bytes and the end byte. The time the host sends is not read.
        /// </summary>
        private void SetTime()
        {
            Clear();

            var type = (byte) Command.ValueID.Str;
            var message = "OK";
            var messageSize = BitConverter.GetBytes(message.Length);
            var messageByte = Encoding.ASCII.GetBytes(message.ToCharArray());

            AddByte(type);
            for (var i = 0; i < messageSize.Length; ++i) AddByte(messageSize[i]);
            for (var i = 0; i < messageByte.Length; ++i) AddByte(messageByte[i]);

            AddEndByte();
        }

        private void SetConst()
        {
            Clear();

            var type = (byte) Command.ValueID.Str;
            var message = "OK";
            var messageSize = BitConverter.GetBytes(message.Length);
            var messageByte = Encoding.ASCII.GetBytes(message.ToCharArray());

            AddByte(type);
            for (var i = 0; i < messageSize.Length; ++i) AddByte(messageSize[i]);
            for (var i = 0; i < messageByte.Length; ++i) AddByte(messageByte[i]);

            AddEndByte();
        }

        private void SetDoubleConst(byte[] data)
        {
            // Starts right after "RC6". At each 0x05 type byte, it skips that byte and the 4-byte
            // count, then reads an 8-byte double; any other byte is skipped. It stops after six
            // values or where no whole record is left, so fewer values set only the first ones.
            var offset = 3;
            var i = 0;
            // 13 bytes make one whole record: a type byte, a 4-byte count and an 8-byte double.
            while (offset + 13 <= data.Length)
            {
                if (data[offset] == (byte) Command.ValueID.Double)
                {
                    offset += 5;
                    constants[i] = BitConverter.ToDouble(data, offset);
                    offset += 8;
                    i++;
                    if (i == constants.Length) break;
                }
                else offset++;
            }

            // There is no Clear here, so the end byte follows whatever reply is still pending.
            AddEndByte();
        }

        /// <summary>
        /// Sends each constant as its own record (a type byte, count 1 and 8 bytes), then one end
        /// byte: 6 × 13 + 1 = 79 bytes. Values stored by RC6 come back here.
        /// </summary>
        private void GetDoubleConst()
        {
            Clear();

            var response = new List<byte>();
            foreach (var num in constants)
            {
                response.Add((byte) Command.ValueID.Double);
                response.AddRange(BitConverter.GetBytes(1));
                response.AddRange(BitConverter.GetBytes(num));
            }

            var resp = response.ToArray();
            for (var i = 0; i < resp.Length; ++i) AddByte(resp[i]);

            AddEndByte();
        }

        private void GetConst()
        {
            Clear();

            var message = new List<byte>();

            var IDchar = (byte) Command.ValueID.Str;
            var root = "third";
            message.Add(IDchar);
            message.AddRange(BitConverter.GetBytes(root.Length));
            message.AddRange(Encoding.ASCII.GetBytes(root));

            var IDdouble = (byte) Command.ValueID.Double;
            var form = 3.2357098663e-09;
            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(form));

            var IDnum = (byte) Command.ValueID.Uint;
            var num = 2;
            message.Add(IDnum);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(num));

            var IDshort = (byte) Command.ValueID.Ushort;
            var snum = (ushort) 4;
            message.Add(IDshort);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(snum));

            var constants = new double[] { 3.23571445342e+008,
                3.23571445342e+008,
                3.23571445342e+008,
                3.23571445342e+008,
                3.23571445342e+008,
                3.23571445342e+008 };
            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[0]));

            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[1]));

            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[2]));

            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[3]));

            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[4]));

            message.Add(IDdouble);
            message.AddRange(BitConverter.GetBytes(1));
            message.AddRange(BitConverter.GetBytes(constants[5]));

            var resp = message.ToArray();
            for (var i = 0; i < resp.Length; ++i) AddByte(resp[i]);

            AddEndByte();
        }

        /// <summary>
        /// Sends a Uint record with count 1 holding a random value from 0 to 98, because Next's
        /// upper bound is exclusive.
        /// </summary>
        private void GetTrackBarValue()
        {
            Clear();

            var type = (byte) Command.ValueID.Uint;
            var count = 1;
            var number = (uint) new Random().Next(0, 99);
            var countBytes = BitConverter.GetBytes(count);
            var num = BitConverter.GetBytes(number);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            AddEndByte();
        }

        /// <summary>
        /// Sends a Str record whose 4-byte length is 1 and whose text is "1".
        /// </summary>
        private void GetCheckBoxValue()
        {
            Clear();

            var type = (byte) Command.ValueID.Str;
            var count = 1;
            var number = "1";
            var countBytes = BitConverter.GetBytes(count);
            var num = Encoding.ASCII.GetBytes(number);

            AddByte(type);

            for (var i = 0; i < countBytes.Length; ++i) AddByte(countBytes[i]);
            for (var i = 0; i < num.Length; ++i) AddByte(num[i]);

            AddEndByte();
        }

        /// <summary>
        /// Sends eight Uint records of 9 bytes each, holding random values from 0 to 98, then one
        /// end byte. There is no Clear, so these 73 bytes are appended to whatever reply is
        /// pending.
        /// </summary>
        private void GetTrackBarValues()
        {
            var random = new Random();
            for (var i = 0; i < 8; i++)
            {
                var type = (byte) Command.ValueID.Uint;
                var count = 1;
                var number = (uint) random.Next(0, 99);
                var countBytes = BitConverter.GetBytes(count);
                var num = BitConverter.GetBytes(number);

                AddByte(type);

                for (var j = 0; j < countBytes.Length; ++j) AddByte(countBytes[j]);
                for (var j = 0; j < num.Length; ++j) AddByte(num[j]);
            }

            AddEndByte();
        }

        /// <summary>
        /// If the given folder has no online.xml, copies help\online.xml from the grandparent of
        /// the current working directory into it. File.Copy throws when that source file is absent.
        /// </summary>
        public static void CheckIfFileExist(string executablePath)
        {
            if (!File.Exists(executablePath + "\\online.xml"))
                File.Copy(Directory.GetParent(Directory.GetCurrentDirectory()).Parent.FullName + "\\help\\online.xml",
                    executablePath + "\\online.xml");
        }

        /// <summary>
        /// RH, RG and RF read no values; each only appends an end byte to the pending reply.
        /// </summary>
        private void SetTrackBarValue()
        {
            AddEndByte();
        }

        private void SetCheckBoxValue()
        {
            AddEndByte();
        }

        private void SetTrackBarValues()
        {
            AddEndByte();
        }

        /// <summary>
        /// The 0 byte closes typed replies, and FakeIO.ReadString stops at it.
        /// </summary>
        private void AddEndByte()
        {
            AddByte(0x00); // end byte
        }
    }
}
