/*
 * Draws live gaps as a line series on a DevExpress chart and keeps the chart options on the
 * presenter rather than on the view. SaveOptions copies the presenter's reference-car, range,
 * filter and ghost settings into a persistence object. LoadOptions writes them back between
 * BeginLoadOptions and EndLoadOptions. SetData replaces the series data and reselects the given
 * cars, while ResetZoom rebuilds the X axis range from the presenter's manual range settings.
 * Zooming or scrolling enables the reset button that ResetZoom disables again, and bar edit
 * changes are funneled through _doUpdateWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewLiveGaps : ViewWpfDevExpress, IViewLiveGaps
    {
        /// <summary>
        /// Guards EditValueChanged_EventHandler so that a change arriving while an update is in
        /// progress returns without rebinding.
        /// </summary>
        private readonly DoUpdateWork? _doUpdateWork = new DoUpdateWork();

        public ViewLiveGaps()
        {
            InitializeComponent();

            this.Loaded += this.OnLoaded;
        }

        public override AtomPersistenceData? SaveOptions()
        {
            IPresenterLiveGaps? presenter = this.Presenter as IPresenterLiveGaps;
            return new LiveGapPersitenceData()
            {
                RefCarEnabled = presenter.RefCarEnabled,
                RefCarName = presenter.RefCarName,
                RangeManualEnabled = presenter.RangeManualEnabled,
                RangeMax = presenter.RangeMax,
                RangeMin = presenter.RangeMin,
                ShowWatchedOnly = presenter.ShowWatchedOnly,
                EnablePassAroundFilter = presenter.EnablePassAroundFilter,
                ShowGhosts = presenter.ShowGhosts
            };
        }

        public override void LoadOptions(AtomPersistenceData? data)
        {
            try
            {
                // EndLoadOptions sits in the finally block, so the begin/end pair stays balanced
                // even when a presenter assignment throws.
                BeginLoadOptions();
                if (data is LiveGapPersitenceData persData)
                {
                    IPresenterLiveGaps? presenter = this.Presenter as IPresenterLiveGaps;
                    presenter.RefCarName = persData.RefCarName;
                    presenter.RefCarEnabled = persData.RefCarEnabled;
                    presenter.RangeManualEnabled = persData.RangeManualEnabled;
                    presenter.RangeMin = persData.RangeMin;
                    presenter.RangeMax = persData.RangeMax;
                    presenter.ShowWatchedOnly = persData.ShowWatchedOnly;
                    presenter.EnablePassAroundFilter = persData.EnablePassAroundFilter;
                    presenter.ShowGhosts = persData.ShowGhosts;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                EndLoadOptions();
            }
        }

        #region IViewLiveGaps: Methods

        public void SetData(IEnumerable<LiveGapViewModel> data, IEnumerable<long> selectedCarIds)
        {
            try
            {
                // Series changes are batched between BeginInit and EndInit before the chart is
                // asked to update.
                this.LiveGapLineSeries.BeginInit();
                this.LiveGapLineSeries.DataSource = data;

                // Clearing first means cars selected by the previous call never stay selected.
                if (LiveGapChartControl.SelectedItems != null)
                {
                    LiveGapChartControl.SelectedItems.Clear();
                }

                if (selectedCarIds != null && LiveGapChartControl.SelectedItems != null)
                {
                    // Each point whose CarId is in selectedCarIds is selected, so every point of a
                    // chosen car is selected. With selectedCarIds {7} and points for cars 3, 7 and
                    // 7, two points end up selected.
                    foreach (LiveGapViewModel gap in data)
                    {
                        if (selectedCarIds.Contains(gap.CarId))
                        {
                            LiveGapChartControl.SelectedItems.Add(gap);
                        }
                    }
                }
                this.LiveGapLineSeries.EndInit();

                this.RefreshChart();
            }
            catch (Exception ex)
            {
            }
        }

        public void ResetZoom()
        {
            // Runs on the application dispatcher so it can be called from any thread. It undoes
            // what the zoom handler turned on by disabling the reset button and hiding the X
            // scroll bar.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    this.BarButtonBoxResetZoom.IsEnabled = false;
                    this.LiveGapXYDiagram2D.DefaultPane.AxisXScrollBarOptions.Visible = false;
                    IPresenterLiveGaps? presenter = this.Presenter as IPresenterLiveGaps;
                    AxisX2D axisX = this.LiveGapXYDiagram2D.ActualAxisX;
                    // The visible range is reset to automatic before the whole range is chosen.
                    axisX.ActualVisualRange.SetAuto();
                    // The automatic branch is taken when manual range is off or both bounds are
                    // null. For example, manual on with RangeMin 10 and RangeMax null goes to the
                    // else branch.
                    if (!presenter.RangeManualEnabled
                        || (!presenter.RangeMin.HasValue && !presenter.RangeMax.HasValue))
                    {
                        if (axisX.WholeRange != null)
                        {
                            axisX.WholeRange.AutoSideMargins = true;
                            axisX.WholeRange.SetAuto();
                        }
                        axisX.VisualRange?.SetAuto();
                    }
                    else
                    {
                        // With only one bound given, the whole range is first recomputed
                        // automatically, and the Range below is then built with the given bound
                        // and a null for the missing one.
                        if (presenter.RangeMin == null || presenter.RangeMax == null)
                        {
                            axisX.ActualWholeRange.SetAuto();
                        }
                        // The manual range is applied only once the chart has an actual maximum on
                        // its whole range. With RangeMin 0 and RangeMax 120, the whole range
                        // becomes exactly 0 to 120 with zero side margins, and the visible range
                        // is set to the same bounds.
                        if (axisX.ActualWholeRange?.ActualMaxValue != null)
                        {
                            //WholeRange must be set exactly to user value. Otherweise axis scroll will get stuck at rounded, auto-determined WholeRange values.
                            DevExpress.Xpf.Charts.Range range = new DevExpress.Xpf.Charts.Range()
                            {
                                MinValue = presenter.RangeMin,
                                MaxValue = presenter.RangeMax
                            };
                            axisX.WholeRange = range;
                            axisX.WholeRange.SideMarginsValue = 0;
                            axisX.WholeRange.AutoSideMargins = false;
                            axisX.VisualRange?.SetMinMaxValues(presenter.RangeMin, presenter.RangeMax);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }

        public void RefreshChart()
        {
            try
            {
                this.LiveGapChartControl.UpdateData();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        private void ReseztZoomHanlder(object sender, ItemClickEventArgs e)
            => this.ResetZoom();

        #region LiveGapChartZoomHandler

        private void LiveGapXYDiagram2D_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            // After a zoom the reset button is enabled and the X scroll bar is shown so the zoomed
            // axis can be panned; a scroll only enables the reset button.
            this.BarButtonBoxResetZoom.IsEnabled = true;
            this.LiveGapXYDiagram2D.DefaultPane.AxisXScrollBarOptions.Visible = true;
        }

        private void LiveGapXYDiagram2D_Scroll(object sender, XYDiagram2DScrollEventArgs e)
        {
            this.BarButtonBoxResetZoom.IsEnabled = true;
        }
        #endregion


        #region Event Methods
        private void EditValueChanged_EventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns at once while _doUpdateWork reports an update, and ignores senders that
                // are not bar edit items.
                if (_doUpdateWork.IsUpdating)
                {
                    return;
                }
                BaseBarEditItem barEdit = sender as BaseBarEditItem;
                if (barEdit == null)
                {
                    return;
                }
                _doUpdateWork.DoWorkIfNotUpdating(() =>
                {
                    try
                    {
                        // An edit item that cannot lose focus on Enter and has no errors gets its
                        // binding source released and recreated; otherwise its last edit value is
                        // rolled back.
                        if (!barEdit.CanLoseFocusOnEnterPress && !barEdit.HasErrors)
                        {
                            barEdit.ReleaseBindingSource();
                            barEdit.CreateBindingSource();
                        }
                        else
                        {
                            barEdit.RollBackLastEditValue();
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region On Loaded Method
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // With no presenter the cast yields null, and the title passed on is null.
            string title = ((IPresenterLiveGaps)this.Presenter)?.GetViewTitle();
            this.ViewSetTitle(title);
        }

        #region ViewSetTitle

        private void ViewSetTitle(string title)
        {
            if (this.Dispatcher.CheckAccess())
            {
            }
            else
            {
                this.Dispatcher.Invoke(() => ViewSetTitle(title));
            }
        }
        #endregion


        #endregion



    }
}
