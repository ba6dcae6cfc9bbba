/*
 * Presents a set of spectra as a DataTable with one row per spectrum and one column per formula
 * parameter, and keeps a map from each spectrum to its row. The constructor decides whether a Gps
 * column is needed, builds the columns, and then has the subclass fill rows through
 * UpdateRowSource, which is expected to record each row in the map. The lookup and edit methods
 * read only that map, so a row missing from it can't be found by spectrum.
 */
using SpectraPen.Unit.Data.Numerix;
using SpectraPen.Unit.DataV2;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SpectraPen.Data.ExportClasses;
using SpectraPen.Data;

namespace SpectraPen.Unit.Data.DataTables
{
    public abstract class SpectrumDataTable : DataTable
    {
        /// <summary>
        /// Filled by subclasses in UpdateRowSource; the row-to-spectrum lookup scans its values.
        /// </summary>
        protected Dictionary<SpectrumData, DataRow> assignment;
        protected bool existGps;

        public SpectrumDataTable(RawDataV2 data, IEnumerable<SpectrumFormula> formulas, ComputedData computed)
        {
            // Created before UpdateRowSource is called, since derived overrides run from inside
            // this base constructor, before their own constructor bodies.
            assignment = new Dictionary<SpectrumData, DataRow>();
            existGps = ExistGps(data.SpecList);

            UpdateColumns(formulas);
            UpdateRowSource(data, computed);
        }
        public void EditRowValue(string columnName, string value, SpectrumData spec)
        {
            DataRow row = GetRowBySpectrum(spec);
            if (row != null)
                row[columnName] = value;
        }
        protected virtual void UpdateColumns(IEnumerable<SpectrumFormula> formulas)
        {
            Columns.Clear();
            Columns.Add(CreateColumn("Index", true));
            Columns.Add(CreateColumn("Time", true));
            Columns.Add(CreateColumn("Name", false));
            // Added by name alone, so unlike the other fixed columns it is not read-only.
            if (existGps)
                Columns.Add("Gps");

            foreach (SpectrumFormula item in formulas)
            {
                // A parameter equal to an existing column name makes Columns.Add throw a
                // DuplicateNameException.
                Columns.Add(CreateColumn(item.Parameter, true));
            }


        }

        DataColumn CreateColumn(string name, bool readOnly)
        {
            return new DataColumn(name) { ReadOnly = readOnly };
        }
        protected abstract void UpdateRowSource(RawDataV2 data, ComputedData computed);

        protected virtual bool ExistGps(IEnumerable<SpectrumData> data)
        {
            foreach (SpectrumData spec in data)
            {
                if (spec.GetGPS() != null)
                    return true;
            }

            return false;
        }

        public SpectrumData GetSpectrumByRow(DataRow row)
        {
            // Linear scan over the map; gives null when no entry holds this row.
            return this.assignment.Where(item => item.Value == row).Select(item => item.Key).FirstOrDefault();
        }

        public DataRow GetRowBySpectrum(SpectrumData spec)
        {
            DataRow row = null;
            if (this.assignment.ContainsKey(spec))
                row = this.assignment[spec];

            return row;
        }
        public int GetRowIndexBySpectrum(SpectrumData spec)
        {
            // Unlike GetRowBySpectrum, an unknown spectrum makes the indexer throw
            // KeyNotFoundException; a row no longer in Rows gives -1.
            var row = this.assignment[spec];
            return Rows.IndexOf(row);
        }
    }
}
