/*
 * Writes a set of export items to disk, either as CSV or as an Excel workbook. For CSV it writes
 * all items into one file at path, or, in multi-file mode, treats path as a folder and writes one
 * file per item. For Excel, each item first renders its text into memory; that text is then parsed
 * into its own worksheet using the same separator, and the row labelled Time gets a date format.
 * Errors in either mode are rethrown wrapped, with the original kept as inner exception, while a
 * failing Excel worksheet is only logged and skipped.
 */
using SpectraPen.Data.ExportClasses;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;

namespace SpectraPen.Unit.Data.ExportClasses
{
    class FileExporter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Export(string path, IEnumerable<IExportItem> exportItems, ExportSettings exportSettings, char separator)
        {
            // Any format other than CSV or Excel writes nothing.
            if (exportSettings.ExportFileSettings.FileFormat == ExportFile.CSV)
            {
                try
                {
                    if (exportSettings.ExportFileSettings.FileType == ExportFileType.SingleFile)
                    {
                        using (FileStream stream = File.Create(path))
                        {
                            using (StreamWriter writer = new StreamWriter(stream))
                            {
                                // Items are written back to back, in the given order, into one
                                // stream; only the footers the items write themselves separate
                                // them.
                                foreach (var exportItem in exportItems)
                                {
                                    exportItem.Export(writer, exportSettings);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var exportItem in exportItems)
                        {
                            // Named after the item's type, so two items of the same type map to
                            // the same file, and File.Create overwrites the first.
                            string spectrumName = GetExportItemName(exportItem);
                            using (FileStream stream = File.Create(Path.Combine(path, spectrumName) + ".CSV"))
                            {
                                using (StreamWriter writer = new StreamWriter(stream))
                                {
                                    exportItem.Export(writer, exportSettings);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("CSV export exception -> " + e.Message, e);
                }
            }

            else if (exportSettings.ExportFileSettings.FileFormat == ExportFile.Excel)
            {
                try
                {
                    // The delimiter, the line end and the invariant culture must match what the
                    // items write, or numbers would load as text or split wrongly.
                    ExcelTextFormat excelTextFormat = new ExcelTextFormat();
                    excelTextFormat.Delimiter = separator;
                    excelTextFormat.EOL = Environment.NewLine;
                    excelTextFormat.Culture = System.Globalization.CultureInfo.InvariantCulture;

                    using (FileStream stream = File.Create(path))
                    {
                        using (var excelPackage = new ExcelPackage(stream))
                        {
                            foreach (var exportItem in exportItems)
                            {
                                // The item writes into memory; LoadFromText then parses that text
                                // into cells starting at A1.
                                StringBuilder exportItemText = new StringBuilder();
                                using (StringWriter writer = new StringWriter(exportItemText))
                                {
                                    exportItem.Export(writer, exportSettings);
                                }

                                string worksheetName = GetExportItemName(exportItem);
                                string worksheetText = exportItemText.ToString();

                                //Some worksheets could not be exported, e.g. export of empty exportSpectralRadiance (EmptyResult ex)
                                try
                                {
                                    // A sheet added before a failure later in this block stays in
                                    // the workbook.
                                    var worksheet = excelPackage.Workbook.Worksheets.Add(worksheetName);
                                    worksheet.Cells["A1"].LoadFromText(worksheetText, excelTextFormat);

                                    //Format date time row
                                    // Checks column A of rows 1 to 9 only and formats the first
                                    // row whose label starts with "Time"; a number there is no label.
                                    for (int rowIndex = 1; rowIndex < ExcelExportSettings.DATE_TIME_LOOKUP_TOP_ROWS; rowIndex++)
                                    {
                                        string rowName = worksheet.GetValue(rowIndex, 1) as string;
                                        if (!string.IsNullOrEmpty(rowName) && rowName.StartsWith(ExcelExportSettings.DATE_TIME_ROW))
                                        {
                                            worksheet.Row(rowIndex).Style.Numberformat.Format = ExcelExportSettings.DATE_TIME_FORMAT;
                                            break;
                                        }
                                    }

                                    //Format cells
                                    worksheet.Cells.AutoFitColumns();
                                }
                                catch (Exception e)
                                {
                                    log.Error($"Excel export worksheet name {worksheetName} exc: {e.Message}");
                                }
                            }

                            // Writes the whole package into the stream opened by File.Create,
                            // once, after all worksheets are added.
                            excelPackage.Save();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"Excel export exception -> {e.Message}", e);
                }
            }
        }

        private static string GetExportItemName(IExportItem item)
        {
            // Removes every occurrence of Export from the type name; for example,
            // ExportSpectralRadiance gives SpectralRadiance.
            return item.GetType().Name.Replace("Export", string.Empty);
        }

        private class ExcelExportSettings
        {
            /// <summary>
            /// Matches the label the WriteTime helpers put in column A.
            /// </summary>
            public const string DATE_TIME_ROW = "Time";
            public const string DATE_TIME_FORMAT = "dd/mm/yyyy hh:mm:ss";
            public const int DATE_TIME_LOOKUP_TOP_ROWS = 10; //top rows to find with the time
        }
    }
}
