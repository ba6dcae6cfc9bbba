/*
 * Evaluates a function node by evaluating every child first and building a key from the node name
 * and each result's runtime type name. It then asks the Context for the function under that key.
 * The overload is therefore chosen at evaluation time, from the actual argument types, not at
 * parse time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Numerix.Operations;

namespace Numerix.TreeStructure
{
    public class TNodeFunc : TNode
    {
        #region public properties

        public string Name { get; private set; }

        #endregion

        #region constructor

        public TNodeFunc(string name)
        {
            Childs = new List<TNode>();
            Name = name;
        }

        #endregion
        public override object Eval(Context ctx)
        {
            object[] args = EvalChildren(ctx);
            // Two doubles under "max" give "max_Double_Double" and one double array gives
            // "max_Double[]", matching the keys Teacher registers.
            string functionName = GetFunctionName(args);
            AFunction function = ctx.GetFunction(functionName);
            return function.Eval(args);
        }

        #region private methods

        private object[] EvalChildren(Context ctx)
        {
            object[] args = new object[Childs.Count];
            for (int i = 0; i < args.Length; i++)
                args[i] = Childs[i].Eval(ctx);

            return args;
        }

        private string GetFunctionName(object[] args)
        {
            string functionName = Name;
            foreach (var arg in args)
            {
                // A null argument makes GetType throw NullReferenceException.
                functionName += "_" + arg.GetType().Name;
            }

            return functionName;
        }

        /// <summary>
        /// Joins the runtime type names with no separator, so two doubles give "DoubleDouble".
        /// </summary>
        public static string GetTypes(object[] args)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object arg in args)
            {
                string name = arg.GetType().Name;
                sb.Append(name);
            }

            return sb.ToString();
        }
        #endregion
    }
}
