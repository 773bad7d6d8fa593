/*
 * Defines the view for the client-connected screen; its only logic is loading its XAML layout in
 * the constructor.
 */
using Atom.Mvp.Wpf;
using DevExpress.Xpf.Editors;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;

/// <summary>
/// Interaction logic for ViewClientConnected.xaml
/// </summary>
public partial class ViewClientConnected : ViewWpfDevExpress, IViewClientConnected
{
  public ViewClientConnected()
  {
    InitializeComponent();
  }
}
