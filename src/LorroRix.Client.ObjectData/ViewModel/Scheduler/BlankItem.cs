/*
 * Adds nothing to the scheduler item base; it only forwards the synchronization context.
 */
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class BlankItem : SchedulerItemBase
    {
        public BlankItem(SynchronizationContext synchronizationContext): base(synchronizationContext)
        {
        }
    }
}
