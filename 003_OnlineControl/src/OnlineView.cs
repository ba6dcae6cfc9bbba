/*
 * Builds a tabbed user interface from an XML layout description and relays value events between
 * the generated controls and whoever subscribes to this view. Build walks the top-level tab nodes
 * and gives each one either a bottom-aligned inner tab control or its controls directly.
 * AddControls then places the typed user controls and the chart tab groups on each page. Every
 * generated control receives this view and the shared device handle, so they can raise Values,
 * CheckValues and ListSeparatorChanged through the Invoke methods. The constructor subscribes
 * Validate to CheckValues, so value checks are validated here before any outside handler runs.
 */
using DeviceLib;
using log4net;
using OnlineControl.Controls;
using OnlineControl.Controls.FormControls;
using OnlineControl.Controls.UserControls;
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DeviceLib.Unit;

namespace OnlineControl
{
	public partial class OnlineView : UserControl, IOnlineView
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Device handle from the constructor, passed to every generated control and used to read
		/// chart constants.
		/// </summary>
		private IO _fio;

		public event ValuesEventHandler Values;
		public event CheckValuesEventHandler CheckValues;
		public event SeparatorChangedEventHandler ListSeparatorChanged;

		public OnlineView(DeviceLib.IO fio)
		{
			InitializeComponent();
			_fio = fio;
			CheckValues += new CheckValuesEventHandler(Validate);
		}
		
		/// <summary>
		/// Returns this so construction and building can be chained; calling it twice would add a
		/// second top-level tab control.
		/// </summary>
		public OnlineView Build(XmlExtension extension, char separator)
		{
			Size = new System.Drawing.Size(extension.controlWidth, extension.controlHeight);
			Dock = DockStyle.Fill;

			TabControl tabControl = new TabControl();
			tabControl.Dock = DockStyle.Fill;
			tabControl.Size = new System.Drawing.Size(extension.controlWidth - 150, extension.controlHeight);
			tabControl.Alignment = TabAlignment.Top;

			foreach (System.Xml.XmlNode node in extension.GetTabPages())
			{
				TabPage mainTabPage = new MyTabPage();
				mainTabPage.Name = extension.GetCaption(node);
				mainTabPage.Text = extension.GetCaption(node);

				if (extension.ChildTabPage(node))
				{
					TabControl tabControlChild = new TabControl();
					tabControlChild.Dock = DockStyle.Fill;
					tabControlChild.Alignment = TabAlignment.Bottom;

					// i holds the child count and e is the index, so the loop takes the first i
					// child nodes of the tab node in order.
					for (int i = extension.CountOfChildTabPage(node), e = 0; e < i; e++)
					{
						TabPage tabpage = new MyTabPage();
						tabpage.Name = extension.GetCaption(node.ChildNodes[e]);
						tabpage.Text = extension.GetCaption(node.ChildNodes[e]);
						AddControls(node.ChildNodes[e], extension, ref tabpage, separator);
						tabControlChild.TabPages.Add(tabpage);
					}
					mainTabPage.Controls.Add(tabControlChild);
				}
				else
				{
					AddControls(node, extension, ref mainTabPage, separator);
				}
				tabControl.TabPages.Add(mainTabPage);
			}
			Controls.Add(tabControl);
			return this;
		}

		private void AddControls(System.Xml.XmlNode tabPageNode, XmlExtension extension, ref TabPage MainTabPage, char separator)
		{
			// Controls and charts are placed in two separate passes, so on each page every control
			// is added before any chart group, whatever their order in the XML.
			foreach (System.Xml.XmlNode item in tabPageNode.ChildNodes)
			{
				if (item.Name == "control")
				{
					UserControl control = null;

					// "single" and "vector" both produce a SingleUC; position and size come from
					// the same node for every type.
					switch (extension.GetType(item))
					{
						case "single":
							control = new SingleUC(this, _fio, item, extension);
							break;

						case "vector":
							control = new SingleUC(this, _fio, item, extension);
							break;

						case "dateTime":
							control = new DateTimeUC(this, _fio, item, extension);
							break;

						case "calibration":
							control = new CalibrationUC(this, _fio, item, extension);
							break;

						case "trackBar":
							control = new TrackBarUC(this, _fio, item, extension);
							break;

						case "checkBox":
							control = new CheckBoxUC(this, _fio, item, extension);
							break;
					}
					control.Location = extension.GetPosition(item);
					control.Size = extension.GetSize(item);

					MainTabPage.Controls.Add(control);
				}
			}

			foreach (System.Xml.XmlNode item in tabPageNode.ChildNodes)
			{
				// Each graf node becomes a tab control with one chart tab per child node.
				if (item.Name == "graf")
				{
					TabControl childtabControl = new TabControl();
					childtabControl.Size = extension.GetSize(item);
					childtabControl.Location = extension.GetPosition(item);

					foreach (System.Xml.XmlNode childTabPage in item.ChildNodes)
					{
						TabPage chartTabPage = new MyTabPage();
						chartTabPage.Name = extension.GetName(childTabPage);
						chartTabPage.Text = extension.GetCaption(childTabPage);
						// Each chart tab node needs at least two children: the first gives the
						// X-axis title, the command (from its own first child) and the fallback
						// constants, and the second gives the Y-axis title.
						chartTabPage.Controls.Add(SetChart(extension.GetName(childTabPage), extension.GetCaption(childTabPage.ChildNodes[0]),
							  extension.GetCaption(childTabPage.ChildNodes[1]),
							  extension.GetCommand(childTabPage.ChildNodes[0].ChildNodes[0], 0),
							  extension.GetConstants(childTabPage.ChildNodes[0]), separator));
						childtabControl.TabPages.Add(chartTabPage);
					}
					MainTabPage.Controls.Add(childtabControl);
				}
			}
		}

