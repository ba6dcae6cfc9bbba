/*
 * Items that write themselves to a text writer under given export settings.
 */
using SpectraPen.Unit.Data.ExportClasses;
using System.IO;

namespace SpectraPen.Data.ExportClasses
{
    public interface IExportItem
    {
        void Export(TextWriter writer, ExportSettings exportSettings);
    }
}
