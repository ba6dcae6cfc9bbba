/*
 * Writes the computed values of the spectrum named by the base spectrumName as a text table. It
 * writes a title cell, then the base class's time, index, description and GPS rows for that
 * spectrum, then one line per formula abbreviation, then the base ending. The first result with a
 * matching name fixes which rows appear and their order. If no result matches, nothing is written.
 */
using SpectraPen.Unit.DataV2;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportComputedScope : SpectraPen.Unit.Data.ExportClasses.ExportComputedSpectrumBase
    {
        public ExportComputedScope(RawDataV2 data, ComputedData computed, char separator)
            : base(data, computed, separator, "Scope", "Computed Scope")
        { }

        public override void Export(TextWriter writer, SpectraPen.Unit.Data.ExportClasses.ExportSettings export)
        {
            var results = computed.LResultValue.Where(item => item.NameOfSpectrum == spectrumName).FirstOrDefault();
            if (results == null)
                return;

            writer.Write(computedSpectrumName + this.listSeparator);

            WriteTime(writer, base.spectrumName);
            WriteIndex(writer, base.spectrumName);
            WriteDescription(writer, base.spectrumName);
            WriteGPS(writer, base.spectrumName);

            for (int i = 0; i < results.AbbreviationOfFormula.Count; i++)
            {
                writer.WriteLine();
                writer.Write(results.AbbreviationOfFormula[i]);
                writer.Write(this.listSeparator);

                // Each result that shares the spectrum name adds a cell to the row. A result
                // without this abbreviation writes no cell here, and one that lists it twice
                // writes two.
                foreach (var result in computed.LResultValue)
                    if (result.NameOfSpectrum == spectrumName)

                        for (int j = 0; j < result.AbbreviationOfFormula.Count; j++)
                            if (result.AbbreviationOfFormula[j] == results.AbbreviationOfFormula[i])
                            {
                                // NaN is written as NA. Numbers use the current culture's format,
                                // so the decimal separator follows the machine's settings.
                                if (Double.IsNaN(result.Values[j]))
                                    writer.Write("NA");
                                else
                                    writer.Write(result.Values[j].ToString(CultureInfo.CurrentCulture.NumberFormat));
                                writer.Write(this.listSeparator);
                            }
            }
            WriteEnding(writer, this.computedSpectrumName, export.ExportFileSettings);
        }
    }
}
