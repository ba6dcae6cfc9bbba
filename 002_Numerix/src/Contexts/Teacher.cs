/*
 * Builds the registry of functions the parser and evaluator use. Each entry is keyed by a
 * signature made of the function's name and the runtime type name of each argument, such as
 * "+_Double_Double", and also records the name written in formula text. The parser looks functions
 * up by that text name, while evaluation picks an overload by its typed key. The table is filled
 * once in the constructor. Lookups return the stored instances themselves, so a property set on
 * one is seen by every later lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Numerix.Operations;
using Numerix.Operations.InfixFunctions;
using Numerix.Operations.Function;

namespace Numerix.Contexts
{
    /// <summary>
    /// Pairs the name written in formula text with the function instance stored under a typed key;
    /// several keys can hold the same instance.
    /// </summary>
    public struct FuncStruct
    {
        public string BaseName { get; set; }

        public AFunction Function { get; set; }
    }

    /// <summary>
    /// Keys follow the format TNodeFunc builds when it evaluates a node: Name, then "_" and each
    /// argument's runtime type name. Two doubles give "max_Double_Double" and one double array
    /// gives "max_Double[]".
    /// </summary>
    public class Teacher : Dictionary<string, FuncStruct>
    {
        public Teacher()
        {
            LearnThis();
        }
        /// <summary>
        /// Scans the values, not the keys, so it matches "max" but not "max_Double_Double"; the
        /// parser calls it once per character it tests.
        /// </summary>
        public bool ContainsBaseName(string key)
        {
            if (Values.Any(x => x.BaseName == key))
                return true;

            return false;
        }

        /// <summary>
        /// When several overloads share a base name, whichever one First meets is returned. Every
        /// base name registered here takes its Name, Priority, Parameters and Function from one
        /// abstract class, so the parser sees the same shape either way. An unknown name makes
        /// First throw InvalidOperationException.
        /// </summary>
        public AFunction GetFunctionFromBase(string baseKey)
            => Values.First(x => x.BaseName == baseKey).Function;

        protected void LearnThis()
        {

            Plus_Double_Double plusFD = new Plus_Double_Double();
            this.Add("+_Double_Double", new FuncStruct()
            { BaseName = plusFD.Name, Function = plusFD });

            Times_Double_Double timesFD = new Times_Double_Double();
            this.Add("*_Double_Double", new FuncStruct()
            { BaseName = timesFD.Name, Function = timesFD });

            Divide_Double_Double divideFD = new Divide_Double_Double();
            this.Add("/_Double_Double", new FuncStruct()
            { BaseName = divideFD.Name, Function = divideFD });

            Minus_Double_Double minusFD = new Minus_Double_Double();
            this.Add("-_Double_Double", new FuncStruct()
            { BaseName = minusFD.Name, Function = minusFD });

            Exp_Double_Double expFD = new Exp_Double_Double();
            this.Add("^_Double_Double", new FuncStruct()
            { BaseName = expFD.Name, Function = expFD });

            Log_Double_Double logDD = new Log_Double_Double();
            this.Add("log_Double_Double",
                new FuncStruct() { BaseName = logDD.Name, Function = logDD });

            Ln_Double lnD = new Ln_Double();
            this.Add("ln_Double", new FuncStruct() { BaseName = lnD.Name, Function = lnD });

            SQRT_Double sqrtD = new SQRT_Double();
            this.Add("sqrt_Double",
                  new FuncStruct() { BaseName = sqrtD.Name, Function = sqrtD });

            Average_Double_Double averageDoubleDouble = new Average_Double_Double();
            this.Add("average_Double_Double",
                new FuncStruct() { BaseName = averageDoubleDouble.Name, Function = averageDoubleDouble }); 
            
            Average_DoubleArray averageDoubleArray = new Average_DoubleArray();
            this.Add("average_Double[]",
                new FuncStruct() { BaseName = averageDoubleArray.Name, Function = averageDoubleArray });

            // One instance serves both index types, because its Eval converts the index with
            // Convert.ToInt32 whether it arrives as Double or Int32.
            DoubleArray arrayDoubleDouble = new DoubleArray();
            this.Add("[]_Double[]_Double",
                new FuncStruct() { BaseName = arrayDoubleDouble.Name, Function = arrayDoubleDouble });
            this.Add("[]_Double[]_Int32",
                new FuncStruct() { BaseName = arrayDoubleDouble.Name, Function = arrayDoubleDouble });

            Max_DoubleArray max_DoubleArray = new Max_DoubleArray();
            this.Add("max_Double[]",
                new FuncStruct() { BaseName = max_DoubleArray.Name, Function = max_DoubleArray });
            Max_Double_Double max_Double_Double = new Max_Double_Double();
            this.Add("max_Double_Double",
                new FuncStruct() { BaseName = max_Double_Double.Name, Function = max_Double_Double });

            Min_DoubleArray min_DoubleArray = new Min_DoubleArray();
            this.Add("min_Double[]",
                new FuncStruct() { BaseName = min_DoubleArray.Name, Function = min_DoubleArray });
            Min_Double_Double min_Double_Double = new Min_Double_Double();
            this.Add("min_Double_Double",
                new FuncStruct() { BaseName = min_Double_Double.Name, Function = min_Double_Double });
        }
    }
}
