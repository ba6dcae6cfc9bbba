/*
 * Checks a user-typed formula and collects readable error messages instead of throwing. Validate
 * lower-cases the text, then ValidateFunctions rewrites each known function call into plain
 * arithmetic: sqrt, ln and log-with-base calls become their argument, and min/max become their two
 * arguments joined by '+'. The rewritten text then goes through eight independent checks:
 * forbidden characters, unknown variable letters, number ranges, bracket pairing, caller filters,
 * operator placement, 'r' variable syntax and a missing operator before a bracket. Every check
 * returns a ValidateResult, and Validate joins all their messages and is valid only when each
 * check is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Numerix.Contexts;

namespace Numerix
{
    public class NumerixFormulaValidator
    {


        /// <summary>
        /// The letters of this alphabet that are absent from the allowed variables become the class
        /// of disallowed letters in ValidateVariables.
        /// </summary>
        public const string alphabet = "abcdefghijklmnopqrstuvwxyz";
        protected Teacher teacher;
        /// <summary>
        /// Regex character class that includes the comma, so min/max arguments pass only because
        /// ValidateFunctions has already turned their comma into '+'.
        /// </summary>
        private string notAlowedChars = "[!;,@$%&|\\?<>]";

        /// <summary>
        /// Format template whose {0} is filled with disallowed letters. It matches an optional
        /// operator, one such letter, an optional operator and an optional character that is not a
        /// lowercase letter or round bracket. With allowed vars "r", the formula "2*x+1" matches
        /// "*x+1" at index 1, and the message shows that whole match.
        /// </summary>
        private string variableFilter = @"[\+\*\-\/]?([{0}])[\+\*\-\/]?[^a-z()]?";

        /// <summary>
        /// Only these names are recognized by GetFunctionName; any other letters before a '(' leave
        /// the pair treated as plain brackets.
        /// </summary>
        private static readonly HashSet<string> KnownFunctions = new HashSet<string>
        {
            "sqrt", "min", "max", "ln", "log"
        };

     
        /// <summary>
        /// Valid starts false, so a check that never sets it to true reports failure.
        /// ValidateSpecChars and ValidateVariables rely on this default.
        /// </summary>
        public class ValidateResult
        {
            public bool Valid { get; set; }

            public List<string> Messages { get; set; }

            public ValidateResult()
            {
                this.Valid = false;
                this.Messages = new List<string>();
            }
        }

        /// <summary>
        /// A '(' recorded by ValidateFunctions. Index is its one-based position, so Index - 1 is
        /// its string index.
        /// </summary>
        public class Bracket
        {
            public int Index { get; set; }
            public char Type { get; set; }
        }

        /// <summary>
        /// Describes a call found before a '('. Formula runs from the name through the matching ')'
        /// and stays null when the name is not known. LogDigit is set when digits sit between the
        /// name and the bracket, as in "log2(8)".
        /// </summary>
        public class Function
        {
            public int StartIndex { get; set; }
            public string Type { get; set; }
            public string Formula { get; set; }
            public bool LogDigit { get; set; }

            public Function()
            {
                this.LogDigit = false;
            }
        }

        public NumerixFormulaValidator(Teacher teacher)
        {
            this.teacher = teacher;
        }

        /// <summary>
        /// Major method for validating formula. (Every other method is just a helper method)
        /// </summary>
        /// <param name="formula"> that we want too validate</param>
        /// <param name="alowedVars">  that can be in formula</param>
        /// <param name="min">min result</param>
        /// <param name="max">max result</param>
        public ValidateResult Validate(string formula, string alowedVars, double min, double max, params string[] filters)
        {
            // Lower-casing first lets KnownFunctions and every later check match letters in one
            // case only.
            formula = formula.ToLower();

            // Passed by ref because the later checks must run on the rewritten text; otherwise
            // ValidateVariables would report the letters of function names as unknown variables.
            ValidateResult functionValResult = ValidateFunctions(ref formula);

            if (functionValResult.Valid) // Leave validating only when functions are correct
            {
                ValidateResult result = new ValidateResult();

                if(!ValidateFormulaContent(formula).Valid) // Checks if formula is empty
                {
                    result.Valid = false;
                    result.Messages.Add("Formula is empty");
                    return result;
                }

                ValidateResult specialCharsResults = ValidateSpecChars(formula);
                ValidateResult varsResults = ValidateVariables(formula, alowedVars);
                ValidateResult rangeResults = ValidateNumbersRange(formula, alowedVars, min, max);
                ValidateResult bracketsResults = ValidateBrackets(formula);
                ValidateResult filterResults = ValidateByFilters(formula, filters);
                ValidateResult operatorsResults = ValidateOperators(formula);
                ValidateResult variableSyntaxResults = ValidateVariableSyntax(formula);
                ValidateResult operatorSyntaxResults = ValidateMultiplying(formula);


                // Messages keep the order of the checks above, so special-character errors come
                // before variable errors, and so on.
                result.Messages.AddRange(specialCharsResults.Messages);
                result.Messages.AddRange(varsResults.Messages);
                result.Messages.AddRange(rangeResults.Messages);
                result.Messages.AddRange(bracketsResults.Messages);
                result.Messages.AddRange(filterResults.Messages);
                result.Messages.AddRange(operatorsResults.Messages);
                result.Messages.AddRange(variableSyntaxResults.Messages);
                result.Messages.AddRange(operatorSyntaxResults.Messages);

                result.Valid = specialCharsResults.Valid && varsResults.Valid && rangeResults.Valid && bracketsResults.Valid && filterResults.Valid && operatorsResults.Valid && variableSyntaxResults.Valid && operatorSyntaxResults.Valid;
                return result;
            }
            else
            {
                // ValidateFunctions adds a message whenever it clears Valid, so index 0 exists.
                // Only that first function error is reported, and no other check runs.
                return new ValidateResult { Valid = false, Messages = { functionValResult.Messages[0] } };
            }
        }

        /// <summary>
        /// Validate if formula contains any non-space chars
        /// </summary>
        public ValidateResult ValidateFormulaContent(string formula)
        {
            ValidateResult valResult = ValidateSpecChars(formula); // Just create default validation results
            // The messages are left as ValidateSpecChars produced them; only Valid is recomputed
            // here.
            valResult.Valid = false;

            // An empty string skips the loop and stays invalid.
            foreach (char c in formula)
            {
                if (c != ' ') // Leave the method if there is only spaces.
                {
                    valResult.Valid = true;
                    return valResult;
                }
            }

            return valResult;
        }

        /// <summary>
        /// Checks if function's are correct and in supported format.
        /// </summary>
        private ValidateResult ValidateFunctions(ref string formula)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            // Only round brackets take part here; square and curly brackets pass through
            // unchanged.
            Stack<Bracket> bracketStack = new Stack<Bracket>();
            int charCounter = 0;

            string subFormula = formula; // Let formula variable unchanged ( for returning same ) 
                                         // and also allows us to change formula as we want without messing up indexes.

            bool loop = true;

            // Each pass scans subFormula from the start to the first ')' that closes a '('. That
            // is always an innermost pair. The pass rewrites the pair and starts again. Passes end
            // when a scan reaches the end, meets an unmatched ')', or hits a function error.
            while (loop)
            {
                for (int i = 0; i <= subFormula.Length; i++)
                {
                    // The bound runs one past the end so that reaching the end can stop the outer
                    // while; a pass that rewrites something breaks out earlier.
                    if (i == subFormula.Length)
                    {
                        loop = false;
                        break;
                    }

                    char c = subFormula[i];

                    // charCounter is one-based: after reading index i it equals i + 1, so a
                    // bracket's string index is its counter minus one.
                    charCounter++;

                    if (c == '(')
                    {
                        Bracket bracket = new Bracket { Index = charCounter, Type = c };

                        bracketStack.Push(bracket);
                    }
                    else if (c == ')')
                    {
                        if (bracketStack.Count == 0) // Unmatched closing bracket is reported by ValidateBrackets
                        {
                            loop = false;
                            break;
                        }

                        // The popped '(' pairs with this ')' because no other ')' came between
                        // them.
                        Bracket openingBracket = bracketStack.Pop();

                        // Passing the string index of '(' and the string index of ')' plus one
                        // makes function.Formula end with the ')'. For "2*sqrt(4)", '(' is at 6
                        // and charCounter is 9, giving Formula "sqrt(4)".
                        Function function = GetFunctionName(subFormula, openingBracket.Index - 1, charCounter);

                        if (function.Formula != null)
                        {
                            Regex r = new Regex(@"\((.*?)\)"); // This regex stores content in brackets in group
                            Match content; // Variable for keeping regex matches

                            string toUpdate = ""; // Will be used for renaming function formula when it's correct

                            switch (function.Type)
                            {

                                case "log":
                                    {
                                        // A log needs a digit base: "log2(8)" becomes "8", while
                                        // "log(8)" has no digits and fails.
                                        if (function.LogDigit == true)
                                        {
                                            content = r.Match(function.Formula);

                                            if (content.Success)
                                            {
                                                toUpdate = content.Groups[1].Value;
                                            }
                                        }
                                        else
                                        {
                                            result.Messages.Add("Function: 'Log' is not in correct format");
                                            result.Valid = false;
                                            loop = false;
                                        }

                                        break;
                                    }

                                case "sqrt":
                                case "ln":
                                    {
                                        content = r.Match(function.Formula);

                                        if (content.Success)
                                        {
                                            toUpdate = content.Groups[1].Value;
                                        }

                                        break;
                                    }

                                case "min":
                                case "max":
                                    {
                                        content = r.Match(function.Formula);

                                        if (content.Success)
                                        {
                                            toUpdate = content.Groups[1].Value;

                                            // Exactly one comma means exactly two arguments, so
                                            // "max(3,4)" with content "3,4" goes on to the pattern
                                            // check.
                                            if (toUpdate.Count(num => num == ',') == 1) // Checks for only two parameters
                                            {
                                                string pattern = @"^\S+,\s*\S+$"; // Checks if there is correct formula format
                                                
                                                // The pattern forbids whitespace before the comma
                                                // and needs text on both sides. So "3,4" becomes
                                                // "3+4", while "3 ,4" or ",4" fails.
                                                if (Regex.IsMatch(toUpdate, pattern))
                                                    toUpdate = toUpdate.Replace(',', '+');
                                                else
                                                {
                                                    result.Messages.Add("Function: 'Min/Max' must contain two parameters");
                                                    result.Valid = false;
                                                    loop = false;
                                                }
                                                    
                                            }
                                            else
                                            {
                                                result.Messages.Add("Function: 'Min/Max' is not in correct format");
                                                result.Valid = false;
                                                loop = false;
                                            }
                                        }

                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }

                            // Replace changes every identical call text at once, so
                            // "sqrt(4)+sqrt(4)" becomes "4+4" in one pass.
                            subFormula = subFormula.Replace(function.Formula, toUpdate); // Rename function's formula through all subFormula
                        }
                        else // Adds brackets for multiplying process.
                        {
                            // A plain bracket pair is swapped for the control characters \u0001 and
                            // \u0002, which no typed formula holds, so the next pass does not match
                            // it again. Without this the loop would keep finding the same innermost
                            // ')' forever.
                            subFormula = subFormula.Remove(openingBracket.Index - 1, 1).Insert(openingBracket.Index - 1, "\u0001");
                            subFormula = subFormula.Remove(charCounter - 1, 1).Insert(charCounter - 1, "\u0002");
                        }
                       
                        // Each rewrite shifts positions, so the next pass must rescan from the
                        // start with fresh counters and an empty stack. The break below leaves
                        // this for loop, and the while starts it again.
                        i = 0; // Reset for loop and char counter.
                        charCounter = 0;

                        bracketStack.Clear(); // Clear stack for safety 

                        break;
                    }
                }
            }

            subFormula = subFormula.Replace('\u0001', '('); // Replace brackets for multiplying process.
            subFormula = subFormula.Replace('\u0002', ')'); 


            // The caller's formula now holds the rewritten text, such as "2*4" for "2*sqrt(4)".
            formula = subFormula;

            return result;
        }

        /// <summary>
        /// If initial bracket is with name gets function name.
        /// </summary>
        public static Function GetFunctionName(string formula, int openingBracketIndex, int closingBracketIndex)
        {
            // Walks left from the '(': first over digits, setting LogDigit, then over letters, to
            // find where the name starts. For "log2(8)" with '(' at 4, the digit loop stops
            // funcIndex at 2 and the letter loop ends at index 0. The name is then Substring(0, 3)
            // = "log" and Formula is "log2(8)".
            Function result = new Function();
            
            // A '(' at index 0 has nothing before it, so the returned Function keeps a null
            // Formula and the pair counts as plain.
            if (openingBracketIndex <= 0 || openingBracketIndex >= formula.Length) // Safety
                return result;

            int funcIndex = openingBracketIndex - 1;

            int index = funcIndex;

            while (index >= 0 && char.IsDigit(formula[index]))
            {
                index--;
                funcIndex--;
                result.LogDigit = true;
            }

            while (index >= 0 && char.IsLetter(formula[index]))
            {
                index--;
            }

            index++;

            // When only digits precede the bracket, as in "2(3)", index ends past funcIndex and no
            // name is taken.
            if (index <= funcIndex) 
            {
                string funcName = formula.Substring(index, funcIndex - index + 1); // Gets suspect function name
 
                if(KnownFunctions.Contains(funcName)) // Checks if function exist
                {
                    result.Type = funcName;
                    result.StartIndex = index;
                    result.Formula = formula.Substring(index, closingBracketIndex - index);
                    return result;
                }
            }

            return result;
        }

        public ValidateResult ValidateByFilters(string formula, params string[] filters)
        {
            ValidateResult result = new ValidateResult();
            // An empty filters array leaves the result valid. A filter that is not a valid regex
            // makes the Regex constructor throw ArgumentException.
            result.Valid = true;

            // Each filter is a regex pattern matched ignoring case, as the formula is lower-cased.
            // Every match is reported separately with its index.
            foreach (string filter in filters)
            {

                Regex r = new Regex(filter, RegexOptions.IgnoreCase);

                if (r.IsMatch(formula))
                {

                    foreach (Match match in r.Matches(formula))
                    {
                        result.Messages.Add($"Char: {match.Value} at index {match.Index} is not allowed");
                        result.Valid = false;

                    }
                }
            }

            return result;
        }


        public ValidateResult ValidateSpecChars(string formula)
        {
            ValidateResult result = new ValidateResult();

            Regex r = new Regex(notAlowedChars);

            // Each forbidden character is reported with its zero-based index. Valid stays at its
            // false default if any is found.
            if (r.IsMatch(formula))
            {

                foreach (Match match in r.Matches(formula))
                {
                    result.Messages.Add($"Char: {match.Value} at index {match.Index} is not allowed");
                }
            }
            else
            {
                result.Valid = true;
            }

            return result;
        }

        public ValidateResult ValidateVariables(string formula, string alowedVars)
        {
            // With alowedVars "r", every letter except r fills the class, so any other letter in
            // the formula is reported.
            string pattern = string.Format(variableFilter, GetNotAlowedChars(alowedVars.ToLower()));

            ValidateResult result = new ValidateResult();

            Regex r = new Regex(pattern);

            if (r.IsMatch(formula))
            {
                foreach (Match match in r.Matches(formula))
                {
                    result.Messages.Add($"Variable: {match.Value} at index {match.Index} doesn't exist");

                }
            }
            else
            {
                result.Valid = true;
            }

            return result;
        }

        public ValidateResult ValidateNumbersRange(string formula, string alowedvars, double min, double max)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            // A letter repeated in alowedvars scans the formula again and repeats its messages.
            foreach (char ch in alowedvars.ToLower())
            {

                // Reads a variable letter followed by digits, such as "r12", and range-checks the
                // number after it; 12 is checked against min and max. Each character of alowedvars,
                // lower-cased as the formula is, becomes part of the regex without escaping.
                Regex r = new Regex($"{ch}\\d+");

                if (r.IsMatch(formula))
                {
                    foreach (Match match in r.Matches(formula))
                    {
                        // Substring(1) drops the letter. Only digits follow it, so the value is a
                        // whole number such as 12, and min and max act as inclusive bounds.
                        double num = Convert.ToDouble(match.Value.Substring(1, match.Value.Length - 1), CultureInfo.InvariantCulture);
                        if (num > max || num < min)
                        {
                            result.Messages.Add($"Value: {num} at index {match.Index} is not in range ({min}-{max})");
                            result.Valid = false;
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the letters of alphabet that are absent from alowedChars, in alphabetical order.
        /// The caller lower-cases alowedChars first because Contains here is case-sensitive;
        /// characters other than a to z have no effect.
        /// </summary>
        private string GetNotAlowedChars(string alowedChars)
        {
            StringBuilder notAlowedChars = new StringBuilder();

            for (int i = 0; i < alphabet.Length; i++)
            {
                if (!alowedChars.Contains(alphabet[i]))
                    notAlowedChars.Append(alphabet[i]);
                    
            }

            return notAlowedChars.ToString().ToLower();
        }

        public ValidateResult ValidateBrackets(string formula)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            Stack<char> bracketStack = new Stack<char>();
            int position = 0;

            foreach (char c in formula)
            {
                position++;

                if (c == '(' || c == '[' || c == '{')
                {
                    bracketStack.Push(c);
                }
                else if (c == ')' || c == ']' || c == '}')
                {
                    if (bracketStack.Count == 0)
                    {
                        result.Messages.Add($"Bracket: Unmatched closing bracket {c}");
                        result.Valid = false;
                    }
                    else
                    {

                        // A mismatch still pops, so "(]" reports one mismatch and leaves no
                        // unclosed bracket behind.
                        char topBracket = bracketStack.Pop();

                        bool isMatch = (c == ')' && topBracket == '(') || (c == ']' && topBracket == '[') || (c == '}' && topBracket == '{');

                        if (!isMatch)
                        {
                            result.Messages.Add($"Bracket: Mismatched brackets {topBracket} and {c}");
                            result.Valid = false;
                        }
                    }
                }
            }

            // Check for unclosed opening brackets
            if (bracketStack.Count > 0)
            {
                result.Valid = false;

                // Stack enumeration starts at the most recently pushed bracket, so unclosed
                // brackets are listed innermost first.
                foreach (char c in bracketStack)
                {
                    result.Messages.Add($"Bracket: Unmatched opening bracket {c}");
                }
            }

            // Check for games like this {   }
            Regex r = new Regex(@"\s*\[\s*\]|\s*\{\s*\}|\s*\(\s*\)");

            // One message covers any number of empty pairs, and a pair holding only whitespace,
            // such as "( )", counts as empty.
            if(r.IsMatch(formula))
            {
                result.Valid = false;
                result.Messages.Add("Backet: Empty brackets found in formula");
            }

            return result;
        }

        public ValidateResult ValidateOperators(string formula)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            bool forbidden = false; // Variable for loop for storing actual chars...

            for(int i = 0; i < formula.Length;i++) // Checks if there is no operator at the beginning.
            {
                if (!char.IsWhiteSpace(formula[i]))
                {
                    // A leading '+' or '-' is accepted, so "-3" passes while "*3" or "/3" fails.
                    if(formula[i] == '*' || formula[i] == '/')
                    {
                        result.Valid = false;
                        result.Messages.Add($"Operator: The beginning of the formula cannot be '{formula[i]}'");
                        break;
                    }
                    break;
                }
            }
            int index = 0;

            // forbidden is set by an operator, survives spaces and is cleared by any other
            // character. So "2+ *3" reports '*' at one-based index 4, and "2+-3" also fails at
            // '-'.
            foreach(char c in formula)
            {
                index++;
                if(forbidden) // Forbidden to have operator after operator.
                {
                    if(c == '+' || c == '-' || c == '*' || c == '/')
                    {
                        result.Valid = false;
                        result.Messages.Add($"Operator: {c} cannot be after another operator at index {index}");
                        // continue keeps forbidden set, so every further operator in a run is
                        // reported as well.
                        continue;
                    }


                }

                if (c == '+' || c == '-' || c == '*' || c == '/')
                {
                    forbidden = true;
                    continue;
                }

                if (c != ' ')
                    forbidden = false;
                
            }

            for(int i = formula.Length - 1; i >= 0; i--)// Checks for operatos in the end
            {
                if (formula[i] == '+' || formula[i] == '-' || formula[i] == '*' || formula[i] == '/')
                {
                    result.Valid = false;
                    result.Messages.Add($"Operator: The end of the formula cannot be {formula[i]}");
                    break;
                }
                else
                {
                    // Only plain spaces are skipped from the end, while the leading check skips
                    // any whitespace.
                    if (formula[i] != ' ')
                        break;
                }

            }

            return result;
        }

        public ValidateResult ValidateVariableSyntax(string formula)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            // The variable letter is fixed as 'r', and every 'r' must be followed directly by a
            // digit.
            bool prev = false; // Variable for storing last char if is correct.
            int index = 0;

            foreach (char c in formula)
            {
                index++;
               
                // For "r12+rx", the '1' after the first r clears prev, and the '2' and '+' are
                // ignored. Then 'x' after the second r reports "must contain number" at 5, the
                // one-based position of that r.
                if (c == 'r' || prev == true)
                {
                    if(c == 'r' && prev)
                    {
                        result.Valid = false;
                        // Two r's in a row report the first one's position and keep prev set, so
                        // the character after them is still checked for a digit.
                        result.Messages.Add($"Variable: Variable at index {index - 1} can contain only one 'R'");
                    }else if (c == 'r' && index == formula.Length)
                    {
                        // An 'r' as the last character, as in "2+r", has no digit after it.
                        result.Valid = false;
                        result.Messages.Add($"Variable: Variable at the end of the formula must contain number");
                    }
                    else if (c == 'r' && prev == false)
                    {
                        prev = true;
                    }
                    else if(prev == true && !char.IsNumber(c) && c != 'r')
                    {
                        prev = false;
                        result.Valid = false;
                        result.Messages.Add($"Variable: Variable at index {index - 1} must contain number");
                    }
                    else if (!(c == 'r') && prev == true)
                    {
                        prev = false;
                    }

                }
            }

            return result;
        }

        public ValidateResult ValidateMultiplying(string formula)
        {
            ValidateResult result = new ValidateResult();
            result.Valid = true;

            // notFree is set by a digit or closing bracket and survives spaces. An opening bracket
            // while it is set means a product written without '*', as in "2(3)", ")(" or "2 (3)".
            // Any other non-space character clears it.
            bool notFree = false;

            foreach (char c in formula)
            {
                if (char.IsNumber(c) || c == ')' || c == ']' || c == '}')
                    notFree = true;
                else if (c != ' ')
                {
                    if (notFree)
                    {

                        if (c == '(' || c == '[' || c == '{')
                        {
                            notFree = false;
                            result.Valid = false;
                            result.Messages.Add($"Operator: Missing operator before a bracket '{c}'");
                        }
                        else
                        {
                            notFree = false;
                        }
                    }
                    else
                    {
                        notFree = false;

                    }
                }
            }

            return result;
        }

        public ValidateResult ValidateBracketsLegacy(string formula)
        {
            // Each bracket kind keeps a running total in which an opener subtracts one and a
            // closer adds one, so a positive total means surplus closers. Only totals are
            // compared, so ")(" counts as balanced.
            int roundBalance = 0;
            int squareBalance = 0;
            int curlyBalance = 0;
            ValidateResult result = new ValidateResult();

            result.Valid = true;
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == '(')
                {
                    roundBalance--;
                }
                else if (formula[i] == ')')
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
                if (formula[i] == '{')
                {
                    curlyBalance--;
                }
                else if (formula[i] == '}')
                {
                    curlyBalance++;
                }
            }

            if (roundBalance > 0)
            {
                result.Messages.Add("too many )");
            }
            else if (roundBalance < 0)
            {
                result.Messages.Add("too many (");
            }

            if (squareBalance > 0)
            {
                result.Messages.Add("too many ]");
            }
            else if (squareBalance < 0)
            {

                result.Messages.Add("too many [");
            }
            if (curlyBalance > 0)
            {
                result.Messages.Add("too many }");
            }
            else if (curlyBalance < 0)
            {
                result.Messages.Add("too many {");
            }

            
            if (roundBalance != 0 || squareBalance != 0 || curlyBalance != 0)
            {
                
                result.Valid = false;
            }


            return result;
        }


    }
}
