/*
 * Code-behind for the scheduler window that passes toolbar state and persisted options between the
 * WPF controls and a scheduler presenter. Once the window has loaded, it queues a request for the
 * presenter to refresh the visible options. LoadOptions copies saved flags onto the toolbar items,
 * and SaveOptions builds a new persistence object from the toolbar values and the presenter's car
 * selections. Scroll memorize and restore calls are passed on to the scheduler control.
 */
using Atom.Core.Persistence;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.StaticData;
using LorroRix.Client.View.Base;
using LorroRix.Client.View.Helper;
using System;
using System.Windows;

namespace LorroRix.Client.View
{
    /// <summary>
    /// ViewScheduler.xaml によって定義されたビューです。
    /// </summary>
    public partial class ViewScheduler : ViewWpfDevExpress, IViewScheduler
    {
        private void carSelectionChanged(object sender, EditValueChangingEventArgs e)
        {
        }
        /// <summary>
        /// When a mouse button is released over the list box, the presenter recomputes its selected
        /// cars, so the selection follows the list's new order.
        /// </summary>
        private void listBoxEdit1_MouseUp(object sender, EventArgs e)
        {
            (Presenter as IPresenterScheduler)!.UpdateSelectedCarsAfterReorder();
        }

		public ViewScheduler()
        {
            InitializeComponent();

            // The title is set to the localised text of the resource.
            Title = StringResource.Title_Window_Scheduler;

            Loaded += OnViewScheduler_Loaded;
        }

        private void OnViewScheduler_Loaded(object sender, RoutedEventArgs e)
        {
            // InvokeAsync queues the refresh on the dispatcher, so it runs after the Loaded
            // handler has returned.
            ViewDispatcher.InvokeAsync(RefreshVisibleOptions);
        }

        private void RefreshVisibleOptions()
        {
            (Presenter as IPresenterScheduler)!.RefreshVisibleOptions();
        }

        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // Data of any other type is ignored, and the controls keep their current state.
                if (data is not ViewSchedulerPersistenceData d) return;

                barItem_ShowCarSelector.IsChecked = d.ShowCarSelector;

                // The car column list follows the same flag as the toolbar check, and Collapsed
                // removes it from the layout.
                listBoxEditColumns.Visibility = d.ShowCarSelector ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                barItem_CurrentRaceTimeCursor.IsChecked = d.DisplayCurrentRacetimeCursor;
            }
            catch (Exception)
            {
            }
        }

        public override AtomPersistenceData? SaveOptions()
        {
            try
            {
                var presenter = Presenter as IPresenterScheduler;

                // If either edit value is null, a default is used: for example, an empty time
                // scale field is saved as Minutes1 with a width of 200.
                var tmpTimeScale = barEditItem_TimeScale.EditValue != null ? (TimeScale)barEditItem_TimeScale.EditValue : TimeScale.Minutes1;

                var tmpTimeScaleWidth = barEditItem_TimeScaleFactor.EditValue != null ? (double)barEditItem_TimeScaleFactor.EditValue : 200;

                return new ViewSchedulerPersistenceData()
                {
                    ShowCarSelector = barItem_ShowCarSelector.IsChecked.Value,
                    UseGlobalCarSelection = barItem_UseGlobalCarSelection.IsChecked.Value,
                    DisplayCurrentRacetimeCursor = barItem_CurrentRaceTimeCursor.IsChecked.Value,
                    OrderByRaceResultEnabled = barItem_OrderByRaceResultEnabled.IsChecked.Value,

                    TimeScale = tmpTimeScale,
                    TimeScaleWidth = tmpTimeScaleWidth,

                    SchedulerOptions = presenter!.SchedulerOptions,
                    SelectedLocalCars = presenter.LocalCarSelection,
                    SelectedGlobalCarsOrder = presenter.GlobalCarSelection
                };

            }
            catch (Exception)
            {
                // If any value cannot be read, the method returns null instead of partly filled
                // data, for example when IsChecked is null (.Value throws) or the presenter is
                // missing.
                return null;
            }
        }

        public void MemorizeVerticalScroll()
        {
            this.schedulerControl.MemorizeVerticalScroll();
        }

        public void RestoreVerticalScroll()
        {
            this.schedulerControl.RestoreVerticalScroll();
        }

        public void BeginDataUpdate()
        {
        }

        public void EndDataUpdate()
        {
        }
    }
}
