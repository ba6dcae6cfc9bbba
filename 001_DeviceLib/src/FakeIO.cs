/*
 * Adapts FakeHardware to the IO contract so the library can talk to an emulated device. Every read
 * and write goes to one private FakeHardware instance. ReadString collects bytes until a 0 end
 * byte appears or the reply runs out, and Open passes the port name on, which can switch the
 * emulator into boot mode.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace DeviceLib
{
    public class FakeIO : IO
    {
        private FakeHardware FHwd = new FakeHardware();
        private FakeDetector FDetector;

        public FakeIO()
        {
            FDetector = new FakeDetector(this);
        }

        public override void Dispose()
        {
        }

        public override void Reopen()
        {
        }


        public override int Read(int len, byte[] data)
        {
            return FHwd.Read(len, data);
        }

        public override int Write(int len, byte[] data)
        {
            return FHwd.Write(len, data);
        }

        public override string ReadString()
        {
            var str = "";
            for (;;)
            {
                var ch = FHwd.ReadByte();
                if ((ch == -1) || (ch == 0)) break;
                str += (char) ch;
            }

            return str;
        }

        public override Detector GetDetector()
        {
            return FDetector;
        }

        public void Open(string name)
        {
            FHwd.Port = name;
        }

    }
}
