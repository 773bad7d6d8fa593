using System;
using System.Windows.Media;
using Atom.Mvp;
using Atom.Mvp.Wpf.Controls;
using Atom.Mvp.Wpf.Views;
using LorroRix.Client.IView.View;
using LorroRix.StaticData;

namespace LorroRix.Client.View;

/// <summary>
/// Main window: the menu of the main presenter's commands above the dock control that the layout
/// manager fills with the docked views; its border shows the current race flag.
/// </summary>
public partial class ViewMain : ViewMainBaseWpf, IViewMain, IViewLoaded
{
    public ViewMain()
    {
        InitializeComponent();
        Loaded += (s, e) => ViewLoaded?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler ViewLoaded;

    public AtomDockDx AtomDockManager => atomDock;

    public void SetFlagBorder(ItemType raceStatus)
    {
        var brush = raceStatus switch
        {
            ItemType.YellowFlag or ItemType.SlowZone or ItemType.FullCourseYellow or ItemType.Code60 => Brushes.Yellow,
            ItemType.SafetyCar or ItemType.VirtualSafetyCar => Brushes.Orange,
            ItemType.RedFlag => Brushes.Red,
            ItemType.GreenFlag => Brushes.Green,
            _ => Brushes.Transparent
        };
        Dispatcher.InvokeAsync(() => flagBorder.BorderBrush = brush);
    }

    public void SetTitle(string title) => Dispatcher.InvokeAsync(() => Title = title);
}
