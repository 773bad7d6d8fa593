/*
 * Scheduler item with no members of its own; its visibility, colours, width and copying all come
 * from SchedulerItemBase.
 */
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class PitStopItem : SchedulerItemBase
    {

        #region Constructors

        public PitStopItem(SynchronizationContext synchronizationContext) : base(synchronizationContext)
        {
        }

        #endregion Constructors
    }
}
