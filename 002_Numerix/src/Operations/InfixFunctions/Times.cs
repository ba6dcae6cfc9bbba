/*
 * Infix multiplication with priority 2, like '/'; between the two the rightmost wins, so "8/4*2"
 * is (8/4)*2 = 4.
 */
namespace Numerix.Operations.InfixFunctions
{
    public abstract class Times : AFunction
    {

        #region public properties

        public override string Name => "*";

        public override int Priority => 2;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    public class Times_Double_Double : Times
    {
        public override object Eval(object[] args)
            => (double)args[0]* (double)args[1];
    }
}
