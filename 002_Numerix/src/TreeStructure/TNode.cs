/*
 * Base node of the expression tree, where Eval computes a value against a Context. Childs stays
 * null until a subclass assigns it.
 */
using System.Collections.Generic;

namespace Numerix.TreeStructure
{
    public abstract class TNode
    {
        #region public properties

        public List<TNode> Childs { get; set; }

        #endregion

        #region constructor

        protected TNode() { }

        #endregion

        #region public methods

        public abstract object Eval(Context ctx);

        #endregion
    }
}
