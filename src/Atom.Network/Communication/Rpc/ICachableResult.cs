/*
 * Contract for a cachable result that reports whether it is valid.
 */
namespace Atom.Network.Communication.Rpc
{
   
    public interface ICachableResult
    {
        bool IsValidResult { get; }
    }
}
