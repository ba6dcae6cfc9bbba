/*
 * Saves a byte array as raw bytes, with no length prefix, into one fixed file under the common
 * application data folder. Each call overwrites the previous file. Any failure is logged by its
 * message only and is not thrown to the caller.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;

namespace SpectraPen.Unit.Data
{
    public static class ParseDataErrorLogger
    {
        static readonly String filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                        "ExampleVendor\\Spectrapen\\errordata.bin");
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void SaveToBinaryFile(Byte[] data)
        {
            try
            {
                using (FileStream fs = File.Create(filePath))
                {
                    using (BinaryWriter writer =
                        new BinaryWriter(fs))
                    {
                        writer.Write(data);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
        }
    }
}
