/*
 * Direction and order options for walking a tree.
 */
namespace System.Collections.Generic
{
    public enum TreeTraversalDirection
    {
        TopDown,
        BottomUp
    }

    public enum TreeTraversalType
    {
        Siblings,
        DepthFirst,
        BreadthFirst
    }
}
