/*
 * Smallest value, either of one double array or of two doubles; both overloads share the name
 * "min" and the two-parameter shape.
 */
namespace Numerix.Operations.Function
{
    public abstract class Min : AFunction
    {
        #region public properties

        public override string Name => "min";

        public override int Priority => 0;

        public override int Parameters => 2;

        #endregion

        public override SpecialFunction Function => SpecialFunction.None;
    }

    class Min_DoubleArray : Min
    {
        public override object Eval(object[] args)
        {
            double[] args0 = (double[])args[0];
            // An empty array yields NaN instead of throwing.
            if (args0.Length == 0)
                return double.NaN;

            double minValue = args0[0];
            for (int i = 0; i < args0.Length; i++)
            {
                // Every comparison with NaN is false, so NaN survives only as the first element:
                // [NaN, 3] gives NaN while [3, NaN] gives 3.
                if (args0[i] < minValue)
                    minValue = args0[i];
            }

            return minValue;
        }
    }

    class Min_Double_Double : Min
    {
        public override object Eval(object[] args)
        {
            double[] minValues = new double[] { (double)args[0], (double)args[1] };

            // The same rule holds for two values: min(NaN,3) is NaN while min(3,NaN) is 3.
            double minValue=minValues[0];

            for (int i = 0; i < minValues.Length; i++)
            {
                if (minValues[i] < minValue)
                    minValue = minValues[i];
            }
            return minValue;
        }
    }
}
