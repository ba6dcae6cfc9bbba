/*
 * Loads spectrum formulas, one per non-empty line, and evaluates them against a spectrum's values.
 * Both public constructors first run the private one, which creates the context whose Teacher the
 * shared parser is built on. They then parse every line, so a bad line makes construction fail.
 * Eval keeps only the formulas for the given spectrum type, binds that spectrum's data into a
 * fresh context and collects each formula's value under its parameter name.
 */
using log4net;
using Numerix;
using SpectraPen.CustomControls;
using SpectraPen.Data;
using SpectraPen.Unit.DataV2;
using System;
using System.Linq;
using System.Collections.Generic;

namespace SpectraPen.Unit.Data.Numerix
{
    public class EvaluatorNumerix
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private SpecContext ctx;

        public List<SpectrumFormula> Formulas { get; private set; }
        public global::Numerix.INumerixParser Parser { get; set; }

        public EvaluatorNumerix(string filePath)
            : this()
        {
            // Lines end with CR LF or with LF alone, whatever the system.
            string[] lines = System.IO.File.ReadAllText(filePath).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            ParseFormulas(lines);
        }

        public EvaluatorNumerix(string[] lines)
            : this()
        {
            ParseFormulas(lines);
        }

        private EvaluatorNumerix()
        {
            ctx = new SpecContext();
            Parser = new global::Numerix.NumerixParser(ctx.Teacher);
            Formulas = new List<SpectrumFormula>();
        }

        private void ParseFormulas(string[] lines)
        {
            foreach (var line in lines)
            {
                // Blank lines are skipped. Any other line must parse, and a failure stops the
                // loading of the remaining lines.
                if (string.IsNullOrEmpty(line)) continue;

                try
                {
                    Formulas.Add(new SpectrumFormula(line, Parser));
                }
                catch (Exception e)
                {
                    // The message carries the 1-based line number, the first 20 characters of the
                    // line and the parser's message. The original exception is not kept as the
                    // inner exception.
                    throw new NumerixDefinitionException(
                        $"Wrong Numerix definition at line {Array.IndexOf(lines, line) + 1} ({line.Substring(0, Math.Min(line.Length, 20))}...)\n{e.Message}");
                }
            }
        }

        /// <summary>
        /// Evaluates formulas loaded from pro file on data found in with given spectrum type and name
        /// </summary>
        /// <param name="spectrumType">spectrum datatype</param>
        /// <param name="data">values of spectrum</param>
        /// <param name="spectrumName">spectrum name</param>
        /// <returns></returns>
        public ResultValues Eval(TypeID spectrumType, VectorValues data, string spectrumName)
        {
            ResultValues result = new ResultValues(spectrumName);

            //select only formulas correct type of given spectrum
            var selectedFormulas = Formulas.Where(item => item.SpectrumType == spectrumType);
            // The context is built from the same selected formulas, so only the wavelengths these
            // formulas mention are looked up.
            var context = CreateContext(data, spectrumName, selectedFormulas);

            foreach (var item in selectedFormulas)
            {
                try
                {
                    // A formula with a variable that can't be resolved is dropped with no log
                    // entry. Any other failure is logged and also leaves the parameter out, so the
                    // result can hold fewer values than there are formulas.
                    double value = (double)item.ParameterFormula.Eval(context);
                    result.Add(value, SpectraPen.Data.VectorValues.DecimalNumbersCount(value), item.Parameter);
                }
                catch (VariableException) { }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Fills context with information about spectrum and functions used in selected formulas
        /// </summary>
        /// <param name="data">values of spectrum</param>
        /// <param name="spectrumName">spectrum name</param>
        /// <param name="selectedFormulas">formulas loaded from pro file</param>
        /// <returns></returns>
        private SpecContext CreateContext(VectorValues data, string spectrumName, IEnumerable<SpectrumFormula> selectedFormulas)
        {
            SpecContext context = new SpecContext();
            var spectrumDoubleVariables = new List<double>();
            // Matches wavelength tokens such as 680nm: one or more digits directly followed by nm.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9]{1,}nm");

            foreach (var item in selectedFormulas)
            {
                var matches = regex.Matches(item.ParameterFormula.sFormula);

                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    // Each token gives two variables: ~680nm holds the wavelength 680, and 680nm
                    // holds the position of its y value in the list. With tokens 680nm and 750nm,
                    // the list is [y(680), y(750)], 680nm is 0 and 750nm is 1. A token seen again
                    // adds a new entry and its variable moves to the new position.
                    double wavelength = Convert.ToDouble(match.Value.Replace("nm", string.Empty));

                    context.SetVar(string.Format("~{0}", match.Value), wavelength);
                    double yValue = data.FindYValue(wavelength);
                    spectrumDoubleVariables.Add(yValue);
                    context.SetVar(match.Value, spectrumDoubleVariables.Count - 1);
                }
            }

            // The spectrum name is bound to the looked-up y values, and the name with a tilde to
            // the whole VectorValues. SpectrumFormula puts a tilde after the opening bracket and
            // after each comma of an integral call, so that call's arguments resolve to this
            // spectrum and to plain wavelengths.
            context.SetVar(spectrumName, spectrumDoubleVariables.ToArray());
            context.SetVar(string.Format("~{0}", spectrumName), data);

            return context;
        }
    }

    /// <summary>
    /// Thrown when a formula line can't be parsed. It has the usual four exception constructors,
    /// including the serialization one.
    /// </summary>
    [Serializable]
    class NumerixDefinitionException : Exception
    {
        public NumerixDefinitionException()
        {
        }

        public NumerixDefinitionException(string message) : base(message)
        {
        }

        public NumerixDefinitionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NumerixDefinitionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
