/*
 * Code-behind for the lap editor, whose title can be set from any thread.
 */
using System;

using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;
public partial class ViewEditLap : ViewWpfDevExpress, IViewEditLap
{
    public ViewEditLap()
    {
        InitializeComponent();
    }
    public void SetTitle(string title)
    {
        // Dispatcher.Invoke moves the assignment to the UI thread and blocks the caller until it
        // finishes.
        this.Dispatcher.Invoke(new Action(() =>
        {
            this.Title = title;
        }));
    }
}
