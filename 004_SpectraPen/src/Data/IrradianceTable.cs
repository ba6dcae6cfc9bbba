/*
 * Fills the table with one row for each scope-time spectrum. Each row holds the spectrum's index,
 * time, name, optional GPS text and the formula values of its "Irradiance" result, and is recorded
 * against its spectrum in the inherited assignment map.
 */
using SpectraPen.Unit.Data.DataTables;
using SpectraPen.Unit.DataV2;
using SpectraPen.Unit.Data.Numerix;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SpectraPen.Data
{
    public class IrradianceTable : SpectrumDataTable
    {
        public IrradianceTable(RawDataV2 data, IEnumerable<SpectrumFormula> formulas, ComputedData computed) : base(data, formulas, computed)
        {
        }

        protected override void UpdateRowSource(RawDataV2 data, ComputedData computed)
        {
            for (int i = 0; i < data.SpecList.Count; i++)
            {
                var globalItem = data.SpecList[i];

                if (globalItem.TypeID == TypeID.Dark || globalItem.TypeID == TypeID.Reference)
                    continue;

                // Only scope-time spectra get a row, so every other type is skipped here.
                if (globalItem.TypeID != TypeID.ScopeTime)
                    continue;

                int columnIndex = 0;
                var row = NewRow();
                // The fixed columns go in by position and must match the inherited column order.
                // The GPS column exists only when existGps is set.
                row[columnIndex++] = globalItem.MeasureIndex;
                row[columnIndex++] = globalItem.GetTime().ToString();
                row[columnIndex++] = (string.IsNullOrEmpty(globalItem.Name) ? 
                    string.Empty : 
                    globalItem.Name);

                if (existGps)
                {
                    var gpsData = globalItem.GetGPS();

                    row[columnIndex++] = gpsData != null ? gpsData.ToString() : string.Empty;
                }

                // Throws if computed has no entry for this spectrum or no result named
                // "Irradiance".
                var value = computed.Values[globalItem]["Irradiance"];

                if (value != null)
                {
                    for (int j = 0; j < value.Values.Count; j++)
                    {
                        // Each value goes to the column named by its abbreviation, which must
                        // exist. The value is cut to four decimals, so 2.718281 is shown as
                        // 2.7182.
                        row[value.AbbreviationOfFormula[j]] = VectorValues
                            .TruncNumber(4, value.Values[j])
                            .ToString(CultureInfo.CurrentCulture.NumberFormat);
                    }
                }

                this.Rows.Add(row);
                this.assignment.Add(globalItem, row);
            }
        }
    }
}
