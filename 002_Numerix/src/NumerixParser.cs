/*
 * Turns formula text into a TNode tree by recursive splitting. Parse strips spaces and checks
 * bracket totals, then CreateTree classifies each substring as a number, a variable or a function
 * application. A function is sought first as the loosest infix operator outside brackets, then as
 * a prefix call, an indexer or a frame. A substring wrapped in parentheses is unwrapped and tried
 * again. GetChildNodesExpressions cuts out the argument texts, and each one is parsed the same
 * way; the Teacher's shared instances carry SpecialFunctionName from the lookup to the split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Numerix.Operations;
using Numerix.TreeStructure;
using Numerix.Contexts;
using System.Globalization;

namespace Numerix
{
    public class NumerixParser : INumerixParser
    {
        #region protected fields

        protected Teacher _teacher;

        #endregion

        #region constructor

        public NumerixParser(Teacher teacher)
        {
            _teacher = teacher;
        }

        #endregion

        #region public methods

        public TNode Parse(string formula)
        {
            formula = PrepareFormula(formula);
            return CreateTree(formula);
        }

        #endregion

        #region private methods

        #region create tree graph

        /// <summary>
        /// Loops on one substring until it returns a leaf or finds a function, then recurses into
        /// each argument. For "(a+b)*2", '*' is the only operator at depth 0, giving children
        /// "(a+b)" and "2". The first child has neither an operator nor a name, so it is unwrapped
        /// to "a+b" and split at '+'.
        /// </summary>
        private TNode CreateTree(string formula)
        {
            var operatorIndex = 0;
            AFunction currentfunction = null;
            while (true)
            {
                // Runs before the leading-minus rewrite, so "-5" already becomes a number node and
                // only texts such as "-x" are rewritten.
                if (CheckNumberNode(formula))
                    return new TNodeNum(Convert.ToDouble(formula, CultureInfo.InvariantCulture));
                if (CheckVarNode(formula))
                    return new TNodeVar(formula);
                // A leading minus is a subtraction from 0, so "-x" gives 0-x.
                if (formula[0] == '-')
                    formula = "0" + formula;

                currentfunction = FindFunction(formula, out operatorIndex);

                if (currentfunction != null)
                    break;
                // Reached only when no function was found. Searching for an infix operator before
                // unwrapping lets "(a)+(b)" split at '+' instead of being cut to "a)+(b".
                if (formula[formula.Length - 1] != ')' || formula[0] != '(')
                    throw new Exception("I can't parse that formula: " + formula);

                formula = DeleteOuterBrackets(formula);
            }

            // The split must run before the recursion below, because it reads SpecialFunctionName
            // from the shared Teacher instance, and parsing a nested "log3(x)" or indexer
            // overwrites that property. The node keeps only Name.
            string[] formulas = GetChildNodesExpressions(formula, currentfunction, operatorIndex);
            var func = new TNodeFunc(currentfunction.Name);
            foreach (string f in formulas)
            {
                func.Childs.Add(CreateTree(f));
            }

            return func;
        }

        #endregion

        #region get child nodes expression from formula

        /// <summary>
        /// Returns the argument texts in the order Eval expects. An indexer such as "v[2]" gives
        /// "v" and "2". A log such as "log10(x)" gives "10" and "x". An infix operator gives the
        /// text on each side of it. A prefix call gives its bracket contents, split at top-level
        /// commas when it takes more than one parameter.
        /// </summary>
        protected string[] GetChildNodesExpressions(string formula, AFunction function, int operatorIndex)
        {
            string[] formulas = new string[function.Parameters];

            if (function.Function == SpecialFunction.Array)
            {
                formulas[0] = function.SpecialFunctionName;
                formulas[1] = function.GetParameter(formula);
            }
            else if (function.Function == SpecialFunction.Log)
            {
                string formulaWithoutLog = formula.Remove(0, 3);
                string baseOfLog = GetPrefixFunctionName(formulaWithoutLog, '(');
                formulas[0] = baseOfLog;
                formulas[1] = function.GetParameter(formula);
            }
            //infix
            else if (operatorIndex > 0)
            {
                formulas[0] = formula.Substring(0, operatorIndex);
                formulas[1] = formula.Substring(operatorIndex + 1, formula.Length - operatorIndex - 1);
            }
            //prefix
            else
            {
                if (function.Parameters == 1)
                {
                    formulas[0] = function.GetParameter(formula);
                }
                else
                {
                    formula = function.GetParameter(formula);
                    // The result replaces the array sized from Parameters, so the child count
                    // follows the commas: "average(a,b,c)" yields three children and an evaluation
                    // key with three type names.
                    formulas = SplitArguments(formula);
                }
            }

            return formulas;
        }
        /// <summary>
        /// Splits the arguments at each comma outside any bracket, so nested calls and operators
        /// stay whole: "max(a,b)*2,min(c,d)" gives "max(a,b)*2" and "min(c,d)".
        /// </summary>
        internal static string[] SplitArguments(string formula)
        {
            var arguments = new List<string>();
            int level = 0, start = 0;
            for (int i = 0; i < formula.Length; i++)
            {
                if ("([{".IndexOf(formula[i]) >= 0)
                    level++;
                else if (")]}".IndexOf(formula[i]) >= 0)
                    level--;
                else if (formula[i] == ',' && level == 0)
                {
                    arguments.Add(formula.Substring(start, i - start));
                    start = i + 1;
                }
            }
            // The text after the last comma is added after the loop, so a list without commas
            // gives one element.
            arguments.Add(formula.Substring(start));
            return arguments.ToArray();
        }
        #endregion

        #region find function

        /// <summary>
        /// An infix operator is preferred, and the text is tried as a prefix call only when
        /// operatorIndex is still 0. An operator found at index 0 is discarded the same way;
        /// CreateTree rewrites a leading '-' to "0-" so that it sits at index 1.
        /// </summary>
        private AFunction FindFunction(string formula, out int operatorIndex)
        {
            AFunction function = FindInfixFunction(formula, out operatorIndex);
            if (operatorIndex == 0)
                function = FindPrefixFunction(formula);

            return function;
        }

        /// <summary>
        /// Text that starts with a letter and ends in ')' is looked up by the characters before its
        /// first '('. Text that starts with a letter but ends otherwise goes on to FindArray, and
        /// any other start gives null.
        /// </summary>
        private AFunction FindPrefixFunction(string formula)
        {
            AFunction function = null;
            if (!string.IsNullOrEmpty(formula) && char.IsLetter(formula[0]))
            {
                if (CheckNumberNode(formula[0].ToString()))
                    throw new Exception("I can't parse that expression: " + formula);

                if (formula[0] == '(' || formula[formula.Length - 1] != ')')
                {
                    return FindArray(formula);
                }

                string name = GetPrefixFunctionName(formula, '(');
                function = GetFunction(name);
            }

            return function;
        }

        /// <summary>
        /// A name containing "log" is looked up by its first three characters and must be longer,
        /// as in "log10" or "logb". The full name goes into SpecialFunctionName, and plain "log"
        /// throws.
        /// </summary>
        private AFunction GetFunction(string name)
        {
            AFunction function = null;
            if (name.Contains("log"))
            {
                if (name.Length > 3)
                {
                    string baseOflog = name.Remove(3);
                    function = _teacher.GetFunctionFromBase(baseOflog);
                    function.SpecialFunctionName = name;
                }
                else
                {
                    throw new Exception("I can't parse that log function, is without base.");
                }
            }
            else
            {
                function = _teacher.GetFunctionFromBase(name);
            }

            return function;
        }

        /// <summary>
        /// For "(a+b)" of length 5, the first Remove leaves "a+b)" and Remove(3) cuts its last
        /// character, giving "a+b".
        /// </summary>
        private string DeleteOuterBrackets(string formula)
        {
            return formula.Remove(0, 1).Remove(formula.Length - 2);
        }

        /// <summary>
        /// For "v[2]", which starts with a letter and ends in ']', returns the shared "[]" function
        /// with SpecialFunctionName "v". Any other ending goes on to FindFrame, which applies the
        /// same pattern to curly brackets and otherwise returns null.
        /// </summary>
        private AFunction FindArray(string formula)
        {
            AFunction function = null;
            if (!string.IsNullOrEmpty(formula) && char.IsLetter(formula[0]))
            {
                if (formula[0] == '[' || formula[formula.Length - 1] != ']')
                {
                    return FindFrame(formula);
                }

                string name = GetPrefixFunctionName(formula, '[');
                function = _teacher.GetFunctionFromBase("[]");
                function.SpecialFunctionName = name;
            }
            return function;
        }

        private AFunction FindFrame(string formula)
        {
            AFunction function = null;
            if (!string.IsNullOrEmpty(formula) && char.IsLetter(formula[0]))
            {
                if (formula[0] == '{' || formula[formula.Length - 1] != '}')
                {
                    return function;
                }

                string name = GetPrefixFunctionName(formula, '{');
                function = _teacher.GetFunctionFromBase("{}");
                function.SpecialFunctionName = name;
            }
            return function;
        }

        /// <summary>
        /// Returns the characters before the first bracket, or the whole text when there is none:
        /// "max(a,b)" with '(' gives "max".
        /// </summary>
        private string GetPrefixFunctionName(string formula, char bracket)
        {
            string name = "";
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == bracket)
                    break;
                name += formula[i];
            }

            return name;
        }

        /// <summary>
        /// Scans only at bracket depth 0, so operators inside round, square and curly brackets are
        /// skipped.
        /// </summary>
        private AFunction FindInfixFunction(string formula, out int operatorIndex)
        {
            AFunction function = null;
            // Maps each depth-0 position of a one-character base name to its function. Only single
            // characters are tested, so '+', '-', '*', '/' and '^' can match but "max" cannot.
            Dictionary<int, AFunction> foundFunction = new Dictionary<int, AFunction>();

            operatorIndex = 0;
            int level = 0;
            for (int i = 0; i < formula.Length; i++)
            {
                if (level == 0)
                {
                    if (_teacher.ContainsBaseName(formula[i].ToString()))
                        foundFunction.Add(i, _teacher.GetFunctionFromBase(formula[i].ToString()));
                }

                if (formula[i] == '(' || formula[i] == '[' || formula[i] == '{')
                    level++;
                else if (formula[i] == ')' || formula[i] == ']' || formula[i] == '}')
                    level--;
            }

            if (foundFunction.Count > 0)
            {

                // A higher Priority binds more loosely, so the root is the operator applied last:
                // '+' and '-' have 3, '*' and '/' have 2, '^' has 1. On a tie the lambda keeps the
                // later pair, and the entries come out in the ascending order they were added. So
                // "a-b+c" splits at '+' into "a-b" and "c", which is (a-b)+c.
                KeyValuePair<int, AFunction> max =
                              foundFunction.Aggregate((a, b) => a.Value.Priority > b.Value.Priority ? a : b);

                function = max.Value;
                operatorIndex = max.Key;
            }

            return function;
        }

        #endregion

        #region prepare formula

        private string PrepareFormula(string formula)
        {
            // Only ' ' is removed: "max( a , b )" parses like "max(a,b)", while tabs stay in the
            // text.
            formula = formula.Replace(" ", string.Empty);
            CheckBrackets(formula);

            return formula;
        }

        #endregion

        #region check brackets

        /// <summary>
        /// Each bracket kind is tallied on its own, opening as -1 and closing as +1, and only the
        /// final totals are tested: "((x)" ends with round at -1 and throws "too many (".
        /// </summary>
        protected void CheckBrackets(string formula)
        {
            int curly = 0;
            int round = 0;
            int square = 0;

            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == '(')
                    round--;
                else if (formula[i] == ')')
                    round++;

                if (formula[i] == '[')
                    square--;
                else if (formula[i] == ']')
                    square++;

                if (formula[i] == '{')
                    curly--;
                else if (formula[i] == '}')
                    curly++;
            }

            if (round > 0)
                throw new ArgumentException("too many )");
            if (round < 0)
                throw new ArgumentException("too many (");
            if (square > 0)
                throw new ArgumentException("too many ]");
            if (square < 0)
                throw new ArgumentException("too many [");
            if (curly > 0)
                throw new ArgumentException("too many }");
            if (curly < 0)
                throw new ArgumentException("too many {");
        }

        #endregion

        #region check node type

        /// <summary>
        /// Text with no bracket and no base-name character is a variable, so "x1" qualifies but
        /// "a+b" does not, and "sqrt" written without brackets counts as one.
        /// </summary>
        private bool CheckVarNode(string formula)
        {
            if (formula.Contains('(') || formula.Contains(')')
                || formula.Contains('[') || formula.Contains(']')
                || formula.Contains('{') || formula.Contains('}'))
                return false;

            for (int i = 0; i < formula.Length; i++)
            {
                if (_teacher.ContainsBaseName(formula[i].ToString()))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// NumberStyles.Number allows a sign and ',' as thousands separator but no exponent, so
        /// "-2.5" is a number and "1e3" is not; the invariant culture makes '.' the decimal point
        /// on every machine.
        /// </summary>
        private bool CheckNumberNode(string formula)
        {
            return Double.TryParse(formula, NumberStyles.Number,
                CultureInfo.InvariantCulture, out _);
        }
        #endregion

        #endregion
    }
}
