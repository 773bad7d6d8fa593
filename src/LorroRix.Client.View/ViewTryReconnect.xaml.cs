/*
 * Window-backed view whose window can be closed from any thread by marshalling the close onto its
 * dispatcher.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;

/// <summary>
///     Interaction logic for ViewTryReconnect.xaml
/// </summary>
public partial class ViewTryReconnect : ViewWpfDevExpress, IViewTryReconnect
{
    public ViewTryReconnect()
    {
        InitializeComponent();
    }

    public void CloseWindow()
    {
        // Invoke blocks until the close runs on the UI thread, and nothing is closed when
        // ViewWindow is null.
        Dispatcher.Invoke(() => { ViewWindow?.Close(); });
    }
}
