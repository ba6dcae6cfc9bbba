/*
 * Simulates device discovery over three fixed port names through a FakeIO object, on a thread that
 * Run starts and Abort ends. The search opens each port and keeps those whose greeting begins with
 * the expected device word. It passes the matches to Select and, for a non-negative index, reopens
 * the chosen port and raises a connect message with greeting, version and configuration. Start and
 * End messages bracket the whole search, and the IO object stays locked throughout.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DeviceLib
{
    public class FakeDetector : Detector
    {
        private Thread FindThread;
        private FakeIO IO;

        public FakeDetector(FakeIO io)
        {
            IO = io;
        }

        public override void Run()
        {
            // A search still running is aborted before its replacement starts.
            if (FindThread != null)
                Terminate(); 
            FindThread = new Thread(FindDevice);
            FindThread.Start();
        }

        public override void Abort()
        {
            if (FindThread != null)
                Terminate();
        }

        private void Terminate()
        {
            FindThread.Abort();
            FindThread = null;
        }

        private void FindDevice()
        {
            // Code locking the same IO object waits until the whole search has finished.
            lock (IO)
            {
                List<string> found = new List<string>();
                string[] list = new string[] { "COM1", "COM2", "COM3" };
                Invoke(new Message(MessageID.Start, ""));
                foreach (string port in list)
                {
                    Invoke(new Message(MessageID.Text, "Try connect to " + port));
                    IO.Open(port);
                    Thread.Sleep(100);
                    string name;
                    if (Test(out name))
                    {
                        Invoke(new Message(MessageID.Text, "Found: " + name));
                        // Entries take the form "port : greeting"; the port part is cut out again
                        // below.
                        found.Add(port + " : " + name);
                    }
                }
                Invoke(new Message(MessageID.Text, ""));
                int index = Select(found);
                if (index >= 0)
                {
                    string name = found[index];
                    int i = name.IndexOf(':');
                    // The cut stops one character before the colon to drop the separating space:
                    // "COM2 : X" has its colon at index 5 and yields "COM2".
                    string port = name.Substring(0, i - 1);
                    IO.Open(port);
                    string hello = Command.WH(IO);
                    string ver = Command.VE(IO);
                    // A boot greeting carries no configuration, so DI is not requested.
                    string config = Utils.Util.IsBoot(hello) ? "" : Command.DI(IO);
                    Invoke(new MessageConnect(hello, ver, config));
                }
                Invoke(new Message(MessageID.End, ""));
                // Cleared here so a later Run or Abort does not abort a thread that has already
                // finished, unless a later Run has already put a new search in its place.
                if (FindThread == Thread.CurrentThread)
                    FindThread = null;
            }
        }

        /// <summary>
        /// Only the text before the first space is compared; a greeting with no space, or one
        /// starting with a space, is compared whole.
        /// </summary>
        private bool Test(out string name)
        {
            string hello = Command.WH(IO);
            name = hello;
            int i = hello.IndexOf(' ');
            if (i > 0)
                hello = hello.Substring(0, i);
            return hello == "SpectraPen";
        }
    }
}
