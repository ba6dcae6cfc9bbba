/*
 * Whether an export goes into a single file or into several files.
 */
namespace SpectraPen.Unit.Data.ExportClasses
{
    public enum ExportFileType
    {
        SingleFile,
        MultiFile
    }
}
