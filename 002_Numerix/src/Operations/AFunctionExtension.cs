/*
 * Cuts the argument text out of a call by dropping the leading name plus one bracket, and the last
 * character. "max(a,b)" loses four characters in front and one at the end, giving "a,b". Indexers
 * and logs use SpecialFunctionName, since their text starts with "v[" or "log10(".
 */
using System;
using System.Collections.Generic;

namespace Numerix.Operations
{
    public static class AFunctionExtension
    {
        public static string GetParameter(this AFunction function, string formula)
        {
            if (function.Function == SpecialFunction.Array || function.Function == SpecialFunction.Log)
            {
                formula = formula.Remove(0, function.SpecialFunctionName.Length + 1);
                formula = formula.Remove(formula.Length - 1);
            }
            else
            { 
                formula = formula.Remove(0, function.Name.Length + 1);
                formula = formula.Remove(formula.Length - 1);
            }

            return formula;
        }
    }
}
