/*
 * Export file formats, either CSV or Excel.
 */
namespace SpectraPen.Unit.Data.ExportClasses
{
    public enum ExportFile
    {
        CSV,
        Excel
    }
}
