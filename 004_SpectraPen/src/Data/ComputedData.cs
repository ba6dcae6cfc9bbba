/*
 * Stores computed results per spectrum in two ways. The first is a pair of parallel lists, where
 * the same index pairs a spectrum with one result. The second is Values, keyed by spectrum and
 * then by result name, which the tables read. Add keeps both in step.
 */
using SpectraPen.Unit.Data;
using SpectraPen.Unit.DataV2;
using System;
using System.Collections.Generic;

namespace SpectraPen.Data
{
    public class ComputedData
    {
        /// <summary>
        /// Setting a list replaces it without touching Values or the other list, so the caller must
        /// keep the pair aligned.
        /// </summary>
        public List<ResultValues> LResultValue
        {
            get { return lResultValue; }
            set { lResultValue = value; }
        }

        public List<SpectrumData> LSpectrum
        {
            get { return lSpectrum; }
            set { lSpectrum = value; }
        }

        /// <summary>
        /// A spectrum with several results appears once per result in the lists but only once in
        /// Values. There, a result with the same name replaces the earlier one.
        /// </summary>
        public void Add(SpectrumData spec, ResultValues result)
        {
            this.lResultValue.Add(result);
            this.lSpectrum.Add(spec);

            if (!Values.ContainsKey(spec))
                Values[spec] = new Dictionary<string, ResultValues>();

            Values[spec][result.NameOfSpectrum] = result;
        }

        public void Remove(SpectrumData spec)
        {

            int index = lSpectrum.IndexOf(spec);
            if (index > -1)
            {
                lSpectrum.Remove(spec);
                lResultValue.RemoveAt(index);
                Values.Remove(spec);
                // Calls itself again so that each further list entry of the same spectrum is also
                // removed; the recursion stops once IndexOf gives -1.
                Remove(spec);
            }
        }

        public Dictionary<SpectrumData, Dictionary<string, ResultValues>> Values = new Dictionary<SpectrumData, Dictionary<string, ResultValues>>();

        private List<ResultValues> lResultValue = new List<ResultValues>();
        private List<SpectrumData> lSpectrum = new List<SpectrumData>();
    }
}
