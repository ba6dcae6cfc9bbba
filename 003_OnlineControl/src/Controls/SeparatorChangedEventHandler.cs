/*
 * Delegate signature for handlers notified when the list separator character changes.
 */
using DeviceLib;


namespace OnlineControl.Controls {
  public delegate void SeparatorChangedEventHandler(object sender, char separator);
}
