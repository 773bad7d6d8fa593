/*
 * Code-behind for the custom view panel, which sets its title and persists its state. SaveOptions
 * stores the chosen custom view id and how the car selection is tracked, and returns null when
 * anything in that read fails.
 */
using DevExpress.Xpf.Bars;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using System;
using System.Runtime.CompilerServices;

using LorroRix.Client.View.Base;
using LorroRix.Client.ObjectData.PersistenceData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LorroRix.Client.View;

/// <summary>
///  Interaction logic for ViewCustomView.xaml
/// </summary>
public partial class ViewCustomView : ViewWpfDevExpress, IViewCustomView
{
    public ViewCustomView()
    {
        InitializeComponent();
        base.Title = "Custom View";
    }

    public override AtomPersistenceData? SaveOptions()
    {
        try
        {
            // A null or false IsChecked both count as not following the lap history.
            bool followHistory = this.FollowLapHistoryCheckItem.IsChecked == true;
            // Following the lap history stores no car number, so only a fixed selection asks the
            // presenter for the current car.
            return new ViewCustomViewPersistenceData
            {
                SelectedCustomViewId = this.CustomViewEditItem.EditValue is not null ? (long)this.CustomViewEditItem.EditValue : 0,
                SelectedCarNumber    = followHistory ? null : ((IPresenterCustomView)base.Presenter).GetCurrentCarNumber(),
                FollowLapHistorySelection = followHistory,
            };
        }
        catch (Exception)
        {
            // Callers get no persistence data at all rather than a partial record.
            return null;
        }
    }
}
