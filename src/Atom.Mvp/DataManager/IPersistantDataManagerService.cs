/*
 * Contract with one call asking for a delta, optionally synchronously.
 */
namespace Atom.Mvp.DataManager
{
    public interface IPersistantDataManagerService
    {
        void AskGetDelta(bool synchrone = false);
    }
}
