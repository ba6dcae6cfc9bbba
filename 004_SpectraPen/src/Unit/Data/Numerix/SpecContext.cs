using Numerix;
using SpectraPen.Unit.DataV2;
using System;
using System.Linq;

namespace SpectraPen.Unit.Data.Numerix
{
    /// <summary>
    /// Every instance registers the integral function under this fixed name when it is constructed.
    /// </summary>
    public class SpecContext : Context
    {
        public SpecContext()
            : base()
        {
            this.LearnFunctions();
        }

        private void LearnFunctions()
        {
            Operations.Integral_VectorValues_Double_Double integral = new Operations.Integral_VectorValues_Double_Double();
            base.AddFunction("integral_VectorValues_Double_Double", integral);
        }
    }

    /// <summary>
    /// A definition line reads "type:parameter:description:formula". Fewer than four fields throws;
    /// any fields after the fourth are ignored, so a formula cannot contain ':'.
    /// </summary>
    public class SpectrumFormula
    {
        private class FormulaText
        {
            public const string Absorbance = "absorbance";
            public const string Transmittance = "transmittance";
            public const string Reflectance = "reflectance";
            public const string Scope = "scope";
            public const string Irradiance = "irradiance";
            public const string ScopeTime = "scopetime";
            public const string Reference = "reference";
            public const string Dark = "dark";
        }

        /// <summary>
        /// Type of formula spectrum type
        /// </summary>
        public TypeID SpectrumType { get; private set; }

        /// <summary>
        /// Parameter name from pro file
        /// </summary>
        public string Parameter { get; private set; }

        /// <summary>
        /// Parameter description from pro file
        /// </summary>
        public string ParameterDescription { get; private set; }

        /// <summary>
        /// Parsed formula from pro file
        /// </summary>
        public Formula ParameterFormula { get; private set; }

        /// <summary>
        /// Creates new instance of SpectrumFormula and parses given line
        /// </summary>
        /// <param name="line"></param>
        /// <param name="parser"></param>
        public SpectrumFormula(string line, INumerixParser parser)
        {
            Parse(line, parser);
        }

        /// <summary>
        /// Initializes instance of SpectrumFormula and parses given line
        /// </summary>
        /// <param name="line"></param>
        /// <param name="parser"></param>
        public void Parse(string line, INumerixParser parser)
        {
            var splittedLine = line.Split(':');
            // The type is matched case-insensitively. "reflectance" maps to Transmittance and
            // "irradiance" to ScopeTime. An unknown type leaves SpectrumType at its default value.
            switch (splittedLine[0].ToLower())
            {
                case FormulaText.Absorbance:
                    SpectrumType = TypeID.Absorbance;
                    break;

                case FormulaText.Transmittance:
                case FormulaText.Reflectance:
                    SpectrumType = TypeID.Transmittance;
                    break;

                case FormulaText.Scope:
                    SpectrumType = TypeID.Scope;
                    break;

                case FormulaText.Irradiance:
                case FormulaText.ScopeTime:
                    SpectrumType = TypeID.ScopeTime;
                    break;

                case FormulaText.Reference:
                    SpectrumType = TypeID.Reference;
                    break;

                case FormulaText.Dark:
                    SpectrumType = TypeID.Dark;
                    break;
            }

            Parameter = splittedLine[1];
            ParameterDescription = splittedLine[2];
            string formula = splittedLine[3];
            CheckFormulaBrackets(formula);
            ParameterFormula = new Formula(AddIntegralChar(formula), parser);
        }

        /// <summary>
        /// Only the bracket counts are compared, so the order of brackets is not checked.
        /// </summary>
        private static void CheckFormulaBrackets(string formula)
        {
            int openBrackets = formula.Count(x => x == '(');
            int closingBrackets = formula.Count(x => x == ')');
            if (openBrackets != closingBrackets)
                throw new Exception("Formula brackets mismatch");
        }

        /// <summary>
        /// Insert tilde after every comma and first opening brackets in all integral functions
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        private static string AddIntegralChar(string formula)
        {
            var fixedFormula = formula;
            if (fixedFormula.Contains("integral"))
            {
                int start = 0;
                while (true)
                {
                    //find first occurence of word integral
                    int index = fixedFormula.IndexOf("integral", start);

                    //if not found break
                    if (index == -1)
                        break;

                    // Past the end unless a closing bracket follows, so an integral without one
                    // ends the search.
                    start = fixedFormula.Length;
                    //go through every char from start of integral function
                    for (int i = index; i < fixedFormula.Length; i++)
                    {
                        //find opening brackets
                        if (fixedFormula[i] == '(' || fixedFormula[i] == ',')
                        {
                            //add only one symbol
                            fixedFormula = fixedFormula.Insert(i + 1, "~");

                        }
                        else if (fixedFormula[i] == ')')
                        {
                            // The search resumes from this closing bracket, so the next integral
                            // is found and this one is not modified again.
                            start = i;
                            break;
                        }
                    }
                }
            }
            return fixedFormula;
        }
    }
}
