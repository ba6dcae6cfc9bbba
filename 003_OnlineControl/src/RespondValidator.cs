/*
 * Validates a device reply given as a list of values. Check walks each value in turn and hands the
 * first problem it meets to Fail: an Error item, a value whose shape differs from what was asked,
 * or a type that Accepts rejects. Fail throws, and its message names the command given at
 * construction.
 */
using System;
using DeviceLib;
using ValueID = DeviceLib.Command.ValueID;

namespace OnlineControl
{
    /// <summary>
    /// Checks a device reply against what a control expects: no Error, at least one value, each
    /// value of the expected type (none takes any) and an array exactly where one is expected.
    /// </summary>
    public class RespondValidator
    {
        private readonly string command;
        private readonly ValueID expectedType;

        public RespondValidator(string command, ValueID expectedType)
        {
            this.command = command;
            this.expectedType = expectedType;
        }

        /// <summary>
        /// The array argument says whether each value, not the list as a whole, must be an Array.
        /// For every value an Error is tested before its shape and type, so the device's own error
        /// text reaches the caller unchanged.
        /// </summary>
        public void Check(object[] values, bool array)
        {
            if (values == null || values.Length == 0 || values[0] == null)
                Fail("no value");
            foreach (object value in values)
            {
                if (value is Error error)
                    Fail(error.Text);
                // This reads as (value is Array) != array, which is true when the value's shape
                // differs from the one requested.
                if (value is Array != array)
                    Fail(array ? "a single value where an array was expected" : "an array where a single value was expected");
                // For an array the element type is checked, so a ushort[] passes for Ushort just
                // as a single ushort does.
                Type type = value is Array ? value.GetType().GetElementType() : value.GetType();
                if (!Accepts(type))
                    Fail(string.Format("{0} where {1} was expected", type.Name, expectedType));
            }
        }

        private bool Accepts(Type type)
        {
            switch (expectedType)
            {
                case ValueID.none: return true;
                case ValueID.Str: return type == typeof(string);
                case ValueID.Ushort: return type == typeof(ushort);
                // Both signed and unsigned 32-bit ints count as Uint.
                case ValueID.Uint: return type == typeof(int) || type == typeof(uint);
                case ValueID.Float: return type == typeof(float);
                case ValueID.Double: return type == typeof(double);
                // A dateTime reply is accepted only when it arrives as ushort values.
                case ValueID.dateTime: return type == typeof(ushort);
                case ValueID.Raw: return type == typeof(byte);
                default: return false;
            }
        }

        private void Fail(string reason)
        {
            throw new Exception(string.Format("Wrong reply to {0}: {1}", command, reason));
        }
    }
}
