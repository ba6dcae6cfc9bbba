/*
 * Base for every function: Name is matched in formula text, Priority picks the root among infix
 * operators, Parameters sizes the argument list, Function chooses the split, and Eval works on
 * already evaluated arguments.
 */
namespace Numerix.Operations
{
    public abstract class AFunction
    {

        #region public properties

        public abstract string Name { get; }

        public abstract int Priority { get; }

        public abstract int Parameters { get; }

        /// <summary>
        /// The parser sets this on a shared instance just before splitting: the array's name for an
        /// indexer, or the full token such as "log10" for a log.
        /// </summary>
        public string SpecialFunctionName { get; set; }

        public abstract SpecialFunction Function { get; }

        #endregion

        #region constructor

        protected AFunction() { }

        #endregion

        #region public methods

        public abstract object Eval(object[] args);

        #endregion
    }
}
