/*
 * An abstract transport contract for reopening, counted byte reads and writes, string reads,
 * detector access and disposal; FakeIO implements it.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;


namespace DeviceLib
{
    public abstract class IO : IDisposable
    {
        public abstract void Reopen();

        public abstract int Read(int len, byte[] data);

        public abstract int Write(int len, byte[] data);

        public abstract string ReadString();

        public abstract Detector GetDetector();

        public abstract void Dispose();
    }
}
