/*
 * Contracts for running one call item's update and for deciding whether timed updates may run.
 */
namespace Atom.Office.AddIn.AutoUpdate
{
    public interface IAutoUpdate
    {
        void DoUpdate(DataManager.CallItem callItem);
    }

    public interface IDoAutoUpdateCondition
    {
        bool CanDoAutoUpdate();
    }
}
