/*
 * Contract for the view hub. Components raise values, type checks and list-separator changes
 * through the Invoke methods, and other components subscribe to the matching events.
 */
using DeviceLib;


namespace OnlineControl.Controls {
  public interface IOnlineView {
    event ValuesEventHandler Values;

    event CheckValuesEventHandler CheckValues;
    event SeparatorChangedEventHandler ListSeparatorChanged;

    void InvokeValues(object sender, string command, string functionName, object[] values);
    void InvokeCheckValues(object sender, string command, Command.ValueID ExpectedType, object[] values, bool array);
    void SetEnabled(bool enabled);
    void InvokeSeparator(object sender, char separator);
  }
}
