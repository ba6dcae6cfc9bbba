/*
 * Void delegate type whose handlers take no arguments.
 */
namespace OnlineControl {

  public delegate void SettingsHideEventArgs();
}
