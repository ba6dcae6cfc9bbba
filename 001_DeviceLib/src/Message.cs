using System.Collections.Generic;
using DeviceLib.Utils;

namespace DeviceLib
{
    /// <summary>
    /// Kinds of device messages. Some names are one message seen from two sides: the device sends
    /// Start/End around every task, which the main window handles as OpenWork/CloseWork; status
    /// text is Text, shown as Info; the memory check after polling is Check, handled as Selected.
    /// </summary>
    public enum MessageID
    {
        Start,
        OpenWork = Start,
        End,
        CloseWork = End,
        Text,
        Info = Text,
        Progress,
        Check,
        Selected = Check,
        Connect,
        Disconnect,
        Select,
        Data,
        ERROR
    }

    public delegate void MessageEvent(Message msg);

    public class Message
    {
        public MessageID ID { get; private set; }
        public string Text { get; private set; }

        public Message(MessageID id, string text)
        {
            ID = id;
            Text = text;
        }

        public string ToText()
        {
            return Text;
        }
    }

    /// <summary>
    /// Sent when a device answered: its greeting, firmware version and configuration (the DI reply,
    /// empty in boot mode).
    /// </summary>
    public class MessageConnect : Message
    {
        public bool BootMode { get; private set; }
        public string Version { get; private set; }
        public string Info { get; private set; }

        public MessageConnect(string hello, string version, string config)
            : base(MessageID.Connect, "Device: " + hello)
        {
            BootMode = Util.IsBoot(hello);
            Version = version;
            Info = config;
        }
    }

    /// <summary>
    /// Carries the downloaded device memory.
    /// </summary>
    public class MessageData : Message
    {
        public byte[] Data { get; private set; }

        public MessageData(byte[] data)
            : base(MessageID.Data, "Data")
        {
            Data = data;
        }
    }

    /// <summary>
    /// Asks the listener to choose one of the found devices; the listener writes the chosen
    /// position to Index. Index starts at 0, or -1 when nothing was found.
    /// </summary>
    public class MessageSelect : Message
    {
        public List<string> Names { get; private set; }
        public int Index { get; set; }

        public MessageSelect(List<string> names)
            : base(MessageID.Select, "Select device")
        {
            Names = names;
            Index = names.Count > 0 ? 0 : -1;
        }
    }
}
