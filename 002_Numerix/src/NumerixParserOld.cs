/*
 * Builds an expression tree of TNode objects from a formula string by recursive splitting. Parse
 * removes spaces and throws when the totals of round or square brackets differ. CreateTree then
 * turns a number into TNodeNum, and text with no brackets and no registered one-character function
 * name into TNodeVar. Anything else becomes a TNodeFunc whose children are built from its
 * sub-expressions. The split point is the infix operator outside brackets chosen by Priority. Only
 * when none exists is a prefix call such as name(...), name[...] or name{...} looked up in the
 * Teacher. A fully parenthesized text is unwrapped and retried.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Numerix.Contexts;
using Numerix.TreeStructure;
using Numerix.Operations;
using System.Globalization;

namespace Numerix
{
    public class NumerixParserOld : INumerixParser
    {
        private Teacher _teacher;

        public NumerixParserOld(Teacher teacher)
        {
            _teacher = teacher;
        }

        public TNode Parse(string formula)
        {
            formula = PrepareFormula(formula);
            return CreateTree(formula);
        }

        private TNode CreateTree(string formula)
        {
            int operatorIndex = 0;
            AFunction function = null;
            while (true)
            {
                // CheckVarNode accepts any text without brackets or registered one-character
                // names, so a plain number must be caught first. An empty sub-expression, such as
                // the right side of "2+", fails the number test but passes CheckVarNode, becoming
                // a TNodeVar with an empty name.
                if (CheckNumberNode(formula))
                    return new TNodeNum(Convert.ToDouble(formula, CultureInfo.InvariantCulture));
                else if (CheckVarNode(formula))
                    return new TNodeVar(formula);
                else
                {
                    // A leading minus is a subtraction from 0, so "-x" gives 0-x.
                    if (formula[0] == '-')
                        formula = "0" + formula;
                    // FindFunction treats an operator at index 0 the same as no operator, which is
                    // why a leading '-' gets the "0" above and moves to index 1.
                    function = FindFunction(formula, out operatorIndex);
                    // Operators are searched before unwrapping, so "(a)+(b)", which also starts
                    // with '(' and ends with ')', splits at '+' instead of losing its first and
                    // last characters.
                    if (function != null)
                        break;
                    else if (formula[formula.Length - 1] == ')' && formula[0] == '(')
                        formula = DeleteOuterBrackets(formula);
                    else throw new Exception("I can't parse that formula: " + formula);
                }
            }
            string[] subExpression = GetChildNodesExpressions(formula, function, operatorIndex);

            TNodeFunc newFunctionNode = new TNodeFunc(function.Name);

            // The node stores only the function name. For log, [] and {} calls, the base or
            // identifier becomes the first child.
            foreach (string expression in subExpression)
                newFunctionNode.Childs.Add(CreateTree(expression));

            return newFunctionNode;
        }



        protected string[] GetChildNodesExpressions(string formula, AFunction function, int operatorIndex)
        {
            string[] subExpression = new string[function.Parameters];
            if (function.Function == SpecialFunction.Array)
            {
                subExpression[0] = function.SpecialFunctionName;
                subExpression[1] = function.GetParameter(formula);
            }
            else if (function.Function == SpecialFunction.Log)
            {
                // Remove(0, 3) drops "log", so for "log2(8)" the base read up to '(' is "2".
                string formulaLog = formula.Remove(0, 3);
                string baseLog = GetPrefixFunctionName(formulaLog, '(');
                subExpression[0] = baseLog; subExpression[1] = function.GetParameter(formula);

            }
            else if (operatorIndex > 0)
            {
                // Operators are one character long. For "2-3-4", split at index 3, the sides are
                // "2-3" and "4", giving left-to-right grouping.
                subExpression[0] = formula.Substring(0, operatorIndex);
                subExpression[1] = formula.Substring(operatorIndex + 1, formula.Length - operatorIndex - 1);
            }
            else if (function.Parameters == 1)
            {
                subExpression[0] = function.GetParameter(formula);
            }
            else
            {
                formula = function.GetParameter(formula);
                // Split at each comma outside any bracket, so nested calls stay whole.
                subExpression = NumerixParser.SplitArguments(formula);
            }
            return subExpression;
        }

        private AFunction FindFunction(string formula, out int operatorIndex)
        {
            AFunction function = FindInfixFunction(formula, out operatorIndex);
            // Zero means no infix operator was found outside brackets, so only then are the prefix
            // forms tried.
            if (operatorIndex == 0)
                function = FindPrefixFunction(formula);
            return function;
        }

        //get function such as: sin(...), Sum([...]), Avg({...})
        private AFunction FindPrefixFunction(string formula)
        {
            AFunction res = null;
            // Prefix forms are tried only when the text starts with a letter and ends with the
            // closing bracket of the call: ')' here, then ']' in FindArray and '}' in FindFrame.
            // Otherwise null comes back and CreateTree tries unwrapping.
            if (!string.IsNullOrEmpty(formula) && Char.IsLetter(formula[0]))
            {
                if (CheckNumberNode(formula[0].ToString()))
                    throw new System.Exception("I can't parse that expression: " + formula);
                else if (formula[0] != '(' && formula[formula.Length - 1] == ')')
                {
                    string functionName = GetPrefixFunctionName(formula, '(');
                    res = GetFunction(functionName);
                }
                else
                    return FindArray(formula);
            }
            return res;
        }

        private AFunction GetFunction(string name)
        {
            AFunction function = null;
            // Any name containing "log" is treated as log with a base. "log2" keeps "log" for the
            // lookup and stores "log2" as SpecialFunctionName, while a bare "log" throws.
            if (name.Contains("log"))
            {
                if (name.Length > 3)
                {
                    string baseLog = name.Remove(3);
                    function = _teacher.GetFunctionFromBase(baseLog);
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

        private string DeleteOuterBrackets(string formula)
        {
            // Removes the first and last characters. The second Remove uses the original length,
            // which after the first removal points at the last character.
            return formula.Remove(0, 1).Remove(formula.Length - 2);
        }

        private AFunction FindArray(string formula)
        {
            AFunction res = null;
            if (!string.IsNullOrEmpty(formula) && System.Char.IsLetter(formula[0]))
            {
                if (formula[0] != '[' && formula[formula.Length - 1] == ']')
                {
                    string functionName = GetPrefixFunctionName(formula, '[');
                    // Every square-bracket call maps to the function registered as "[]", and the
                    // text before '[' is kept as SpecialFunctionName.
                    res = _teacher.GetFunctionFromBase("[]");
                    res.SpecialFunctionName = functionName;
                }
                else
                    return FindFrame(formula);
            }
            return res;
        }

        private AFunction FindFrame(string formula)
        {
            AFunction res = null;
            if (!string.IsNullOrEmpty(formula) && System.Char.IsLetter(formula[0]))
            {
                if (formula[0] != '{' && formula[formula.Length - 1] == '}')
                {
                    string functionName = GetPrefixFunctionName(formula, '{');
                    res = _teacher.GetFunctionFromBase("{}");
                    res.SpecialFunctionName = functionName;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the text before the first given bracket, or the whole string when the bracket is
        /// absent.
        /// </summary>
        private string GetPrefixFunctionName(string formula, char bracket)
        {
            string result = "";
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == bracket)
                    break;
                result += formula[i];
            }
            return result;
        }

        private AFunction FindInfixFunction(string formula, out int operatorIndex)
        {
            AFunction function = null;
            Dictionary<int, AFunction> priorFunc = new Dictionary<int, AFunction>();
            operatorIndex = 0;
            int cntOpen = 0;
            for (int i = 0; i < formula.Length; i++)
            {
                // Only operators outside round, square and curly brackets are counted. Of those, the
                // one with the highest Priority becomes the root, and Aggregate keeps the later
                // index when priorities are equal.
                if (cntOpen == 0)
                    if (_teacher.ContainsBaseName(formula[i].ToString()))
                        priorFunc.Add(i, _teacher.GetFunctionFromBase(formula[i].ToString()));

                if (formula[i] == '(' || formula[i] == '[' || formula[i] == '{')
                    cntOpen++;
                else if (formula[i] == ')' || formula[i] == ']' || formula[i] == '}')
                    cntOpen--;
            }

            if (priorFunc.Count > 0)
            {
                // The operator with higher Priority becomes the root and is applied last. In
                // "8/2/2" the second '/' wins the tie, so the tree computes (8/2)/2.
                KeyValuePair<int, AFunction> pair = priorFunc.Aggregate((a, b) => a.Value.Priority > b.Value.Priority ? a : b);
                function = pair.Value;
                operatorIndex = pair.Key;

            }

            return function;
        }

        private string PrepareFormula(string formula)
        {
            // Only space characters are removed, and every later index assumes a space-free
            // string.
            formula = formula.Replace(" ", string.Empty);
            CheckBrackets(formula);
            return formula;
        }

        /// <summary>
        /// Only totals are compared, so ")(" passes and curly brackets are not counted. Any
        /// imbalance throws ArgumentException before a tree is built.
        /// </summary>
        private void CheckBrackets(string formula)
        {
            int roundBalance = 0;
            int squareBalance = 0;
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == ')')
                {
                    roundBalance--;
                }
                else if (formula[i] == '(')
                {
                    roundBalance++;
                }

                if (formula[i] == '[')
                {
                    squareBalance--;
                }
                else if (formula[i] == ']')
                {
                    squareBalance++;
                }
            }
            if (roundBalance > 0)
                throw new ArgumentException(") missing");
            if (roundBalance < 0)
                throw new ArgumentException("( missing");
            if (squareBalance > 0)
                throw new ArgumentException("] missing");
            if (squareBalance < 0)
                throw new ArgumentException("[ missing");
        }

        private bool CheckVarNode(string formula)
        {
            // Any bracket, or any character registered as a base name, rules out a variable. So
            // "r12" or "abc" pass, but "a+b" does not when '+' is registered.
            if (formula.Contains('(') || formula.Contains(')') || formula.Contains('[') || formula.Contains(']') || formula.Contains('{') || formula.Contains('}'))
                return false;
            for (int i = 0; i < formula.Length; i++)
            {
                if (_teacher.ContainsBaseName(formula[i].ToString()))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// NumberStyles.Number accepts a leading sign, a decimal point and thousands separators, so
        /// "-5" becomes a number node without the minus rule in CreateTree.
        /// </summary>
        private bool CheckNumberNode(string formula)
        {
            return double.TryParse(formula, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
        }
        
    }
}
