/*
 * Leaf for a numeric literal. Eval ignores the context and returns the stored double boxed, which
 * the (double) casts in the function Eval methods expect.
 */
namespace Numerix.TreeStructure
{
    public class TNodeNum : TNode
    {
        #region private fields

        private double _value;

        #endregion

        #region constructor

        public TNodeNum(double value)
        {
            _value = value;
        }
        #endregion

        #region public methods
        public override object Eval(Context ctx) 
            => _value;
        #endregion
    }
}
