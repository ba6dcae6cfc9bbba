/*
 * Natural logarithm of one double via Math.Log; 0 gives negative infinity and a negative argument
 * gives NaN, not an exception.
 */
using System;

namespace Numerix.Operations.Function
{
    public abstract class Ln:AFunction
    {
        #region public properties

        public override string Name => "ln";

        public override int Priority => 0;

        public override int Parameters => 1;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    class Ln_Double : Ln
    {
        public override object Eval(object[] args)
            => Math.Log((double)args[0]);
    }
}
