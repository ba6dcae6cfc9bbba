/*
 * Lists every read and write command named in the parsed XML layout, one grid row per command,
 * with a description built from the captions on the path to it. The constructor first collects
 * rows into a list by walking tab pages, their direct child pages, each page's controls, track
 * bars and group-box checkboxes, and its graph pages. It then copies the list into the grid in the
 * order collected. Empty or missing commands produce no row.
 */
using OnlineControl.XmlParsing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace OnlineControl.Controls.UserControls
{
  public partial class CommandDescriptionUC : UserControl
  {
    /// <summary>
    /// Rows in collection order, filled once by FillData before FillDgv copies them.
    /// </summary>
    List<TabPageDescription> data;

    private class TabPageDescription
    {
      public string Description { get; set; }
      public string Command { get; set; }
    }


    public CommandDescriptionUC(OnlineXml xml)
    {
      InitializeComponent();
      data = new List<TabPageDescription>();
      FillData(xml);
      FillDgv();
    }

    private void FillDgv()
    {
      
      foreach (var item in data)
      {
        dataGridView.Rows.Add(new object[] {item.Description, item.Command });
      }
    }

    private void FillData(OnlineXml xml)
    {
      foreach (TabPageXml tp in xml.TabPages)
      {

        // Top-level pages start from an empty prefix, so their descriptions begin with a space.
        AddTabPageCommandDescription(tp, string.Empty);

        // Only one level of child pages is walked; each child's description is prefixed with its
        // parent's caption.
        foreach (var child in tp.TabPages)
        {
          AddTabPageCommandDescription(child, tp.Caption);

        }
      }
    } 

    private void AddTabPageCommandDescription( TabPageXml tp, string baseDescription)
    {
      // Captions join with spaces: child page "Motor" under "Setup" gives "Setup Motor", and a
      // control "Speed" on it then gives "Setup Motor Speed : Get".
      string description = string.Format("{0} {1}", baseDescription, tp.Caption);
      foreach (ControlXml con in tp.Controls)
      {
        AddControlCommandDesc(con, description);
      }
      
      foreach (var item in tp.Graphs)
      {
        AddGraphXmlCommandDesc(item, description);
      }
    }

    private void AddGraphXmlCommandDesc( GraphXml gr, string baseDescription)
    {
      // Only each graph page's X-axis command is listed.
      foreach (PageXml page in gr.Pages)
      {
        if (!string.IsNullOrEmpty(page.AxisX.Command))
        {
          var td = new TabPageDescription
          {
            Description = string.Format("{0} {1} {2}", baseDescription, page.Caption, page.AxisX.Caption),
            Command = page.AxisX.Command
          };
          data.Add(td);
        }
      }
    }
    
    private void AddControlCommandDesc( ControlXml ct, string baseDescription)
    {
      // The read row comes before the write row, for controls, track bars and checkboxes alike.
      if (!string.IsNullOrEmpty(ct.GetCommand))
      {
        var td = new TabPageDescription
        {
          Description = string.Format("{0} {1} : Get", baseDescription, ct.Caption),
          Command = ct.GetCommand
        };
        data.Add(td);
      }

      if (!string.IsNullOrEmpty(ct.SetCommand))
      {
        var td = new TabPageDescription
        {
          Description = string.Format("{0} {1} : Set", baseDescription, ct.Caption),
          Command = ct.SetCommand
        };
        data.Add(td);
      }

      // Track bars and group boxes are described under this control's caption.
      string description = string.Format("{0} {1}",  baseDescription, ct.Caption);
      foreach (var item in ct.TrackBars)
      {
        AddTrackBars(item, description);
      }

      foreach (var item in ct.GroupBoxes)
      {
        AddGroupBoxes(item, description);
      }
    }
    private void AddTrackBars( TrackBarXml tb, string baseDescription)
    {
      if (!string.IsNullOrEmpty(tb.GetCommand))
      {
        var td = new TabPageDescription
        {
          Description = string.Format("{0} {1} : Get", baseDescription, tb.Caption),
          Command = tb.GetCommand
        };
        data.Add(td);
      }

      if (!string.IsNullOrEmpty(tb.SetCommand))
      {
        var td = new TabPageDescription
        {
          Description = string.Format("{0} {1} : Set", baseDescription, tb.Caption),
          Command = tb.SetCommand
        };
        data.Add(td);
      }
    }
    private void AddGroupBoxes(GroupBoxXml gb, string baseDescription)
    {
      // Checkbox descriptions carry the control, group and checkbox captions in that order.
      string description = string.Format("{0} {1}", baseDescription, gb.Caption);
      foreach (var cb in gb.CheckBoxes)
      {
        if (!string.IsNullOrEmpty(cb.GetCommand))
        {
          var td = new TabPageDescription
          {
            Description = string.Format("{0} {1} : Get", description, cb.Caption),
            Command = cb.GetCommand
          };
          data.Add(td);
        }

        if (!string.IsNullOrEmpty(cb.SetCommand))
        {
          var td = new TabPageDescription
          {
            Description = string.Format("{0} {1} : Set", description, cb.Caption),
            Command = cb.SetCommand
          };
          data.Add(td);
        }
      }
    }

  }
}
