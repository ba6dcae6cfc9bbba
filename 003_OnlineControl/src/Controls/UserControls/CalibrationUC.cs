/*
 * Shows a row of device constants in a one-row grid and lets the user read them with one command
 * and write them back with another. The constructor takes both command strings, the caption, the
 * name and the edit permission from the XML function node through the extension. Layout is redone
 * on every size change: the grid goes under the caption, and the Get and Set buttons go under the
 * grid. Get adds one column per returned value and stores each value's ValueID in the cell Tag.
 * Cell validation, key filtering and the conversion back to typed values for Set all read that
 * Tag, so these Tags exist only after a successful Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DeviceLib;
using static DeviceLib.Command;
using DeviceLib.Unit;
using log4net;
using System.Reflection;

namespace OnlineControl.Controls.UserControls
{
  public partial class CalibrationUC : UserControl
  {
    /// <summary>
    /// One logger for the class, named after the declaring type found through reflection; both
    /// click handlers write caught exceptions to it.
    /// </summary>
    private static readonly ILog log=LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    #region private field
    private IOnlineView _view;

    /// <summary>
    /// Device channel; SPC, given a command string and an optional argument array, is the only call
    /// this class makes on it, and it returns the values as an object array.
    /// </summary>
    private IO _fio;

    /// <summary>
    /// Source of the name, commands, caption and read-only flag, and of the width cap used when Get
    /// widens the grid.
    /// </summary>
    private XmlExtension _extension;

    private XmlNode _functionNode;
    #endregion
    #region public property

    /// <summary>
    /// Get constant values
    /// </summary>
    public string getCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Set constant value
    /// </summary>
    public string setCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Type string read from the node; nothing in this class reads it afterwards.
    /// </summary>
    public string type
    {
      get;
      private set;
    }


    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="view">UserControl object which container this UserControl</param>
    public CalibrationUC(IOnlineView view, IO fio, XmlNode functionNode, XmlExtension extension )
    {
      _fio = fio;
      _view = view;
      _extension = extension;
      
      _functionNode = functionNode;

      InitializeComponent();

      this.Name = extension.GetName( functionNode);
      // Index 0 of the node's commands is the read command and index 1 the write command;
      // CheckBoxUC uses the same order.
      getCommand = extension.GetCommand( functionNode, 0);
      setCommand = extension.GetCommand( functionNode, 1);
      lblCaption.Text= extension.GetCaption( functionNode);
      type = extension.GetType( functionNode);

      // The node's read-only flag applies first, then an admin session makes the grid editable
      // whatever the node says.
      Constview.ReadOnly = _extension.IsReadOnly(functionNode);

      if(OnlineView.isAdmin())
      {
        Constview.ReadOnly = false;
      }
    }

    #region private method

    /// <summary>
    /// set Get and Set buttons
    /// </summary>
    private void SetButtons()
    {
      Getbtn.Text = "Get";
      // Get sits 10 px in from the grid's left edge and 10 px below its bottom; Set follows Get's
      // width plus 20 px further right, so for a grid at x 5 and a 75 px Get button, Get is at x
      // 15 and Set at x 100.
      Getbtn.Location = new System.Drawing.Point(this.Constview.Location.X + 10,this.Constview.Location.Y + this.Constview.Size.Height + 10);
      // Removing before adding keeps exactly one handler, even though this runs on every size
      // change.
      Getbtn.Click -= ButtonGetCommandClick;
      Getbtn.Click += ButtonGetCommandClick;

      Setbtn.Text = "Set";
      Setbtn.Location = new System.Drawing.Point(this.Constview.Location.X + this.Getbtn.Size.Width + 20, this.Constview.Location.Y + this.Constview.Size.Height + 10);
      Setbtn.Click -= ButtonSetCommandClick;
      Setbtn.Click += ButtonSetCommandClick;
    }

    /// <summary>
    /// Get and fill constants in dataGridView
    /// </summary>
    private void ButtonGetCommandClick(object sender, EventArgs e)
    {
      object[] constants = null;
      try
      {
        //Get command, and return constants
        constants = _fio.SPC(getCommand);
      }
      catch (Exception ex)
      {
        // On failure the grid is left as it was, so values from an earlier Get stay visible.
        System.Windows.Forms.MessageBox.Show("Can't get constants from Device \n" + ex.Message, "Device error");
        log.Error(ex);
        return;
      }

        //clear all rows and columns
        this.Constview.Rows.Clear();
        // Columns are rebuilt on each read because the column count follows the number of returned
        // values.
        this.Constview.Columns.Clear();
        this.Constview.Refresh();

        // A null result leaves the grid with no columns and no rows.
        if (constants != null)
        {
          //Add columns, as much as constants
          for (int i = 0; i < constants.Length; i++)
          {
            this.Constview.Columns.Add("Constant" + i.ToString(), "Constant" + i.ToString());
          }

          //add row
          this.Constview.Rows.Add();

          //add all constants, store value ID for future  to DataGridView Tag
          for (int i = 0; i < constants.Length; i++)
          {
            // The Tag keeps the value's original type so CellEndEdit can validate and
            // GetArrayFromDGV can convert the edited text back; the cell itself only holds text.
            Constview.Rows[0].Cells[i].Tag = GetDataType(constants[i]);
            Constview.Rows[0].Cells[i].Value = constants[i].ToString();
          }

          // The width fits all columns: with 3 columns 100 px wide and 41 px row headers it is
          // 3*100+41+3 = 344.
          this.Constview.Width = Constview.ColumnCount * Constview.Columns[0].Width + Constview.RowHeadersWidth + 3;

          // The width is capped 35 px short of the configured control width; a later size change
          // sets it back to 160 in SetDataGridView.
          if (Constview.Width > _extension.controlWidth - 35) Constview.Width = _extension.controlWidth - 35;

        }
    }

    /// <summary>
    /// Set constants in DataGridView
    /// </summary>
    private void ButtonSetCommandClick(object sender, EventArgs e)
    {
      // Set needs the Tags written by Get; with no rows there is nothing typed to send.
      if (this.Constview.Rows.Count == 0)
      {
        System.Windows.Forms.MessageBox.Show("First get constants, table doesn't contain values.");
        return;
      }
      try
      {
        // Text that fails to convert throws inside GetArrayFromDGV, so nothing is sent, and a
        // device error is thrown by SPC; both end in the catch below.
        _fio.SPC(setCommand, GetArrayFromDGV());

        // After writing, the constants are read back with the read command and handed to the view;
        // the grid is not refilled and keeps the typed text.
        object[] constants = _fio.SPC(getCommand);
        _view.InvokeValues(this, getCommand, null, constants);

        System.Windows.Forms.MessageBox.Show("Constants set");
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message ?? "", "Error");
        log.Error(ex);
      }
    }


    /// <summary>
    /// Set size and location for DataGridView
    /// </summary>
    private void SetDataGridView()
    {
      // With the new-row line turned off, Rows.Count stays 0 until Get adds its single row, which
      // is what the Set guard checks.
      this.Constview.AllowUserToAddRows = false;
      this.lblCaption.Location = new System.Drawing.Point(5, 5);
      this.Constview.Location = new System.Drawing.Point(5, this.lblCaption.Location.Y + this.lblCaption.Height + 5);
      // The height leaves room for the header, one row and 20 px more, e.g. 23 + 22 + 20 = 65 px.
      this.Constview.Size = new System.Drawing.Size(160, this.Constview.RowTemplate.Height + 20 + this.Constview.ColumnHeadersHeight);
    }

    /// <summary>
    /// Validate cell value
    /// </summary>
    private void Constview_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      // Only row 0 exists, so the column index alone finds the edited cell; its Tag says which
      // parse applies.
      ValueID valID = (ValueID)Constview.Rows[0].Cells[e.ColumnIndex].Tag;

      switch (valID)
      {
        case ValueID.Uint:
          uint result = 0;
          // Here and in GetArrayFromDGV the text is read with the current culture.
          if (!uint.TryParse(Constview.Rows[0].Cells[e.ColumnIndex].Value.ToString(),out result))
          {
            System.Windows.Forms.MessageBox.Show("Not valid uint");
            // Invalid text reopens the edit with all text selected, so the user corrects it in
            // place.
            Constview.BeginEdit(true);
          }
          break;
        case ValueID.Double:
          double r = 0;
          if (!double.TryParse(Constview.Rows[0].Cells[e.ColumnIndex].Value.ToString(), out r))
          {
            System.Windows.Forms.MessageBox.Show("Not valid double");
            Constview.BeginEdit(true);
          }
          break;
        case ValueID.Float:
          float fl = 0;
          if (!float.TryParse(Constview.Rows[0].Cells[e.ColumnIndex].Value.ToString(), out fl))
          {
            System.Windows.Forms.MessageBox.Show("Not valid float");
            Constview.BeginEdit(true);
          }
          break;
        case ValueID.Ushort:
          ushort sh = 0;
          if (!ushort.TryParse(Constview.Rows[0].Cells[e.ColumnIndex].Value.ToString(), out sh))
          {
            System.Windows.Forms.MessageBox.Show("Not valid ushort");
            Constview.BeginEdit(true);
          }
          break;
        // Str and any other id are accepted as typed.
        default:
          break;
      }
    }

    /// <summary>
    /// Return ValueID ( DeviceLib.Command)
    /// </summary>
    private ValueID GetDataType(Object data)
    {
      // Maps the runtime type of a value returned by SPC; UInt16 is the same type as uint's 16-bit
      // counterpart ushort.
      if (data is uint)
      {
        return ValueID.Uint;
      }
      else if (data is UInt16)
      {
        return ValueID.Ushort;
      }
      else if (data is float)
      {
        return ValueID.Float;
      }
      else if (data is double)
      {
        return ValueID.Double;
      }
      else if (data is string)
      {
        return ValueID.Str;
      }
      // Any other type, int or byte for example, gets the enum's default (zero) value.
      return default(ValueID);
    }

    /// <summary>
    /// Convert data from DataGridView to Object array
    /// </summary>
    private Object[] GetArrayFromDGV()
    {
      List<Object> values = new List<Object>();

      for (int i = 0; i < Constview.Columns.Count; i++)
      {
        ValueID valID = (ValueID)Constview.Rows[0].Cells[i].Tag;

        // Only the five listed ids add a value, so a column with any other id is left out and the
        // array can be shorter than the column count.
        switch (valID)
        {
          case ValueID.Uint:
            // Convert throws FormatException or OverflowException on bad text, e.g. "-1" for a
            // uint; ButtonSetCommandClick catches it.
            values.Add(Convert.ToUInt32(Constview.Rows[0].Cells[i].Value));
            break;
          case ValueID.Double:
            values.Add(Convert.ToDouble(Constview.Rows[0].Cells[i].Value));
            break;
          case ValueID.Float:
            values.Add(Convert.ToSingle(Constview.Rows[0].Cells[i].Value));
            break;
          case ValueID.Ushort:
            values.Add(Convert.ToUInt16(Constview.Rows[0].Cells[i].Value));
            break;
          case ValueID.Str:
            values.Add(Constview.Rows[0].Cells[i].Value.ToString());
            break;
        }

      }
      return values.ToArray();
    }

    /// <summary>
    /// Change KeyPress event assign
    /// </summary>
    private void Constview_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      // The grid reuses its editing TextBox between cells, so the filter is detached first; raw
      // and string cells then return without a filter and accept any key.
      e.Control.KeyPress -= new KeyPressEventHandler(column_KeyPress);
      if ((ValueID)Constview.CurrentCell.Tag == ValueID.Raw || (ValueID)Constview.CurrentCell.Tag == ValueID.Str)
        return;

      // The same remove-then-add keeps a single handler on the grid itself.
      Constview.KeyPress -= new KeyPressEventHandler(column_KeyPress);
      Constview.KeyPress += new KeyPressEventHandler(column_KeyPress);

      if (e.Control is TextBox)
      {
        TextBox tb = e.Control as TextBox;
        // Numeric cells get the key filter on their editing box.
        tb.KeyPress += new KeyPressEventHandler(column_KeyPress);
      }
    }

    /// <summary>
    /// Allow to input only many signs
    /// </summary>
    private void column_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Lets through control keys such as Backspace, digits and the characters . , E - +, enough
      // for forms like -1.5E+3; a lowercase e and other letters are swallowed by setting Handled.
      if (!char.IsControl(e.KeyChar)
         && !char.IsDigit(e.KeyChar)
         && (e.KeyChar != '.' && e.KeyChar != ','
         && e.KeyChar != 'E' && e.KeyChar != '-'
         && e.KeyChar != '+')
         )
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// On size change, resize all elements
    /// </summary>
    private void CalibrationUC_SizeChanged(object sender, EventArgs e)
    {
      // The grid must be placed first because the buttons are positioned from its location and
      // height.
      SetDataGridView();
      SetButtons();
    }

    #endregion
  }
}
