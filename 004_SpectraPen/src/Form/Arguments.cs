/*
 * Holds a tab page together with either raw data or a name, depending on the constructor used; the
 * other value stays null.
 */
using SpectraPen.Unit.DataV2;
using System.Windows.Forms;

namespace SpectraPen.Form
{
	public class Arguments
	{
		private RawDataV2 data;

		private TabPage page;

		private string name;

		public RawDataV2 Data => data;

		public TabPage Page => page;

		public string Name => name;

		public Arguments(RawDataV2 rdata, TabPage tpage)
		{
			data = rdata;
			page = tpage;
		}

		public Arguments(TabPage tpage, string sname)
		{
			name = sname;
			page = tpage;
		}
	}
}
