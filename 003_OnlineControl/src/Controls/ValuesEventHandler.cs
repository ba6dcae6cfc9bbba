/*
 * Delegate signature for handlers that receive values read for a command and function.
 */
using DeviceLib;


namespace OnlineControl.Controls {
  public delegate void ValuesEventHandler(object sender, string command, string functionName, object[] values);
}
