/*
 * Infix division with priority 2, like '*', so it binds tighter than '+' and '-'; dividing by zero
 * gives infinity, or NaN for 0/0, with no exception.
 */
namespace Numerix.Operations.InfixFunctions
{
    public abstract class Divide : AFunction
    {

        #region public properties

        public override string Name => "/";

        public override int Priority => 2;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    public class Divide_Double_Double : Divide
    {
        public override object Eval(object[] args)
            => (double)args[0] / (double)args[1];
    }
}
