/*
 * Infix addition with priority 3, the loosest binding, so in "a*b+c" the '+' becomes the root and
 * the product is its left child.
 */
namespace Numerix.Operations.InfixFunctions
{
    public abstract class Plus : AFunction
    {
        #region public properties

        public override string Name => "+";

        public override int Priority => 3;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    public class Plus_Double_Double : Plus
    {
        public override object Eval(object[] args)
            => (double)args[0] + (double)args[1];
    }

}
