/*
 * Chooses how the parser extracts arguments: the plain split, an indexer name[index], or a base
 * inside the name.
 */
namespace Numerix.Operations
{
    public enum SpecialFunction
    {
        None = 0,
        Array = 1,
        Log = 2
    }
}
