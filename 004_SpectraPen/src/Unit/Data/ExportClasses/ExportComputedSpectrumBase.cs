/*
 * Adds a second, fixed title to the spectrum exporter. Subclasses match results by the base
 * spectrum name and write computedSpectrumName as the section title and the ending key.
 */
using SpectraPen.Data;
using SpectraPen.Unit.DataV2;

namespace SpectraPen.Unit.Data.ExportClasses
{
    public abstract class ExportComputedSpectrumBase : ExportSpectrumBase
    {
        protected readonly string computedSpectrumName;
        
        protected ExportComputedSpectrumBase(RawDataV2 data, ComputedData computed, char separator, string spectrumName, string computedSpectrumName) 
            : base(data, computed, separator, spectrumName)
        {
            
            this.computedSpectrumName = computedSpectrumName;
        }
   }
}
