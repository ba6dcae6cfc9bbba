/*
 * Contract for turning formula text into the root TNode of an evaluable tree.
 */
using Numerix.TreeStructure;

namespace Numerix
{
    public interface INumerixParser
    {
        TNode Parse(string formula);
    }
}
