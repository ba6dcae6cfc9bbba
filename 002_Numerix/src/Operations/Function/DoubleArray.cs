/*
 * Reads one element for the "v[i]" syntax: the first argument is the array and the second the
 * position.
 */
using System;

namespace Numerix.Operations.Function
{
    public class DoubleArray : AFunction 
    {
        #region public properties

        public override string Name => "[]";    

        public override int Priority => 0;

        public override int Parameters => 2;
        #endregion

        public override SpecialFunction Function => SpecialFunction.Array;

        public override object Eval(object[] args)
        {
            // ConvertTypes returns null for anything but a double[].
            object[] args0 = ConvertTypes(args[0]);
           
            // Convert.ToInt32 rounds to the nearest integer, halves to even, so an index of 2.5
            // reads element 2 and 3.5 reads element 4; an index outside the array throws
            // IndexOutOfRangeException.
            return args0[Convert.ToInt32(args[1])];
        }

        private object[] ConvertTypes(object array)
        {
            object[] arrayConvert = null;
            if (array is double[])
            {
                var doubles = (double[])array;
                arrayConvert = new object[doubles.Length];
                for (int i = 0; i < arrayConvert.Length; i++)
                {
                    arrayConvert[i] = doubles[i];
                }
            }

            return arrayConvert;
        }
    }
}
