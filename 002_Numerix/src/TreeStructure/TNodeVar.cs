/*
 * Leaf for a variable whose value comes from the Context at evaluation time. When the value is a
 * string that reads as a formula, the node parses it with the context's Teacher and evaluates it.
 * Before that check, a chain of variables that name other variables is followed. The parsed tree
 * becomes the node's only child. Any other value is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Numerix.Operations;
using Numerix.Contexts;

namespace Numerix.TreeStructure
{
    public class TNodeVar : TNode
    {
        #region public properties

        public string Var { get; private set; }

        #endregion

        #region constructor

        public TNodeVar(string var)
        {
            Var = var;
        }

        #endregion

        #region public methods
        public override object Eval(Context ctx)
        {
            if (CanParse(Var, ctx, out string realVar))
            {
                string formula = ctx.GetVar(realVar).ToString();
                // The text is parsed again on every Eval and replaces Childs, so text changed in
                // the context between evaluations is picked up.
                Parse(formula, ctx.Teacher);
                return Childs[0].Eval(ctx);
            }
            else
                return ctx.GetVar(Var);
        }

        private void Parse(string formula, Teacher teacher)
        {
            Childs = new List<TNode>();
            NumerixParser parser = new NumerixParser(teacher);
            Childs.Add(parser.Parse(formula));
        } 

        #endregion
        private bool CanParse(string var, Context ctx, out string realVar)
        {
            string varValue = "";
            realVar = var;
            // A non-string value is never parsed and is returned directly by Eval.
            if (ctx.GetVar(realVar) is string)
                varValue = ctx.GetVar(realVar).ToString();
            else
                return false;
            // Names are compared in lower case, so a chain that returns to the starting name in
            // any casing counts as a cycle.
            var seen = new HashSet<string> { var.ToLower() };
            while (true)
            {
                // Follows a name chain, so a = "b" and b = "c+1" resolves realVar to "b" and
                // varValue to "c+1". A cycle of names is an error.
                if (!ctx.VarExist(varValue))
                    break;
                if (!seen.Add(varValue.ToLower()))
                    throw new VariableException("Variables name each other in a cycle: " + var);

                realVar = varValue;
                varValue = ctx.GetVar(varValue).ToString();
            }

            // The final text counts as a formula when it holds a matching pair of one bracket
            // kind. Failing that, it counts when any one of its characters makes the context's
            // FuncExist true.
            if ((varValue.Contains('(') && varValue.Contains(')'))
                || (varValue.Contains('[') && varValue.Contains(']'))
                || (varValue.Contains('{') && varValue.Contains('}')))
                return true;

            for (int i = 0; i < varValue.Length; i++)
            {
                if (ctx.FuncExist(varValue[i].ToString()))
                    return true;
            }

            return false;
        }
    }
}
