/*
 * Vertical slider, configured from an XML node, that mirrors a device parameter through
 * Command.SPC. Without a button on the control node, it reads the parameter at construction,
 * writes it on mouse release and then reads it back. Each read is passed to the view's
 * InvokeCheckValues, and read or write errors are logged and shown. ValueChangedWithChanger
 * reports who caused each change, and the view's Values event can move the thumb without writing
 * to the device.
 */
using DeviceLib;
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DeviceLib.Unit;
using static DeviceLib.Command;
using log4net;

namespace OnlineControl.Controls.FormControls {
  class MyTrackBar : TrackBar {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private IO _fio;
    private IOnlineView _view;
    public string GetCommand { get; private set; }
    public string SetCommand { get; private set; }
    public byte DataType { get; private set; }

    public event EventHandler ValueChangedWithChanger;

    public MyTrackBar(XmlNode trackBarNode, XmlExtension extension, IO fio, XmlNode controlNode, IOnlineView view) {
      this._fio = fio;
      this._view = view;
      this.DataType = extension.GetDataType(trackBarNode);
      this.Minimum = extension.GetMin(trackBarNode);
      this.Maximum = extension.GetMax(trackBarNode);
      this.Orientation = Orientation.Vertical;
      this.Name = extension.GetName(trackBarNode);
      this.KeyDown += MyTrackBar_KeyDown;
      // Under a button, both commands stay null, so this slider never talks to the device itself
      // and SetValue(int, object) only moves the thumb. Otherwise writes happen once per mouse
      // release, not on every scroll step.
      if (!extension.ContainsButton(controlNode)) {
        this.GetCommand = extension.GetCommand(trackBarNode, 0);
        this.SetCommand = extension.GetCommand(trackBarNode, 1);
        this.MouseUp += trackBar_ValueChanged;
        GetValue();
      }
      if (extension.GetControlAtribut(trackBarNode) != null) {
        control = extension.GetControlAtribut(trackBarNode);
        _view.Values += new ValuesEventHandler(ChangeValue);
      }
    }

    private void trackBar_ValueChanged(object sender, EventArgs e) {
      SetValue();
      InvokeValueChangedWithChanger(this);
    }

    /// <summary>
    /// Value is assigned before writing so the device receives the new position; a slider under a
    /// button has no SetCommand and is written by the button. The changer is passed on so its own
    /// listener can ignore the echo.
    /// </summary>
    public void SetValue(int value, object changer) {
      Value = value;
      if (SetCommand != null)
        SetValue();
      InvokeValueChangedWithChanger(changer);
    }

    private void InvokeValueChangedWithChanger(object changer) {
      if (ValueChangedWithChanger != null) {
        ValueChangedWithChanger(this, new MyTrackBardEventArgs(changer));
      }
    }

    private void SetValue() {
      object[] data = { ConvertToDataType() };

      try {
        Command.SPC(_fio, SetCommand, data);
        // Reading back after the write leaves the thumb at the value the device reports rather
        // than the requested one.
        GetValue();
      } catch (Exception ex) {
        log.Error(ex);
        MessageBox.Show(ex.Message, "Error");
      }
    }

    private void MyTrackBar_KeyDown(object sender, KeyEventArgs e) {
      // Marks every key press as handled, since a device write is triggered only by MouseUp.
      e.Handled = true;
    }

    public object ConvertToDataType() {
      object data = null;

      // Only UINT16 and UINT32 are mapped; for any other DataType the result is null.
      switch ((ValueID)DataType) {
        case ValueID.UINT16:
          data = Convert.ToUInt16(Value);
          break;
        case ValueID.UINT32:
          data = Convert.ToInt32(Value);
          break;
      }

      return data;
    }

    private void GetValue() {
      try {
        object[] data = Command.SPC(_fio, GetCommand);
        var type = (ValueID)DataType;

        // The view checks the raw reply against the expected type before it is applied to Value.
        // Assigning a value outside Minimum..Maximum throws and ends in the catch below.
        _view.InvokeCheckValues(this, GetCommand, type, data, false);
        switch (type) {
          case ValueID.UINT16:
            Value = Convert.ToUInt16(data[0]);
            break;
          case ValueID.UINT32:
            Value = Convert.ToInt32(data[0]);
            break;
        }
      } catch (Exception ex) {
        log.Error(ex);
        MessageBox.Show(ex.Message, "Error");
      }
    }

    public void GetValue(object value) {
      switch ((ValueID)DataType) {
        case ValueID.UINT16:
          Value = Convert.ToUInt16(value);
          break;
        case ValueID.UINT32:
          Value = Convert.ToInt32(value);
          break;
      }
    }

    /// <summary>
    /// Attribute text from the XML; a SingleUC whose Name occurs anywhere in it may move this
    /// slider.
    /// </summary>
    private string control;

    private void ChangeValue(object sender, string command, string functionName, object[] values) {
      if (sender is SingleUC) {
        SingleUC singleUC = (SingleUC)sender;
        if (control.Contains(singleUC.Name)) {
          // values[0] must be a boxed uint, because unboxing any other type throws
          // InvalidCastException; no device write follows.
          Value = Convert.ToInt32((uint)values[0]);
        }
      }
    }

    /// <summary>
    /// Carries the object that caused a value change, for example a MyTextBox, so that object can
    /// skip its own echo.
    /// </summary>
    public class MyTrackBardEventArgs : EventArgs {
      public object Changer { get; private set; }
      public MyTrackBardEventArgs(object changer) {
        Changer = changer;
      }
    }
  }
}
