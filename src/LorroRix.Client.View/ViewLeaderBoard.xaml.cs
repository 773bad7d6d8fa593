/*
 * Shows the race leaderboard in a DevExpress grid and lets the host persist, restore, export and
 * batch-update it. The layout is stored as a byte array of the grid's serialized layout. A
 * successful restore sets _useLayout, which stops later items-source changes from best-fitting
 * columns over the restored widths. The migrator created in the constructor carries one upgrade
 * action that rebuilds the format conditions, and that action is removed when the view closes.
 * Calls that may arrive off the UI thread are run through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls.DataGrid;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Data;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.Report;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewLeaderBoard : ViewWpfDevExpress, IViewLeaderBoard
    {
        private readonly DxGridControlMigrator _dxGridControlMigrator;
        /// <summary>
        /// Set only after a stored layout restores without throwing; while it is true,
        /// OnItemSourceChanged leaves column widths alone.
        /// </summary>
        private bool _useLayout;


        private readonly AlphanumComparator _comparator = new AlphanumComparator();

        #region ctor

        public ViewLeaderBoard()
        {
            this.InitializeComponent();
            _dxGridControlMigrator = new DxGridControlMigrator(this, LeaderBoardDataGridControl);
            // Registers GridLayoutUpgradeActions under upgrade number 1; CloseViewDelegate removes
            // it again.
            _dxGridControlMigrator.AddUpgradeAction(1, GridLayoutUpgradeActions);
            this.Loaded += this.OnLoaded;

            this.Title = "Race Leaderboard";
        }

        #endregion

        #region IViewLeaderBoard: Methods

        public bool IsControlLoaded()
        {
            var retVal = false;
            // Invoke is synchronous, so retVal holds the flag read on the UI thread before it is
            // returned.
            this.Dispatcher.Invoke(() => retVal = this._isContentRendered);
            return retVal;
        }

        public IEnumerable<Result<XRControl>> GetReportControls()
        {
            Result<XRControl>[] retVal = null;
            this.Dispatcher.Invoke(() =>
            {
                // The grid is exported on the UI thread and returned as a single result tagged
                // with the grid's name.
                XRControl resultControl = this.ExportToXRControl(this.LeaderBoardDataGridControl);
                retVal = [new(resultControl, this.LeaderBoardDataGridControl.Name)];
            });
            return retVal;
        }

        public DataContextPersistenceDataBase? GetViewDataContext()
        {
            return new GridLeaderboardDataContextPersistenceData();
        }

        #endregion

        #region ViewBaseWpf: Methods

        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // Only the leaderboard persistence type with a non-null layout is applied; any
                // other data leaves the current layout and _useLayout unchanged.
                if (data is ViewLeaderBoradPersistenceData persistenceData && persistenceData.DataGridLayout != null)
                {
                    using MemoryStream ms = new MemoryStream(persistenceData.DataGridLayout);
                    ms.Position = 0;
                    this.LeaderBoardDataGridControl.RestoreLayoutFromStream(ms);
                    _useLayout = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Serializes the current grid layout into the byte array that LoadOptions reads back, and
        /// returns null if saving throws.
        /// </summary>
        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                using MemoryStream memoryStream = new MemoryStream();
                this.LeaderBoardDataGridControl.SaveLayoutToStream(memoryStream);
                return new ViewLeaderBoradPersistenceData()
                {
                    DataGridLayout = memoryStream.ToArray()
                };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        private void OnItemSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Best-fitting on every new items source would overwrite the widths restored from a
            // saved layout.
            if (!_useLayout)
            {
                LeaderBoardTableView.BestFitColumns();
            }
        }

        #region IViewDataUpdateWpf

        /// <summary>
        /// Re-invokes itself on the UI thread when called from another thread, so the grid is only
        /// touched there. Pair each call with EndDataUpdate, because the grid holds off refreshing
        /// until then.
        /// </summary>
        public void BeginDataUpdate()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.LeaderBoardDataGridControl.BeginDataUpdate();
            }
            else
            {
                this.Dispatcher.Invoke(this.BeginDataUpdate);
            }
        }

        public void EndDataUpdate()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.LeaderBoardDataGridControl.EndDataUpdate();
            }
            else
            {
                this.Dispatcher.Invoke(this.EndDataUpdate);
            }
        }

        #endregion


        #region CloseViewDelegate

        protected override object? CloseViewDelegate(object? arg)
        {
            // Unregisters the upgrade action before the base close logic runs.
            _dxGridControlMigrator.RemoveUpgradeActions();
            return base.CloseViewDelegate(arg);
        }

        #endregion

        #region GridCustomSortHandler

        private void GridCustomSort(object sender, CustomColumnSortEventArgs e)
        {
            try
            {
                // Only the live rank column is sorted with the comparator. Setting Handled makes
                // the grid use e.Result, and every other column keeps the default ordering.
                if (e.Column != null && e.Column == GridColumnLiveRank)
                {
                    e.Handled = true;
                    e.Result = _comparator.Compare(e.Value1, e.Value2);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region GridCustomDisplayTextHandler

        private void GridCustomDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == "RowNbr")
                {
                    // Blanks the text of the row-number column so its cells show no value.
                    e.DisplayText = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region ColorRowIndicator

        /// <summary>
        /// True only when flag is set and the row handle is non-negative. For example, handle -1
        /// with flag true gives false, so rows with negative handles never get the colored
        /// indicator.
        /// </summary>
        public bool IsColorRowIndicator(RowHandle rowHandle, bool flag)
            => flag && rowHandle.Value >= 0;

        #endregion

        #region OnLoaded

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            string title = ((IPresenterLeaderBoard)this.Presenter!)?.GetViewTitle();
            this.ViewSetTitle(title);
        }

        private void ViewSetTitle(string title)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.Title = title;
            }
            else
            {
                this.Dispatcher.Invoke(() => ViewSetTitle(title));
            }
        }

        #endregion

        private void LeaderBoard_CustomCellAppearance(object sender, CustomCellAppearanceEventArgs e)
        {
            if (e.Column?.FieldName == "RowNbr")
            {
                // For row-number cells the conditional formatting value is taken as the result and
                // marked handled.
                e.Result = e.ConditionalValue;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns false when either argument is null, when the view is not a TableView, or when an
        /// exception occurs. Otherwise it replaces the format conditions the layout carried with
        /// the three declared on this view, in the order gap, best lap, last lap, and returns true.
        /// </summary>
        private bool GridLayoutUpgradeActions(GridControl gridControl, LayoutUpgradeEventArgs args)
        {
            if (args == null || gridControl == null)
            {
                return false;
            }
            try
            {
                TableView tableView = gridControl.View as TableView;
                if (tableView == null)
                {
                    return false;
                }

                if (tableView.FormatConditions != null)
                {
                    tableView.FormatConditions.Clear();
                    tableView.FormatConditions.Add(formatConditionGap);
                    tableView.FormatConditions.Add(formatConditionBestLap);
                    tableView.FormatConditions.Add(formatConditionLastLap);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
