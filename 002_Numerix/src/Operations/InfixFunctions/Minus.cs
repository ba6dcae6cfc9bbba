/*
 * Infix subtraction with priority 3, shared with '+'. Ties go to the rightmost operator, so
 * "5-3-1" is (5-3)-1 = 1, and a leading '-' reaches it as "0-".
 */
namespace Numerix.Operations.InfixFunctions
{
    public abstract class Minus : AFunction
    {
        
        #region public properties

        public override string Name => "-";

        public override int Priority => 3;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    public class Minus_Double_Double : Minus
    {
        public override object Eval(object[] args)
            => (double)args[0] - (double)args[1];
    }
}
