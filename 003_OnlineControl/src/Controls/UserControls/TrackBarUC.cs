/*
 * Builds a row of track bars from an XML control node, each in its own group box with a text box
 * under it, plus an optional full-width button along the bottom. Each resize tears down and
 * rebuilds the whole layout. The button's Tag holds a read command and a write command. Clicking
 * it sends every bar's converted value through Command.SPC with the write command. The read
 * command fetches values back and hands them to the bars in layout order.
 */
using DeviceLib;
using DeviceLib.Unit;
using OnlineControl.Controls.FormControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace OnlineControl.Controls.UserControls {
	public class TrackBarUC : UserControl {
		#region define
		IOnlineView _view;
		IO _fio;
		XmlExtension _extension;

		XmlNode _ControlNode;
		private System.ComponentModel.IContainer components = null;
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion
		public TrackBarUC(IOnlineView view, IO fio, XmlNode ControlNode, XmlExtension extension) {
			_fio = fio;
			_view = view;
			_extension = extension;
			_ControlNode = ControlNode;
			InitializeComponent();
		}
		void SetTrackBars(XmlNode controlNode) {
			// Disposing a child removes it from Controls, so this loop ends once the old boxes and
			// the button are gone.
			while(this.Controls.Count > 0) {
				this.Controls[0].Dispose();
			}
			XmlNode[] trackBars = _extension.GetTrackBars(controlNode);
			int pos = 0;
			int ypanel = 0;
			bool containButton = _extension.ContainsButton(controlNode);
			if(containButton) {
				// Reserves 25 pixels at the bottom, matching the button's height.
				ypanel = 25;
			}
			foreach(XmlNode node in trackBars) {
				MyTrackBar bar = new MyTrackBar(node, _extension, _fio, controlNode, _view);
				var panel = new GroupBox();
				panel.Name = "box" + pos.ToString();
				// The width is split evenly among the bars. For example, a 307-pixel-wide control
				// with three bars gives boxes 95 wide. With no bars the loop body never runs, so
				// there is no division by zero.
				panel.Size = new Size(Size.Width / trackBars.Length - 7, Size.Height - 5 - ypanel);
				// Each box is placed at its index times (width + 10), leaving a 10-pixel gap
				// between boxes.
				panel.Location = new Point(pos * panel.Size.Width + (pos * 10), 0);
				panel.Text = _extension.GetCaption(node);

				bar.Size = new Size(50, Height - ypanel - 50);
				bar.Location = new Point(panel.Size.Width / 2 - bar.Size.Width / 2, panel.Location.Y + 15);
				panel.Controls.Add(bar);
				SetTextBox(bar, panel);
				pos++;
				this.Controls.Add(panel);
			}
			if(containButton) {
				SetButton(controlNode, ypanel);
			}
		}
		void SetTextBox(MyTrackBar bar, GroupBox gbox) {
			TextBox txt = new MyTextBox(bar);
			txt.Size = new Size(bar.Size.Width, 20);
			txt.Location = new Point(bar.Location.X, bar.Location.Y + bar.Height + 5);
			gbox.Controls.Add(txt);
		}
		void SetButton(XmlNode trackBarNode, int positionY) {
			XmlNode buttonNode = _extension.GetButton(trackBarNode);
			Button btn = new Button();
			btn.AutoSize = false;
			btn.Location = new Point(0, this.Height - positionY - 4);
			btn.Size = new Size(this.Width, 25);
			btn.Text = _extension.GetCaption(buttonNode);
			btn.Name = _extension.GetName(buttonNode);
			// The read command is index 0 and the write command is index 1, joined by ';' so
			// ButtonCommand can split them apart again.
			btn.Tag = _extension.GetCommand(buttonNode, 0) + ";" + _extension.GetCommand(buttonNode, 1);
			btn.Click += new EventHandler(ButtonCommandClick);
			this.Controls.Add(btn);
			// Reads the current values straight away, so the bars show device state after every
			// rebuild.
			GetValues(btn);
		}

		void ButtonCommandClick(object sender, EventArgs e) {
			Button btn = (Button)sender;
			try {
				List<object> obj = new List<object>();
				foreach(var item in this.Controls) {
					// Looks one level into each child, which reaches the bars inside the group
					// boxes.
					foreach(Control ctrl in ((Control)item).Controls) {
						if(ctrl is MyTrackBar) {
							MyTrackBar myTrackBar = (MyTrackBar)ctrl;
							obj.Add(myTrackBar.DataType);
							// Each bar adds three entries: its data type, a count of 1, and its
							// converted value.
							obj.Add(1);
							obj.Add(myTrackBar.ConvertToDataType());
						}
					}
				}
				Command.SPC(_fio, ButtonCommand(false, btn), obj.ToArray(), null);
				GetValues(btn);
			} catch(Exception ex) {
				log.Error(ex);
				MessageBox.Show(ex.ToString(), "Error");
			}
		}

		private void TrackBarUC_SizeChanged(object sender, EventArgs e) {
			SetTrackBars(_ControlNode);
		}
		void GetValues(Button btn) {
			try {
				object[] obj = Command.SPC(_fio, ButtonCommand(true, btn), null, null);
				int i = 0;
				foreach(var item in this.Controls) {
					foreach(Control ctrl in ((Control)item).Controls) {
						if(ctrl is MyTrackBar) {
							MyTrackBar myTrackBar = (MyTrackBar)ctrl;
							// Values are matched to bars in walk order. Bars beyond the end of the
							// returned array keep their current value.
							if(i < obj.Length)
								myTrackBar.GetValue(obj[i]);
							i++;
						}
					}
				}
			} catch(Exception ex) {
				log.Error(ex);
				MessageBox.Show(ex.ToString(), "Error");
			}
		}
		string ButtonCommand(bool get, Button b) {
			string[] str = b.Tag.ToString().Split(new char[] { ';' });
			if(get)
				return str[0];
			else
				return str[1];
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "TrackBarUC";
			this.SizeChanged += new EventHandler(this.TrackBarUC_SizeChanged);
			this.ResumeLayout(false);
		}
	}
}
