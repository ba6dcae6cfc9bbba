/*
 * Tests SpectrumView on the shared window thread. The first test loads a data set and checks that
 * legend check boxes, chart series and grid rows stay in step. It also checks that a name edited
 * in the grid reaches the spectrum, the data's Modified flag and the other kind tabs, even in a
 * sorted grid. The second test writes a minimal data file in the layout RawDataV2 reads, then
 * checks the tabs derived from its one scope spectrum and their values. It ends by checking that a
 * formula ending in an integral term finishes loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SpectraPen.CustomControls;
using SpectraPen.Form;
using SpectraPen.Unit.DataV2;
using Xunit;

namespace Tests
{
    public class SpectrumViewTests
    {
        /// <summary>
        /// Each spectrum kind has its own tab page; this returns the first control of type T under
        /// the page with that caption.
        /// </summary>
        private static T Kind<T>(SpectrumView view, string kind) where T : Control =>
            Ui.All(Ui.All(view).OfType<TabPage>().First(p => p.Text == kind)).OfType<T>().First();

        [Fact]
        public void LegendHidesSpectraAndNameEditsRename()
        {
            Ui.OnThread(() =>
            {
                var view = new SpectrumView { Dock = DockStyle.Fill };
                using (var form = Ui.Show(view))
                {
                    view.SetData(DataTests.Download());
                    var legend = Kind<SpectrumListView>(view, "Scope");
                    var chart = Kind<SpectrumChart>(view, "Scope");
                    var grid = Kind<SpectrumDataGridView>(view, "Scope");
                    // Row 0 is the grid's current row.
                    Assert.Equal(0, grid.CurrentCell.RowIndex);
                    // Unchecking legend item 0 must disable series 0 and hide grid row 0, while
                    // series 1 stays enabled.
                    legend.Items[0].Checked = false;
                    Assert.False(chart.Series[0].Enabled);
                    Assert.False(grid.Rows[0].Visible);
                    Assert.True(chart.Series[1].Enabled);

                    var transmittance = view.Data.SpecList[4];
                    // The row is found by its Index cell, because grid order need not follow
                    // SpecList.
                    int row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["Index"].Value.ToString() == "4").Index;
                    grid.Rows[row].Cells["Name"].Value = "leaf";
                    // OnCellEndEdit is protected, so it is invoked by reflection as if the user
                    // had finished editing the cell.
                    typeof(DataGridView).GetMethod("OnCellEndEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["Name"].Index, row) });
                    Assert.Equal("leaf", transmittance.Name);
                    Assert.True(view.Data.Modified);
                    Assert.Equal("leaf", Kind<SpectrumListView>(view, "Absorbance").GetItem(transmittance).SubItems[2].Text);
                    Assert.Equal("leaf", ((System.Data.DataTable)Kind<SpectrumDataGridView>(view, "Transmittance").DataSource).Rows[0]["Name"]);

                    // In a sorted grid the edited row names its own spectrum, and the hidden row
                    // after it takes no cursor.
                    legend.Items[0].Checked = true;
                    grid.Sort(grid.Columns["Index"], System.ComponentModel.ListSortDirection.Descending);
                    // After the descending sort, the next-to-last row is edited. spectrum maps a
                    // grid row to its spectrum through MeasureIndex, and the row after the edited
                    // one is hidden through the legend first.
                    row = grid.Rows.Count - 2;
                    Func<int, SpectraPen.Unit.DataV2.SpectrumData> spectrum = r =>
                        view.Data.SpecList.First(s => s.MeasureIndex.ToString() == grid.Rows[r].Cells["Index"].Value.ToString());
                    var edited = spectrum(row);
                    legend.GetItem(spectrum(row + 1)).Checked = false;
                    Assert.False(grid.Rows[row + 1].Visible);
                    grid.Rows[row].Cells["Name"].Value = "stem";
                    typeof(DataGridView).GetMethod("OnCellEndEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["Name"].Index, row) });
                    Assert.Equal("stem", edited.Name);

                    // The reference spectrum has no row here, and removing it changes nothing.
                    grid.RemoveRow(view.Data.SpecList[3]);
                    Assert.Equal(7, grid.Rows.Count);
                }
            });
        }

        [Fact]
        public void ScopeTimeSpectraShowIrradianceAndPhotonFluxDensity()
        {
            var file = Path.GetTempFileName();
            // A hand-written file in the layout RawDataV2 reads: a header string, a device string
            // holding sconst and iconst, and one ScopeTime spectrum named "sun" with 256 values,
            // each 1000.
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                RawDataV2.WriteString(writer, "SpectrapenData2.0");
                writer.Write(0);
                RawDataV2.WriteString(writer, "{device:{sconst:[300,2,0,0,0,0],iconst:[0.5,0.002]}}");
                writer.Write(1);
                writer.Write(2);
                writer.Write(new DateTime(2021, 6, 1).ToBinary());
                writer.Write(3);
                writer.Write((int)TypeID.ScopeTime);
                RawDataV2.WriteString(writer, "sun");
                writer.Write(100);
                writer.Write(-1);
                writer.Write(-1);
                writer.Write(256);
                for (int i = 0; i < 256; i++)
                    writer.Write(1000);
            }

            Ui.OnThread(() =>
            {
                var view = new SpectrumView();
                view.LoadFromFile(new SpectraPen.ProgressDialog(), file);
                Assert.Equal(new[] { "Scope", "Irradiance", "Photon Flux Density" }, Ui.All(view).OfType<TabControl>().First().TabPages.Cast<TabPage>().Select(p => p.Text));
                var irradiance = Kind<SpectrumChart>(view, "Irradiance").Series[0].Points;
                // 1000 counts times iconst[0] + iconst[0] * iconst[1] * pixel
                Assert.Equal(1000 * (0.5 + 0.5 * 0.002 * 10), irradiance[10].YValues[0], 6);
                Assert.Equal(320, irradiance[10].XValue, 6);
                var photons = Kind<SpectrumChart>(view, "Photon Flux Density").Series[0].Points;
                // The expected value is 510 × 320 × 8.3593e-5, about 13.642, compared to 6 decimal
                // places.
                Assert.Equal(irradiance[10].YValues[0] * 320 * 8.3593e-5, photons[10].YValues[0], 6);
                var table = (System.Data.DataTable)Kind<SpectrumDataGridView>(view, "Irradiance").DataSource;
                Assert.Equal("sun", table.Rows[0]["Name"]);
                // The E400-700 cell must be filled for the loaded spectrum.
                Assert.NotEqual("", table.Rows[0]["E400-700"].ToString());

                // An integral named after the last closing bracket ends the formula's loading.
                Assert.True(System.Threading.Tasks.Task.Run(() => new SpectraPen.Unit.Data.Numerix.SpectrumFormula("scope:X:x:1+integral",
                    new Numerix.NumerixParser(new SpectraPen.Unit.Data.Numerix.SpecContext().Teacher))).Wait(5000), "the formula never loaded");
            });
        }
    }
}
