using System.Collections.Generic;

namespace DeviceLib
{
    /// <summary>
    /// Searches for a device on the ports of an IO and reports what it finds as messages.
    /// </summary>
    public abstract class Detector
    {
        public event MessageEvent OnMessage;

        public abstract void Run();

        public abstract void Abort();

        protected void Invoke(Message msg)
        {
            OnMessage?.Invoke(msg);
        }

        /// <summary>
        /// Lets the listener choose among the names and returns the chosen index, negative for
        /// none.
        /// </summary>
        protected int Select(List<string> names)
        {
            var msg = new MessageSelect(names);
            Invoke(msg);
            return msg.Index;
        }
    }
}