		/// <summary>
		/// Runs for every CheckValues raise because the constructor subscribes it; a validation
		/// failure is shown and logged but not passed back to the caller.
		/// </summary>
		private void Validate(object sender, string command, Command.ValueID ExpectedType, object[] values, bool array)
		{
			RespondValidator v;
			try
			{
				v = new RespondValidator(command, ExpectedType);
				v.Check(values, array);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error");
				log.Error(ex);
			}
		}

		private void SetControlSize(Control control, int width, int height)
		{
			control.Size = new Size(width, height);
		}

		///////// Metody pro MeasureUC //////////////////////

		private MeasureUC SetChart(string name, string axisx, string axisy, string command, double[] xmlConst, char separator)
		{
			// Nastaveni grafu pro spojité záznamy ze Spectra-penu 
			System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea = new System.Windows.Forms.DataVisualization.Charting.ChartArea();

			MeasureUC msrUC = null;
			// An empty command makes a chart without device constants; any other command reads the
			// constants from the device first.
			if (command == string.Empty)
			{
				msrUC = new MeasureUC(this, separator, name);
			}
			else
			{
				double[] constant = null;
				try
				{
					object[] objConst = Command.SPC(_fio, command);//getting constants from SpectraPen because of cycle on curve
					constant = new double[objConst.Length];

					for (int i = 0; i < objConst.Length; i++)
					{
						// Each returned value is unboxed straight to double, so a value of any
						// other boxed type throws and sends control to the XML fallback below.
						constant[i] = (double)objConst[i];
					}
				}
				catch (Exception e)
				{
					MessageBox.Show("Can't get constants from Device. Constants will be read from XmlFile \n" + e.Message, "Error");
					// Any failure in reading or converting replaces the whole set with the XML
					// constants, never a partial mix.
					constant = xmlConst;   
					log.Error(e);
				}
				msrUC = new MeasureUC(this, constant, command, separator, name);
			}

			// Set up chart
			chartArea.Name = "ChartArea1";
			chartArea.AxisX.Title = axisx;
			chartArea.AxisY.Title = axisy;
			chartArea.CursorX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Number;
			// Cursor positions snap to steps of 0.001 on both axes.
			chartArea.CursorX.Interval = 0.001; // vypadne to jako 0.0, ale jsou tam ty detailni hodnoty
			chartArea.CursorY.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Number;
			chartArea.CursorY.Interval = 0.001;
			
			// The area is added before SetChartAreas because that method looks it up by the name
			// "ChartArea1".
			msrUC.Chart.ChartAreas.Add(chartArea);

			msrUC.Name = name;
			msrUC.TabIndex = 1;
			msrUC.Text = "chart1";
			SetChartAreas(msrUC.Chart);

			return msrUC;
		}

		// Set up Chart Areas, pozor na poradi volani (SetChartAreas musi byt zavolana ve funkci SetChart až po pridani Series, jinak bude zlobit)
		private void SetChartAreas(System.Windows.Forms.DataVisualization.Charting.Chart Chart)
		{
			// nastavi moznost zoomování pro Chart metodou MouseWheel
			Chart.ChartAreas["ChartArea1"].AxisX.ScaleView.Zoomable = false;
			Chart.ChartAreas["ChartArea1"].AxisY.ScaleView.Zoomable = false;
			// nastavi moznost zoomovani metodou ZoomSelect
			Chart.ChartAreas["ChartArea1"].CursorX.AutoScroll = true;
			Chart.ChartAreas["ChartArea1"].CursorY.AutoScroll = true;
			// nastavi moznost zoomovani v prislusne ose bez ohledu na previous zoom
			Chart.ChartAreas["ChartArea1"].CursorX.IsUserSelectionEnabled = true;
			Chart.ChartAreas["ChartArea1"].CursorY.IsUserSelectionEnabled = true;
		}

		/// <summary>
		/// With no subscriber the call does nothing; the same holds for the other Invoke methods.
		/// </summary>
		public void InvokeValues(object sender, string command, string functionName, object[] values)
		{
			if (Values != null)
			{
				Values(sender, command, functionName, values);
			}
		}
		public void InvokeCheckValues(object sender, string command, Command.ValueID ExpectedType, object[] values, bool Array)
		{
			if (CheckValues != null)
			{
				CheckValues(sender, command, ExpectedType, values, Array);
			}
		}

		/// <summary>
		/// Reaches only tab controls that are direct children of this view and their tab pages, and
		/// hands the flag to each page.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			foreach (Control control in Controls)
			{
				if (control is TabControl)
				{
					foreach (Control i in control.Controls)
					{
						if (i is TabPage)
						{
							(i as MyTabPage).SetEnabled(enabled);
						}
					}
				}
			}
		}

		// listseparator change
		public void InvokeSeparator(object sender, char separator) 
		{
			if (ListSeparatorChanged != null)
			{
				ListSeparatorChanged(sender, separator);
			}
		}

		public static bool isAdmin()
		{
			string value;
			try
			{
				// The flag is read from the machine hive, which an ordinary user can't write. A missing
				// key or non-string Admin value, or any registry error, gives false; only the string
				// "1" counts.
				Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\SOLRENEX\\SpectraPen");
				// A missing key leaves regKey null, and the resulting exception lands in the catch
				// below.
				value = (string)regKey.GetValue("Admin");
				regKey.Close();
			}
			catch (Exception)
			{
				return false;
			}

			if (value == "1")
			{
				return true;
			}
			return false;
		}
	}
}
