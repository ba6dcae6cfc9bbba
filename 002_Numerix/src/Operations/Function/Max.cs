/*
 * Largest value, either of one double array or of two doubles; both overloads share the name "max"
 * and the two-parameter shape.
 */
namespace Numerix.Operations.Function
{
    public abstract class Max : AFunction
    {
        #region public properties

        public override string Name => "max";

        public override int Priority => 0;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    class Max_DoubleArray : Max
    {
        public override object Eval(object[] args)
        {
            double[] args0 = (double[])args[0];
            // An empty array yields NaN instead of throwing.
            if (args0.Length == 0)
                return double.NaN;

            double maxValue = args0[0];
            for (int i = 0; i < args0.Length; i++)
            {
                // Every comparison with NaN is false, so NaN survives only as the first element:
                // [NaN, 3] gives NaN while [3, NaN] gives 3.
                if (args0[i] > maxValue)
                    maxValue = args0[i];
            }

            return maxValue;
        }
    }

    class Max_Double_Double : Max
    {
        public override object Eval(object[] args)
        {
            double[] maxValues = new double[] { (double)args[0], (double)args[1] };

            // The same rule holds for two values: max(NaN,3) is NaN while max(3,NaN) is 3.
            double maxValue = maxValues[0];

            for (int i = 0; i < maxValues.Length; i++)
            {
                if (maxValues[i] > maxValue)
                    maxValue = maxValues[i];
            }
            return maxValue;
        }
    }
}
