/*
 * Merges readings from several sensors into one spectrum sorted by wavelength. The constructor
 * first gives SpectrumData the first sensor's integration time and data. ProcessData then flattens
 * all sensors, gives each reading a wavelength from Owner.Wavelength(sensor, pixel), and reorders
 * counts and wavelengths together. ToArray applies the dark, reference and log steps to the merged
 * counts. ToBinary writes the unsorted per-sensor readings instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SpectraPen.Unit.DataV2
{
    public class MultiSpectrumData : SpectrumData
    {
        readonly SensorData[] sensorData;
        double[] waveLengths;

        /// <summary>
        /// list must hold at least one sensor, because list[0] is read before anything else.
        /// </summary>
        public MultiSpectrumData(TypeID typeID, string name, int darkCurrent, int reference, SensorData[] list, RawDataV2 rawData)
            : base(typeID, name, list[0].IntegrationTime, darkCurrent, reference, list[0].Data, rawData)
        {
            sensorData = list;
            ProcessData();
        }

        public override double[] WaveToArray()
        {
            return waveLengths;
        }

        /// <summary>
        /// Writes record tag 7, then type, name, dark and reference indices, then each sensor's id,
        /// integration time, count and raw values. The sorted Data is not written.
        /// </summary>
        public override void ToBinary(BinaryWriter writer)
        {
            writer.Write(7);
            writer.Write((int)TypeID);
            RawDataV2.WriteString(writer, Name);
            writer.Write(DarkCurrent);
            writer.Write(Reference);
            writer.Write(sensorData.Length); // sensor count

            for (int i = 0; i < sensorData.Length; i++)
            {
                writer.Write(sensorData[i].SensorID);
                writer.Write(sensorData[i].IntegrationTime);
                writer.Write(sensorData[i].Data.Length);

                foreach (int j in sensorData[i].Data)
                    writer.Write(j);
            }
        }

        /// <summary>
        /// Dark counts and the reference's scope values are matched by array position against the
        /// wavelength-sorted counts. Subtract and Divide only touch the overlapping length.
        /// </summary>
        public override double[] ToArray(TypeID type)
        {
            IReadOnlyList<SpectrumData> spectrumDatas = Owner.GetAllSpectrums();

            double[] values = new double[Data.Length];

            for (int i = 0; i < values.Length; i++)
                values[i] = Data[i];

            switch (type)
            {
                case TypeID.ScopeTime:
                case TypeID.Reference:
                    if (DarkCurrent >= 0)
                        values.Subtract(spectrumDatas[DarkCurrent].Data);
                    break;
                case TypeID.Scope:
                    if (DarkCurrent >= 0)
                        values.Subtract(spectrumDatas[DarkCurrent].Data);
                    break;
                case TypeID.Transmittance:
                    if (DarkCurrent >= 0)
                        values.Subtract(spectrumDatas[DarkCurrent].Data);

                    if (Reference >= 0)
                        values.Divide(spectrumDatas[Reference].ToArray(TypeID.Scope));
                    break;
                case TypeID.Absorbance:
                    if (DarkCurrent >= 0)
                        values.Subtract(spectrumDatas[DarkCurrent].Data);

                    if (Reference >= 0)
                        values.Divide(spectrumDatas[Reference].ToArray(TypeID.Scope));

                    values.Apply((v) => v != 0 ? -Math.Log10(Math.Abs(v)) : 0);
                    break;
            }

            return values;
        }

        /// <summary>
        /// Example: sensor 0 with counts 10 and 20 at wavelengths 500 and 600, plus sensor 1 with
        /// count 30 at 550, yields Data 10, 30, 20 and wavelengths 500, 550, 600. OrderBy is
        /// stable, so equal wavelengths keep sensor order.
        /// </summary>
        private void ProcessData()
        {
            var unitData = sensorData.SelectMany((item) => item.Data).ToArray();
            waveLengths = new double[unitData.Length];

            GenerateWaveLengths();

            var tuple = new Tuple<double, int>[unitData.Length];

            for (int i = 0; i < unitData.Length; i++)
                tuple[i] = new Tuple<double, int>(waveLengths[i], unitData[i]);

            // sorted is a lazy query that is enumerated twice; both passes give the same order,
            // which keeps Data and waveLengths aligned.
            var sorted = tuple.OrderBy((item) => item.Item1);

            Data = sorted.Select((item) => item.Item2).ToArray();
            waveLengths = sorted.Select((item) => item.Item1).ToArray();
        }

        /// <summary>
        /// Passes the sensor's position in the array, not its SensorID, to Wavelength.
        /// </summary>
        private void GenerateWaveLengths()
        {
            int index = 0;
            for (int i = 0; i < sensorData.Length; i++)
                for (int j = 0; j < sensorData[i].Data.Length; j++)
                    waveLengths[index++] = Owner.Wavelength(i, j);
        }
    }

    /// <summary>
    /// Holds one sensor's readings; the data array is stored as passed in.
    /// </summary>
    public class SensorData
    {
        public byte SensorID { get; private set; }
        public int IntegrationTime { get; private set; }
        public int[] Data { get; private set; }

        public SensorData(byte sensorID, int itime, int[] data)
        {
            SensorID = sensorID;
            IntegrationTime = itime;
            Data = data;
        }
    }
}
