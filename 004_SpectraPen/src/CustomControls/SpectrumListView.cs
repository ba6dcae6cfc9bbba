/*
 * List view in details mode that shows one row per spectrum, made of a colour cell, the spectrum's
 * index and a description. Each item keeps its SpectrumData in Tag. Removal, lookup and text edits
 * find an item by scanning the Tags for the first match, and they do nothing when no item matches.
 * CreateItem fills the cells in the fixed order that EditItemText depends on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpectraPen.Unit.DataV2;
namespace SpectraPen.CustomControls
{
    public class SpectrumListView : ListView
    {
        public SpectrumListView()
        {
            this.View = View.Details;
            this.CreateColumns();
        }

        private void CreateColumns()
        {
            // Three unlabelled columns, for the colour swatch, the spectrum index and the
            // description, with the description widest.
            this.Columns.AddRange(new ColumnHeader[3]
            {
        new ColumnHeader() { Width = 30 },
        new ColumnHeader() { Width = 30 },
        new ColumnHeader() { Width = 120 }
            });
        }

        public void RemoveItem(SpectrumData spec)
        {
            int itemIndex = this.GetItemIndex(spec);
            if (itemIndex == -1)
                return;
            this.Items.RemoveAt(itemIndex);
        }

        public int GetItemIndex(SpectrumData spec)
        {
            int itemIndex = -1;
            for (int index = 0; index < this.Items.Count; ++index)
            {
                if ((SpectrumData)this.Items[index].Tag == spec)
                {
                    itemIndex = index;
                    break;
                }
            }
            return itemIndex;
        }

        public void CreateItem(Color col, string text, SpectrumData spec, int spectrumIndex)
        {
            ListViewItem listViewItem = new ListViewItem();
            listViewItem.Checked = true;
            listViewItem.BackColor = col;
            listViewItem.Tag = spec;
            string description = string.Empty;
            // Null or empty text falls back to the spectrum's measurement time, formatted with the
            // current culture's date and time settings.
            if (!string.IsNullOrEmpty(text))
                description = text;
            else
                description = spec.Owner.GetMeasurementByItem(spec).Time.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
            // Turning off item style lets the back colour fill only the first cell as a swatch, so
            // the index and description cells keep the list's own colour.
            listViewItem.UseItemStyleForSubItems = false;
            ListViewItem.ListViewSubItem listViewSubItem = new ListViewItem.ListViewSubItem(listViewItem, description)
            {
                Name = "textItem"
            };
            listViewItem.SubItems.Add(spectrumIndex.ToString());
            listViewItem.SubItems.Add(listViewSubItem);
            this.Items.Add(listViewItem);
        }

        public void EditItemText(string newText, SpectrumData spec)
        {
            ListViewItem item = this.GetItem(spec);
            if (item == null)
                return;
            // Index 2 is the description cell, which follows the main item cell and the index cell
            // that CreateItem adds.
            item.SubItems[2].Text = newText;
        }

        public ListViewItem GetItem(SpectrumData spec)
        {
            ListViewItem listViewItem = null;
            foreach (ListViewItem item in Items)
            {
                if (spec == (SpectrumData)item.Tag)
                {
                    listViewItem = item;
                    break;
                }
            }
            return listViewItem;
        }
    }
}
