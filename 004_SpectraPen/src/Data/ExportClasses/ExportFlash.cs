/*
 * Writes the flash measurements as a table section: a title line, a header row, one row per entry
 * of data.FlashList in list order, and the base ending. Each row holds the type, the time from
 * GetTime, six numeric readings and the result. The fields follow the header's nine-column order,
 * with no separator after the last one.
 */
using SpectraPen.Unit.DataV2;
using System;
using System.IO;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportFlash : SpectraPen.Unit.Data.ExportClasses.ExportSpectrumBase
    {
        public ExportFlash(RawDataV2 data, ComputedData computed, char separator)
            : base(data, computed, separator, "Flash Data")
        {
        }

        public override void Export(TextWriter writer, SpectraPen.Unit.Data.ExportClasses.ExportSettings exportSettings)
        {
            // The section name stands on a line of its own, so the header row's nine fields, with
            // no separator after "Result", line up with the data rows below.
            writer.WriteLine(spectrumName + this.listSeparator);

            writer.Write("Type");
            writer.Write(listSeparator);

            writer.Write("Date");
            writer.Write(listSeparator);

            writer.Write("Light [nm]");
            writer.Write(listSeparator);

            writer.Write("Emission [nm]");
            writer.Write(listSeparator);

            writer.Write("Ref. Background");
            writer.Write(listSeparator);

            writer.Write("Reference");
            writer.Write(listSeparator);

            writer.Write("Background");
            writer.Write(listSeparator);

            writer.Write("Value");
            writer.Write(listSeparator);

            writer.Write("Result");
            writer.WriteLine();

            // An empty FlashList leaves only the title and header rows before the ending.
            foreach (FlashData flash in data.FlashList)
            {
                writer.Write(flash.Type);
                writer.Write(listSeparator);

                writer.Write(flash.GetTime());
                writer.Write(listSeparator);

                // Each reading is cast to Int32 before it is written. If a reading is
                // floating-point, the cast drops its fraction (2.9 becomes 2) rather than rounding
                // it.
                writer.Write((Int32)flash.Light);
                writer.Write(listSeparator);

                writer.Write((Int32)flash.Emission);
                writer.Write(listSeparator);

                writer.Write((Int32)flash.RefBackground);
                writer.Write(listSeparator);

                writer.Write((Int32)flash.Reference);
                writer.Write(listSeparator);

                writer.Write((Int32)flash.Background);
                writer.Write(listSeparator);

                writer.Write((Int32)flash.Value);
                writer.Write(listSeparator);

                writer.Write(flash.Result);

                writer.WriteLine();
            }

            // The ending is keyed by the section title and by the file settings chosen for this
            // export.
            WriteEnding(writer, this.spectrumName, exportSettings.ExportFileSettings);
        }
    }
}
