/*
 * Fills the table with one row for every spectrum except dark and reference spectra. Each row
 * holds the spectrum's index, time, name, optional GPS text and the formula values of its "Scope"
 * result, and is stored against its spectrum in the inherited assignment map.
 */
using SpectraPen.Unit.Data.DataTables;
using SpectraPen.Unit.DataV2;
using SpectraPen.Unit.Data.Numerix;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SpectraPen.Data
{
    public class ScopeTable : SpectrumDataTable
    {
        public ScopeTable(RawDataV2 data, IEnumerable<SpectrumFormula> formulas, ComputedData computed) : base(data, formulas, computed)
        {
        }

        protected override void UpdateRowSource(RawDataV2 data, ComputedData computed)
        {
            for (int i = 0; i < data.SpecList.Count; i++)
            {
                var globalItem = data.SpecList[i];

                if (globalItem.TypeID == TypeID.Dark || globalItem.TypeID == TypeID.Reference)
                    continue;

                // The leading columns are set by position in this fixed order, with GPS only when
                // existGps is set, matching the inherited layout.
                int columnIndex = 0;
                var row = NewRow();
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

                // Each listed spectrum must have a "Scope" result in computed, or the indexer
                // throws.
                var value = computed.Values[globalItem]["Scope"];

                if (value != null)
                {
                    for (int j = 0; j < value.Values.Count; j++)
                    {
                        // Columns are matched by formula abbreviation. Values are cut, not
                        // rounded, so 9.99999 appears as 9.9999.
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
