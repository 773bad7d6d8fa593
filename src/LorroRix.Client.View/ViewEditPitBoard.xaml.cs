/*
 * An editing window for pit-board presets, with a preset table, a property grid and a rendered
 * preview. Edits in the table and in the property grid set HasChanges on the presenter, but only
 * when the presenter implements IPresenterEditPitBoard. Row validation is handed to that
 * presenter's ViewAskValidatePreset. Nothing is restored from saved options, and saving returns a
 * new ViewPitBoardPersistenceData with no values set here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.IO.PitBoard;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using LorroRix.ObjectData;
using Color = System.Windows.Media.Color;

namespace LorroRix.Client.View
{
    public partial class ViewEditPitBoard : ViewWpfDevExpress, IViewEditPitBoard
    {
        #region Construction

        public ViewEditPitBoard()
        {
            this.InitializeComponent();
            // The title is set in code after the XAML loads, so it replaces any title given in
            // XAML.
            this.Title = "Edit PitBoard";
        }

        #endregion

        #region IViewEditPitBoard

        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
            }
            catch (Exception ex)
            {

            }
        }

        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                // A fresh object with nothing assigned here, so this window keeps no layout or
                // size from one session to the next.
                return new ViewPitBoardPersistenceData();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public void SetPreview(ImageRenderer renderer)
        {
            // Invoke is synchronous: the caller waits while the preview control takes the renderer
            // on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                this.pitBoardPreview.SetPitBoard(renderer);
            });
        }
        #endregion

        #region Events

        private void TableView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // If the presenter is any other kind, table edits are neither flagged nor committed
            // early.
            if (this.Presenter is IPresenterEditPitBoard presenter)
            {
                presenter.HasChanges = true;
                // Edits in the checkbox columns are committed at once so the change reaches the
                // bound preset straight away; the Name text column commits when its editor
                // closes, since a commit on each keystroke would close the editor. The presenter is
                // flagged as changed before that either way.
                if (e.Column.FieldName != "Name")
                {
                    this.tableViewPresets.CommitEditing();
                }
            }
        }

        private void TableView_ValidateCell(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            var presenter = this.Presenter;
        }

        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            if (base.Presenter is IPresenterEditPitBoard presenter)
            {
                // The presenter decides validity. A false result marks the row invalid in the
                // grid.
                e.IsValid = presenter.ViewAskValidatePreset();
            }
        }

        #endregion

        private void BarButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // A cell still in edit, such as a Name being typed, is committed to its row before the
            // bar button's own command runs.
            this.tableViewPresets.CommitEditing();
        }

        private void PropertyGrid_CustomExpand(object sender, DevExpress.Xpf.PropertyGrid.CustomExpandEventArgs e)
        {
            // Every expandable property starts open, and only while the grid initialises, so the
            // user can still collapse it later.
            if (e != null && e.IsInitializing)
            {
                e.IsExpanded = true;
            }
        }

        /// <summary>
        /// Perform actions when the cell value changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DevExpress.Xpf.PropertyGrid.CellValueChangedEventArgs"/> instance containing the event data.</param>
        private void PropertyGrid_CellValueChanged(object sender, DevExpress.Xpf.PropertyGrid.CellValueChangedEventArgs e)
        {
            if (base.Presenter is IPresenterEditPitBoard presenter)
            {
                // Property-grid edits only set the flag. Unlike table edits, nothing is committed
                // here.
                presenter.HasChanges = true;
            }
        }
    }
}
