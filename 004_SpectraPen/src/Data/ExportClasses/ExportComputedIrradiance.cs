/*
 * Writes the computed-irradiance block as a formula-by-result table. Rows follow the formula
 * abbreviations of the first ResultValues named for this block, and each row gathers, in list
 * order, the matching values from every result set with that name. If no result set carries the
 * name, the method returns before writing anything, the header included. Inherited writers emit
 * the name-keyed header rows and the block ending.
 */
using System.Linq;
using System.IO;
using SpectraPen.CustomControls;
using SpectraPen.Unit;
using SpectraPen.Unit.DataV2;
using SpectraPen.Unit.Data.ExportClasses;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportComputedIrradiance : ExportComputedSpectrumBase
    {
        public ExportComputedIrradiance(RawDataV2 data, ComputedData computed, char separator) : base(data, computed, separator, "Irradiance", "Computed Irradiance")
        {
        }

        public override void Export(TextWriter writer, ExportSettings exportSettings)
        {
            ResultValues results = computed.LResultValue.Where(item => item.NameOfSpectrum == spectrumName).FirstOrDefault();
            if (results == null)
            {
                return;
            }

            writer.Write(computedSpectrumName + listSeparator);

            WriteTime(writer, spectrumName);
            WriteIndex(writer, spectrumName);
            WriteDescription(writer, spectrumName);
            WriteGPS(writer, spectrumName);

            for (int j = 0; j < results.AbbreviationOfFormula.Count; j++)
            {
                writer.WriteLine();
                writer.Write(results.AbbreviationOfFormula[j]);
                writer.Write(listSeparator);

                // A formula listed twice in one result set yields two cells in its row, since
                // every index with a matching abbreviation is written.
                foreach (var item in computed.LResultValue)
                {
                    if (item.NameOfSpectrum == spectrumName)
                    {
                        for (int i = 0; i < item.AbbreviationOfFormula.Count; i++)
                        {
                            if (item.AbbreviationOfFormula[i] == results.AbbreviationOfFormula[j])
                            {
                                // A NaN cell prints "NA" followed by the separator, so it takes up
                                // one field just as a numeric cell does.
                                if (double.IsNaN(item.Values[i]))
                                {
                                    writer.Write("NA" + listSeparator);
                                }
                                else
                                {
                                    writer.Write(item.Values[i].ToString(info));
                                    writer.Write(listSeparator);
                                }
                            }
                        }
                    }
                }
            }

            WriteEnding(writer, computedSpectrumName, exportSettings.ExportFileSettings);
        }
    }
}
