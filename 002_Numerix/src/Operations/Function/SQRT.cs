/*
 * Square root of one double via Math.Sqrt, written as a prefix call; a negative argument gives
 * NaN, not an exception.
 */
using System;

namespace Numerix.Operations.Function
{
    public abstract class SQRT : AFunction
    {
        #region public properties

        public override string Name => "sqrt";

        public override int Priority => 0;

        public override int Parameters => 1;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    class SQRT_Double : SQRT
    {
        public override object Eval(object[] args)
            => Math.Sqrt((double)args[0]);
    }
}
