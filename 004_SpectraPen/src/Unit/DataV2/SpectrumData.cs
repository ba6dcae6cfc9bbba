/*
 * Stores one spectrum's raw counts with its type, name, integration time and the indices of its
 * dark and reference spectra in the owner's list. ToArray derives corrected values from these: it
 * subtracts the dark spectrum, divides by the reference's dark-corrected values and takes -log10,
 * depending on the type. ToJSON and JsonWriter render those values, and ToBinary writes the raw
 * record. The setters set Modified only on a real change. SpectrumDataExtension supplies the
 * in-place array steps.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SpectraPen.Unit.DataV2
{
    public class SpectrumData : MeasurementItem
    {
        public TypeID TypeID { get; private set; }
        public string Name { get; private set; }
        public int IntegrationTime { get; private set; }
        /// <summary>
        /// Index of the dark spectrum in Owner.GetAllSpectrums; a negative value means no dark
        /// correction.
        /// </summary>
        public int DarkCurrent { get; private set; }
        /// <summary>
        /// Index of the reference spectrum in the same list; a negative value means no division.
        /// </summary>
        public int Reference { get; private set; }
        public int[] Data { get; protected set; }
        public int MeasureIndex { get; private set; }

        /// <summary>
        /// MeasureIndex is requested from the owner before Data is assigned.
        /// </summary>
        public SpectrumData(TypeID typeID, string name, int integrationTime, int darkCurrent, int reference, int[] data, RawDataV2 rawData)
            : base(3, rawData)
        {
            TypeID = typeID;
            Name = name == null ? string.Empty : name;
            IntegrationTime = integrationTime;
            DarkCurrent = darkCurrent;
            Reference = reference;
            MeasureIndex = rawData.GetMeasureIndex(this);
            Data = data;
        }

        /// <summary>
        /// Setting the same index again leaves Modified as it was.
        /// </summary>
        public void SetDarkCurrent(int darkCurrent)
        {
            if (DarkCurrent == darkCurrent)
                return;

            DarkCurrent = darkCurrent;
            Modified = true;
        }

        public void SetReference(int reference)
        {
            if (Reference == reference)
                return;

            Reference = reference;
            Modified = true;
        }

        public void SetName(string name)
        {
            if (Name == name)
                return;

            Name = name;
            Modified = true;
        }

        /// <summary>
        /// Emits the time, GPS text, type name and the values from ToArray. Count types print with
        /// the current culture's default format, and ratio types with five decimals in invariant
        /// culture. Any other type gives an empty data array, and an empty Data makes array[0]
        /// throw.
        /// </summary>
        public string ToJSON()
        {
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append(@"""time"":""" + this.GetTime().ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + @""",");
            str.Append(@"""gps"":""");

            // With no GPS item the field is an empty string.
            str.Append(this.GetGPS() == null ? @""",": this.GetGPS().ToString() + @""",");

            str.Append(@"""type"":""" + this.TypeID + @""",");

            str.Append(@"""data"":[");

            switch (this.TypeID)
            {
                case TypeID.ScopeTime:
                case TypeID.Reference:
                case TypeID.Scope:
                    {
                        var array = ToArray();
                        int len = array.Length;
                        str.Append(array[0].ToString());
                        for (int i = 1; i < len; i++)
                        {
                            str.Append(',');
                            str.Append(array[i].ToString());
                        }
                    }
                    break;
                case TypeID.Absorbance:
                case TypeID.Transmittance:
                    {
                        var array = ToArray();
                        int len = array.Length;
                        double item = array[0];
                        str.Append(item.ToString("F05", CultureInfo.InvariantCulture));
                        for (int i = 1; i < len; i++)
                        {
                            str.Append(',');
                            item = array[i];
                            str.Append(item.ToString("F05", CultureInfo.InvariantCulture));
                        }
                    }
                    break;
            }

            str.Append("]}");

            return str.ToString();
        }

        /// <summary>
        /// Example: a count of 1100 and a dark count of 100 give Scope 1000. If the reference has
        /// count 2100 and its own dark 100, Transmittance is 1000 / 2000 = 0.5. Absorbance is then
        /// -log10(0.5) ≈ 0.30103. A zero ratio stays 0 instead of becoming infinity, and types not
        /// listed return the raw counts.
        /// </summary>
        public virtual double[] ToArray(TypeID type)
        {
            IReadOnlyList<SpectrumData> spectrumDatas = Owner.GetAllSpectrums();

            double[] res = new double[Data.Length];

            for (int i = 0; i < res.Length; i++)
                res[i] = Data[i];

            switch (type)
            {
                case TypeID.ScopeTime:
                case TypeID.Reference:
                    if (DarkCurrent >= 0)
                        res.Subtract(spectrumDatas[DarkCurrent].Data);
                    break;
                case TypeID.Scope:
                    if (DarkCurrent >= 0)
                        res.Subtract(spectrumDatas[DarkCurrent].Data);
                    break;
                case TypeID.Transmittance:
                    if (DarkCurrent >= 0)
                        res.Subtract(spectrumDatas[DarkCurrent].Data);

                    if (Reference >= 0)
                        res.Divide(spectrumDatas[Reference].ToArray(TypeID.Scope));
                    break;
                case TypeID.Absorbance:
                    if (DarkCurrent >= 0)
                        res.Subtract(spectrumDatas[DarkCurrent].Data);

                    if (Reference >= 0)
                        res.Divide(spectrumDatas[Reference].ToArray(TypeID.Scope));

                    // Math.Abs keeps negative ratios from producing NaN.
                    res.Apply((v) => v != 0 ? -System.Math.Log10(System.Math.Abs(v)) : 0);
                    break;
            }

            return res;
        }

        /// <summary>
        /// Uses the spectrum's own type.
        /// </summary>
        public double[] ToArray() => ToArray(TypeID);

        /// <summary>
        /// Writes record tag 3, then type, name, integration time, dark and reference indices, the
        /// value count, and each raw value as an int.
        /// </summary>
        public override void ToBinary(BinaryWriter writer)
        {
            writer.Write(3);
            writer.Write((int)TypeID);
            RawDataV2.WriteString(writer, Name);
            writer.Write(IntegrationTime);
            writer.Write(DarkCurrent);
            writer.Write(Reference);
            writer.Write(Data.Length);

            foreach (int i in Data)
                writer.Write(i);
        }

        /// <summary>
        /// Takes one wavelength per raw count from Owner.Wavelength by pixel index.
        /// </summary>
        public virtual double[] WaveToArray()
        {
            int len = Data.Length;
            double[] res = new double[len];

            for (int i = 0; i < len; i++)
                res[i] = Owner.Wavelength(i);

            return res;
        }

        /// <summary>
        /// Changes the type without setting Modified.
        /// </summary>
        internal void LabelUnknown()
        {
            TypeID = TypeID.Unknown;
        }
    }

    static class SpectrumDataExtension
    {
        public delegate double Proc(double value);

        /// <summary>
        /// Works only over the shorter length, so extra entries in values stay unchanged.
        /// </summary>
        public static void Subtract(this double[] values, int[] sub)
        {
            int len = System.Math.Min(values.Length, sub.Length);

            for (int i = 0; i < len; i++)
                values[i] = values[i] - sub[i];
        }

        /// <summary>
        /// Example: [4, 5] divided by [2, 0] becomes [2, 0]. A zero divisor yields 0, and entries
        /// beyond the shorter length stay unchanged.
        /// </summary>
        public static void Divide(this double[] values, double[] div)
        {
            int len = System.Math.Min(values.Length, div.Length);

            for (int i = 0; i < len; i++)
                values[i] = (div[i] == 0 ? 0 : values[i] / div[i]);
        }

        /// <summary>
        /// Replaces each entry in place with the result of proc.
        /// </summary>
        public static void Apply(this double[] values, Proc proc)
        {
            int len = values.Length;

            for (int i = 0; i < len; i++)
                values[i] = proc(values[i]);
        }
    }
}
