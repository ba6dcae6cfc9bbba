/*
 * Infix '^' computed with Math.Pow; its priority 1 binds tighter than every other operator, so
 * "2*3^2" splits at '*' and gives 18.
 */
using System;

namespace Numerix.Operations.InfixFunctions
{
    public abstract class Exp : AFunction
    {

        #region public properties

        public override string Name => "^";

        public override int Priority => 1;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    public class Exp_Double_Double : Exp
    {
        public override object Eval(object[] args)
             => Math.Pow((double)args[0], (double)args[1]);
    }
}
