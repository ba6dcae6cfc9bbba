/*
 * Holds a formula's text together with the tree the given INumerixParser builds from it in the
 * constructor, so parse errors surface at construction and each Eval only walks the tree against a
 * Context.
 */
using Numerix.TreeStructure;

namespace Numerix
{
    public class Formula
    {
        #region public properties

        public string sFormula { get; private set; }

        #endregion

        #region private fields

        private TNode Root;

        #endregion

        #region constructor

        public Formula(string formula, INumerixParser parser)
        {
            sFormula = formula;
            Root = parser.Parse(formula);
        }

        #endregion

        #region public method

        public object Eval(Context ctx)
        {
            return Root.Eval(ctx);
        }

        #endregion
    }
}
