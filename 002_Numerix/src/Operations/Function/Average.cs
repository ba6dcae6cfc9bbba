/*
 * Implements "average" for two doubles and for one double array; both overloads take the same
 * name, priority and two-parameter shape from Average.
 */
namespace Numerix.Operations.Function
{
    public abstract class Average : AFunction
    {
        #region public properties

        public override string Name => "average";

        public override int Priority => 0;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    class Average_Double_Double : Average
    {
        /// <summary>
        /// Divides by args.Length, which is 2 for this signature, so average(3,5) gives 4.
        /// </summary>
        public override object Eval(object[] args)
            => ((double)args[0] + (double)args[1]) / args.Length;
    }

    class Average_DoubleArray : Average
    {   
        public override object Eval(object[] args)
        {
            double[] args0 = (double[])args[0];
            double sum = 0;
            for (int i = 0; i < args0.Length; i++)
            {
                sum += args0[i];
            }

            // An empty array gives 0/0, which is NaN, not an exception.
            return sum / args0.Length;
        }
    }
}
