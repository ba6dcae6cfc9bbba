using System;

namespace Numerix
{
    /// <summary>
    /// Thrown when a formula names a variable that the context does not hold.
    /// </summary>
    public class VariableException : Exception
    {
        public VariableException(string message) : base(message)
        {
        }
    }
}
