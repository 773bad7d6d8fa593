/*
 * Enumeration of two combining modes for parent keys: And, Or.
 */
namespace Atom.Mvp
{
    public enum ParentKeyCondition
    {
        And,
        Or
    }
}
