/*
 * Holds the options one export run needs: the items to export, whether exporters resample at whole
 * nanometres, and the file format and type handed to each exporter's ending. Only the file format
 * can be changed after construction.
 */
using System.Collections.Generic;

namespace SpectraPen.Unit.Data.ExportClasses
{
    public class ExportSettings
    {
        public ExportFileSettings ExportFileSettings { get; private set; }

        /// <summary>
        /// True sends the exporters down their interpolated value branch.
        /// </summary>
        public bool Interpolation { get; private set; }

        public IReadOnlyCollection<ExportItem> ExportItems { get; private set; }

        public ExportSettings(IReadOnlyCollection<ExportItem> exportItems, bool interpolation, ExportFileSettings exportFileSettings)
        {
            this.ExportItems = exportItems;
            this.Interpolation = interpolation;
            this.ExportFileSettings = exportFileSettings;
        }
    }

    public class ExportFileSettings
    {
        public ExportFile FileFormat { get; set; }
        public ExportFileType FileType { get; private set; }
        public ExportFileSettings(ExportFile exportFile, ExportFileType fileExportType)
        {
            this.FileFormat = exportFile;
            this.FileType = fileExportType;
        }
    }
}
