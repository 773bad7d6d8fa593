/*
 * Shows the WaitingForm splash with the given parameter, then starts the action on a thread-pool
 * task without waiting for it; a null object does nothing.
 */
using Atom.Mvp;

namespace LorroRix.ObjectData.Types;

public static class CommonHelper
{
    public static void ShowWaitingWindow(this MvpObject mvpObject, object param, Action action)
    {
        if (mvpObject != null)
        {
            mvpObject.ViewManager.ShowSplash("WaitingForm", param, null);

            if (action != null) Task.Run(action);
        }
    }
}
