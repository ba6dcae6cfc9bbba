/*
 * Builds, once, a row of group boxes from the extension's group nodes, each holding one checkbox
 * per child node, and ties each checkbox to a device flag. Each checkbox's Tag stores its read and
 * write commands as "get;set", and BoxCommand splits that pair for GetValue and the change
 * handler. Building starts on the first size change because box sizes come from the control's
 * size, and each checkbox reads its state from the device before its change handler is attached.
 * Toggling a box then writes 1 or 0 through the write command.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using DeviceLib;
using DeviceLib.Unit;
using static DeviceLib.Command;
using log4net;
using System.Reflection;

namespace OnlineControl.Controls.UserControls
{
  public partial class CheckBoxUC : UserControl
  {
    private static readonly ILog log=LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    #region private field
    private IOnlineView _view; 

    private IO _fio;

        private XmlExtension _extension;

    private XmlNode _ControlNode;

    #endregion

    public CheckBoxUC(IOnlineView view, IO fio, XmlNode ControlNode, XmlExtension extension)
    {
      _fio = fio;
      _view = view;
      _extension = extension;
      _ControlNode = ControlNode;

      InitializeComponent();
    }

    #region private method

    private void SetCheckBoxes()
    {

            XmlNode[] boxes = _extension.GetGroupBoxes(_ControlNode);

            int k = 0;


            foreach (var box in boxes)
      {
                int childBoxCount = box.ChildNodes.Count;
                // Boxes split the width equally with 5 px spare: a 300 px control with 2 groups
                // gives 145 px boxes, each 5 px shorter than the control.
                var boxSize = new System.Drawing.Size(this.Size.Width / boxes.Length - 5, this.Size.Height - 5);

                bool isVertical = _extension.IsVertical(box);

                // A horizontal group takes the configured control width instead, and its box
                // covers the whole control.
                if (!isVertical)
                {
                    this.Width = _extension.controlWidth;
                    boxSize = new System.Drawing.Size(this.Width, this.Height);
                }
                

        GroupBox gb = new GroupBox();
        gb.Name = _extension.GetName(box);
        gb.Size = boxSize;
        // Each box starts k box widths plus k*10 px from the left, e.g. 0, 155, 310 for 145 px
        // boxes.
        gb.Location = new System.Drawing.Point(k * gb.Size.Width + k * 10, 0);
        gb.Text = _extension.GetCaption(box);

        // Cretate child CheckBoxes
        for (int i = 0; i < childBoxCount; i++)
        {
          CheckBox cb = new CheckBox();
          cb.AutoSize = true;
          cb.Name = _extension.GetName(box.ChildNodes[i]);
          // The read command (index 0) and write command (index 1) are joined with ';' and split
          // again by BoxCommand, so neither command may contain ';'.
          cb.Tag = _extension.GetCommand(box.ChildNodes[i], 0) + ";" + _extension.GetCommand(box.ChildNodes[i], 1);
          cb.Text = _extension.GetCaption(box.ChildNodes[i]);
          // The device state is read before CheckedChanged is attached, so setting Checked here
          // sends nothing back.
          GetValue(cb);

                    if (isVertical)
                    {
                        cb.Size = new System.Drawing.Size(gb.Width - 10, 20);
                        // Vertical groups stack boxes 20 px apart from 15 px down, centred across
                        // the group.
                        cb.Location = new System.Drawing.Point(gb.Size.Width / 2 - cb.Size.Width / 2, gb.Location.Y + cb.Height * i + 15);
                    }
                    else
                    {
                        // Horizontal groups share the control width, e.g. 400 px and 4 boxes give
                        // 95 px each at x 5, 110, 215, 320, centred vertically.
                        cb.Size = new System.Drawing.Size(this.Width / childBoxCount - 5, 20);
                        cb.Location = new System.Drawing.Point(cb.Width * i + i * 10 + 5, gb.Location.Y + (gb.Height / 2 - cb.Height / 2) + 5);
                    }
               
          cb.CheckedChanged += checkBox_CheckedChanged;

          gb.Controls.Add(cb);
        }
        k++;
        this.Controls.Add(gb);
      }
    }


    #endregion

    private void checkBox_CheckedChanged(object sender, EventArgs e)
    {
      CheckBox cb = (CheckBox)sender;

      object[] obj = new Object[1];
      // Checked sends byte 1 and unchecked sends byte 0, as the single argument.
      byte flag = 0;
      if (cb.Checked)
      {
        flag = 1;
      }
      obj[0] = flag;
      try
      {
        _fio.SPC(BoxCommand(false, cb), obj);
      }
      catch (Exception ex)
      {
        // If the write fails, the box keeps its new state on screen.
        System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
        log.Error(ex);
      }
    }

    private string BoxCommand(bool get, CheckBox c)
    {
      string[] temp = c.Tag.ToString().Split(';');
      // true picks the read command, false the write command.
      return get ? temp[0] : temp[1];
    }

    private void GetValue(CheckBox c)
    {
      try
      {
        object[] temp = _fio.SPC(BoxCommand(true, c));
        // The raw reading goes to the view tagged ValueID.Str before the box is set.
        _view.InvokeCheckValues(this, BoxCommand(true, c), ValueID.Str, temp, false);
        // Only a first value equal to 1 checks the box; 0, 2 or any other number leaves it
        // unchecked, and a value Convert cannot turn into a byte ends in the catch.
        if (Convert.ToByte(temp[0]) == 1)
        {
          c.Checked = true;
        }
        else
        {
          c.Checked = false;
        }
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
        log.Error(ex);
      }

    }

    private void CheckBoxUC_SizeChanged(object sender, EventArgs e)
    {
      // The boxes are built once, at the first size; SetCheckBoxes sets the width itself.
      SizeChanged -= CheckBoxUC_SizeChanged;
      SetCheckBoxes();
    }

  }
}
