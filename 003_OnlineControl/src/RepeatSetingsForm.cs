using System;
using System.Windows.Forms;

namespace OnlineControl
{
	public partial class RepeatSetingsForm : Form
	{
		private const int MIN_VALUE = 1;
		private const int MAX_VALUE = Int32.MaxValue;

		public float Milliseconds { get; private set; }
		public bool Use { get; private set; }
		public string ButtonText { get; set; }


		public event SettingsHideEventArgs Hiding;


		public RepeatSetingsForm()
		{
			InitializeComponent();

			this.Text = "Repeat settings";

			ControlBox = false;
			groupBoxSettings.Enabled = false;
			numUpDownTime.Maximum = MAX_VALUE; 
			// Value is assigned first, which raises it from 0 to 1 before Minimum becomes 1.
			numUpDownTime.Minimum = numUpDownTime.Value = MIN_VALUE; 
		}

		private void WhenHide()
		{
			if (Hiding != null)
			{
				Hiding();
			}
		}


		private void checkBoxSettings_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBoxSettings.Checked)
			{
				groupBoxSettings.Enabled = true;
				numUpDownTime.Select();
				numUpDownTime.Focus();
				Use = true;
			}
			else
			{
				groupBoxSettings.Enabled = false;
				Use = false;
				Milliseconds = MIN_VALUE; 
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// The group box is enabled only while the box is checked, so Milliseconds is taken only
			// then. Setting DialogResult ends ShowDialog and enables the owner again, which Hide
			// does not do on Mono. Hiding is raised in either case.
			if (groupBoxSettings.Enabled)
			{
				Milliseconds = (float)numUpDownTime.Value;
			}
			else
			{
				Use = false;
			}
			this.DialogResult = DialogResult.OK;

			WhenHide();
		}
	}
}
