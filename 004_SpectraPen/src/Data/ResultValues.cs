/*
 * Holds the results of one spectrum kind as four parallel lists. Index i of Values, Decimals,
 * AbbreviationOfFormula and Tags together describe one formula result. The tables read Values and
 * AbbreviationOfFormula pairwise, so the lists must stay the same length, which the adding methods
 * keep when given matching input.
 */
using System.Collections.Generic;
using System.Linq;

namespace SpectraPen.Data
{
    public class ResultValues
    {
        /// <summary>
        /// ComputedData.Add files this result under this name, and the tables look it up by it, for
        /// example "Absorbance".
        /// </summary>
        public string NameOfSpectrum { get; private set; }

        public List<double> Values { get; private set; }
        public List<int> Decimals { get; private set; }
        public List<string> AbbreviationOfFormula { get; private set; }
        /// <summary>
        /// Because of the public setter, a replacement list must have one entry per value to keep
        /// the lists aligned.
        /// </summary>
        public List<string> Tags { get; set; }
        

        public ResultValues(string nameOfSpectrum)
        {
            this.NameOfSpectrum = nameOfSpectrum;
            Values = new List<double>();
            Decimals = new List<int>();
            AbbreviationOfFormula = new List<string>();
            this.Tags = new List<string>();
        }

        public ResultValues(double[] result, int[] decimals, string[] abbrevation, string nameOfSpectrum)
        {
            // The arrays are copied, and each result gets an empty tag, as Add gives one.
            this.Values = new List<double>(result);
            this.Decimals = new List<int>(decimals);
            this.AbbreviationOfFormula = new List<string>(abbrevation);
            this.NameOfSpectrum = nameOfSpectrum;
            this.Tags = new List<string>(Enumerable.Repeat(string.Empty, this.Values.Count));
        }

        public ResultValues(List<double> result, List<int> decimals, List<string> abbrevation, string nameOfSpectrum)
        {
            // The caller's lists are kept, not copied, so later changes on either side are shared.
            // Each result gets an empty tag, as Add gives one.
            this.Values = result;
            this.Decimals = decimals;
            this.AbbreviationOfFormula = abbrevation;
            this.Tags = new List<string>(Enumerable.Repeat(string.Empty, this.Values.Count));
            this.NameOfSpectrum = nameOfSpectrum;
        }

        /// <summary>
        /// Gives an empty tag so that Tags keeps one entry per value.
        /// </summary>
        public void Add(double result, int decimals, string abbrevation)
        {
            Values.Add(result);
            Decimals.Add(decimals);
            AbbreviationOfFormula.Add(abbrevation);
            this.Tags.Add(string.Empty);
        }

        public void Add(double result, int decimals, string abbrevation, string tag)
        {
            Values.Add(result);
            Decimals.Add(decimals);
            AbbreviationOfFormula.Add(abbrevation);
            this.Tags.Add(tag);
        }

        /// <summary>
        /// The sequences are appended as given, with no length check, so they must have equal
        /// counts. For example, three values with two tags leave Tags one entry short and
        /// misaligned from then on.
        /// </summary>
        public void AddRange(IEnumerable<double> result, IEnumerable<int> decimals, IEnumerable<string> abbrevation, IEnumerable<string> tag)
        {
            Values.AddRange(result);
            Decimals.AddRange(decimals);
            AbbreviationOfFormula.AddRange(abbrevation);
            this.Tags.AddRange(tag);
        }
    }
}
