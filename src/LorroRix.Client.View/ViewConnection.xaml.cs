/*
 * Code-behind for the connection view. After the XAML is built, the view is flagged with
 * CanShutDownApp. On Loaded, it strips the padding of any hosting window and then raises
 * ViewLoaded. Key presses in the selection combo box are passed as the argument to whatever
 * ICommand sits in that element's Tag.
 */
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LorroRix.Client.View;

/// <summary>
///  Interaction logic for ViewConnection.xaml
/// </summary>
public partial class ViewConnection : ViewWpfDevExpress, IViewConnection
{
    public ViewConnection()
    {
        InitializeComponent();
        this.CanShutDownApp = true;
    }

    public event EventHandler ViewLoaded;

    private void ViewConnection_Loaded(object? sender, RoutedEventArgs e)
    {
        // ViewWindow is null when the view is not hosted, so the padding reset is skipped; the
        // cast assumes the host derives from Control.
        if (base.ViewWindow is not null)
        {
            ((Control)base.ViewWindow).Padding = new Thickness(0);
        }
        // Raised after the padding change, with the original sender, so listeners see the final
        // layout.
        ViewLoaded?.Invoke(sender, e);
    }

    // Delete removes the selected address, Enter adds the typed one (the presenter's CmdAddRemoveValue, bound to Tag).
    private void SelectionComboBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => ((sender as FrameworkElement)?.Tag as System.Windows.Input.ICommand)?.Execute(e);
}
