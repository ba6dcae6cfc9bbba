/*
 * Removes a spectrum from a RawData, together with the dark and raw spectra just before it that
 * nothing else uses. MeasureData, Description and Index are parallel lists, and DarkCurrent and
 * Reference are positions in MeasureData, so removals shift them. The code first maps each
 * spectrum to the objects it points at, then removes items, then turns those objects back into
 * positions.
 */
using DeviceLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpectraPen.Unit
{
    [Obsolete]
    public class RawDataGarbageCollector
    {
        private SpectraPen.Data.RawData data;
        public RawDataGarbageCollector(SpectraPen.Data.RawData data)
        {
            this.data = data;
        }

        public void RemoveSpectrum(Spectrum spectrum)
        {
            var index = data.MeasureData.IndexOf(spectrum);
            if (index < 0)
                throw new Exception("Spectrum is not in list");
            RemoveSpectrum(index);            
        }

        public void RemoveSpectrum(int index)
        {
            if (index < 0 || index >= data.MeasureData.Count)
                throw new IndexOutOfRangeException();
                        
            // The map must be built before anything is removed, while the stored positions are
            // still valid.
            var map = CreatePointMap();

            RemoveSpectrumWithAsociatedData(index, map);

            RecalculatePointMap(map);
        }

        private void RecalculatePointMap(Dictionary<Spectrum, Spectrum[]> map)
        {
            foreach (var item in map)
            {
                var dark = item.Value[0];
                // A target that has been removed is no longer found and gives -1. This includes
                // spectra that pointed at the removed one.
                item.Key.DarkCurrent = data.MeasureData.IndexOf(dark);

                if (item.Value.Length > 1)
                {
                    var reference = item.Value[1];
                    item.Key.Reference = data.MeasureData.IndexOf(reference);
                }
            }
        }

        private void RemoveSpectrumWithAsociatedData(int spectrumIndex, Dictionary<Spectrum, Spectrum[]> map)
        {
            Spectrum spec = data.MeasureData[spectrumIndex];

            map.Remove(spec);
            RemoveItem(spectrumIndex);

            // Walks back over the run of RAW and DARK spectra just before the removed one and
            // stops at the first other type. Removing at i leaves the lower positions unchanged.
            // Example: with [DARK, RAW, X] where X uses both, removing X frees RAW, which then
            // frees DARK, leaving an empty list.
            for (int i = spectrumIndex - 1; i >= 0; i--)
            {
                if (data.MeasureData[i].ID != Spectrum.TypeID.RAW && data.MeasureData[i].ID != Spectrum.TypeID.DARK)
                    break;

                if (!IsPointedTo(map, data.MeasureData[i]))
                {
                    // A removed RAW leaves the map too, so its DARK no longer counts as used.
                    map.Remove(data.MeasureData[i]);
                    RemoveItem(i);
                }
            }
        }

        private bool IsPointedTo(Dictionary<Spectrum, Spectrum[]> map, Spectrum spec)
        {
            bool points = false;

            // A DARK counts as used when any entry's first slot holds it. A RAW counts as used
            // when any non-RAW entry's second slot holds it.
            foreach (var item in map)
            {
                switch (spec.ID)
                {
                    case Spectrum.TypeID.DARK:
                        points = item.Value[0] == spec;
                        break;
                    case Spectrum.TypeID.RAW:
                        if (item.Value.Length > 1)
                            points = item.Value[1] == spec;
                        break;
                }
                if (points) break;
            }
            return points;
        }

        private void RemoveItem(int index)
        {
            data.MeasureData.RemoveAt(index);
            // Removing at the same position from all three lists keeps them the same length and
            // order.
            data.Description.RemoveAt(index);
            data.Index.RemoveAt(index);
        }

        private Dictionary<Spectrum, Spectrum[]> CreatePointMap()
        {
            Dictionary<Spectrum, Spectrum[]> map = new Dictionary<Spectrum, Spectrum[]>();
            
            // DARK spectra get no entry. A RAW spectrum gets one slot for its dark, and every
            // other spectrum gets a dark slot and a reference slot. A slot stays null when its
            // position is -1.
            foreach (var item in data.MeasureData)
            {
                if (item.ID == Spectrum.TypeID.DARK)
                    continue;
                if (item.ID == Spectrum.TypeID.RAW)
                {
                    var targets = new Spectrum[1];
                    var dark = item.DarkCurrent;
                    if (dark > -1)
                        targets[0] = data.MeasureData[dark];                         
                    map.Add(item, targets);
                }
                else
                {
                    var targets = new Spectrum[2];
                    var dark = item.DarkCurrent;
                    var reference = item.Reference;

                    if (dark > -1)
                        targets[0] = data.MeasureData[dark]; 

                    if (reference > -1)
                        targets[1] = data.MeasureData[reference]; 
                    
                    map.Add(item, targets);
                }
            }
            return map;
        }
    }
}
