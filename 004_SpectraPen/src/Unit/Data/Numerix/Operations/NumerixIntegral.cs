/*
 * Defines the three-argument integral function for the formula parser. The base class supplies
 * only the name, priority and argument count, and refuses to evaluate. The subclass registered in
 * SpecContext takes a spectrum and two wavelengths and returns the spectrum's content between
 * them.
 */
using Numerix.Operations;
using SpectraPen.Data;
using System;

namespace SpectraPen.Unit.Data.Numerix.Operations
{
    public class Integral : AFunction
    {
        public override string Name
        {
            get
            { return "integral"; }
        }

        public override int Priority
        {
            get
            { return 0; }
        }

        public override int Parameters
        {
            get { return 3; }
        }

        public override SpecialFunction Function
        {
            get { return SpecialFunction.None; }
        }

        public override object Eval(object[] args)
        {
            throw new NotSupportedException();
        }
    }

    public class Integral_VectorValues_Double_Double : Integral
    {
        public override object Eval(object[] args)
        {
            //we expect spectrum values, minimum and maximum wavelength
            VectorValues data = (VectorValues)args[0];
            // Unboxing throws InvalidCastException unless both bounds arrive as double.
            double minX = (double)args[1];
            double maxX = (double)args[2];

            return data.ContentCurve(minX, maxX);
        }
    }
}
