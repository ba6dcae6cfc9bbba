using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using SpectraPen.Unit.DataV2;
using SpectraPen.Unit.Data.DataTables;
namespace SpectraPen.CustomControls
{
    /// <summary>
    /// Grid bound to a SpectrumDataTable that remembers row visibility, because rebinding rebuilds
    /// rows and drops Visible flags.
    /// </summary>
    public class SpectrumDataGridView : DataGridView
    {
        /// <summary>
        /// Keyed by data row, since grid row objects are replaced when binding completes.
        /// </summary>
        private Dictionary<DataRow, bool> cacheVisibility = new Dictionary<DataRow, bool>();

        public event SpectrumDescEventHandler OnSpectrumDescriptionChanged;

        public SpectrumDataGridView()
        {
            this.CellEndEdit += new DataGridViewCellEventHandler(this.SpectrumDataGridView_CellEndEdit);
            this.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.SpectrumDataGridView_DataBindingComplete);
        }

        public void SetRowVisibility(SpectrumData spec, bool visible)
        {
            CurrencyManager currencyManager = (CurrencyManager)this.BindingContext[DataSource];
            // Binding is suspended so that hiding a row does not fail when it is the current row.
            // Mono refuses that row even then, so the position moves to another row first; the
            // only row of a grid can't be hidden there and stays.
            currencyManager.SuspendBinding();
            SpectrumDataTable dataSource = (SpectrumDataTable)DataSource;
            DataRow row = dataSource.GetRowBySpectrum(spec);
            int rowIndex = this.GetRowIndex(row);
            if (rowIndex != -1 && (visible || this.Rows.Count > 1))
            {
                if (!visible && currencyManager.Position == rowIndex)
                    currencyManager.Position = rowIndex == 0 ? 1 : 0;
                this.Rows[rowIndex].Visible = visible;
                this.cacheVisibility[row] = visible;
            }
            currencyManager.ResumeBinding();
        }

        public void RemoveRow(SpectrumData spec)
        {
            if (this.BindingContext == null)
                return;
            CurrencyManager currencyManager = (CurrencyManager)this.BindingContext[DataSource];
            currencyManager.SuspendBinding();
            SpectrumDataTable dataSource = (SpectrumDataTable)DataSource;
            DataRow row = dataSource.GetRowBySpectrum(spec);
            // The cache entry goes first so a removed row is not looked up again when binding
            // completes. A spectrum without a row, such as a dark one, has nothing to remove.
            if (row != null)
            {
                this.cacheVisibility.Remove(row);
                dataSource.Rows.Remove(row);
            }
            currencyManager.ResumeBinding();
        }

        public void EditRowValue(string columnName, string value, SpectrumData spec)
        {
            ((SpectrumDataTable)DataSource).EditRowValue(columnName, value, spec);
        }

        private int GetRowIndex(DataRow row)
        {
            foreach (DataGridViewRow gridRow in this.Rows)
            {
                if (row == ((DataRowView)gridRow.DataBoundItem).Row)
                    return this.Rows.IndexOf(gridRow);
            }
            return -1;
        }

        private void SpectrumDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (KeyValuePair<DataRow, bool> cachedRowVisibility in this.cacheVisibility)
            {
                int rowIndex = this.GetRowIndex(cachedRowVisibility.Key);
                // Every cached row must still be in the grid; a missing row gives index -1 and the
                // indexer throws.
                this.Rows[rowIndex].Visible = cachedRowVisibility.Value;
            }
        }

        private void SpectrumDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            CurrencyManager currencyManager = (CurrencyManager)this.BindingContext[DataSource];
            currencyManager.SuspendBinding();
            SpectrumDataTable dataSource = (SpectrumDataTable)DataSource;
            // The grid row is looked up through its bound item, as a sorted grid orders its rows
            // apart from the table.
            DataRow dataRow = ((DataRowView)this.Rows[e.RowIndex].DataBoundItem).Row;
            SpectrumData spectrumByRow = dataSource.GetSpectrumByRow(dataRow);
            // An empty cell gives DBNull, so the description falls back to the spectrum time.
            string desc = dataRow[e.ColumnIndex].GetType() == typeof(DBNull) ? spectrumByRow.GetTime().ToString() : (string)dataRow[e.ColumnIndex];
            if (this.OnSpectrumDescriptionChanged != null)
                this.OnSpectrumDescriptionChanged(spectrumByRow, desc);
            // After an edit the cursor moves down one row in the same column, unless it is already
            // on the last row or the next row is hidden.
            if (e.RowIndex + 1 < Rows.Count && Rows[e.RowIndex + 1].Visible)
                this.CurrentCell = this.Rows[e.RowIndex + 1].Cells[e.ColumnIndex];
            currencyManager.ResumeBinding();
        }
    }
}
