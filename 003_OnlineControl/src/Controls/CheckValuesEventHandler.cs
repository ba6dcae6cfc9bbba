/*
 * Delegate signature for handlers that check device values against an expected type.
 */
using DeviceLib;


namespace OnlineControl.Controls {
  public delegate void CheckValuesEventHandler(object sender, string command, Command.ValueID ExpectedType, object[] values, bool array);
}
