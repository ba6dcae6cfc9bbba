/*
 * Logarithm whose base is written in the function name, as in "log10(x)"; the parser passes that
 * base as the first argument.
 */
using System;

namespace Numerix.Operations.Function
{
    public abstract class Log : AFunction
    {
        #region public properties

        public override string Name => "log";

        public override int Priority => 0;

        public override int Parameters => 2;
        #endregion

        public override SpecialFunction Function => SpecialFunction.Log;
    }

    class Log_Double_Double : Log
    {
        public override object Eval(object[] args)
        {
            double result;
            double bas = (double)args[0];
            // A base of 0 falls back to the natural logarithm, so "log0(x)" equals "ln(x)".
            if (bas != 0)
                result = Math.Log((double)args[1], bas);
            else
                result = Math.Log((double)args[1]);
            return result;
        }
    }
}
