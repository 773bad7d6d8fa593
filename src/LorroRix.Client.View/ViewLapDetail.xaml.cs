/*
 * Shows lap detail rows in a grid whose column layout is kept across sessions as a byte array.
 * LoadOptions restores a saved layout and records that it did, and SaveOptions serializes the
 * current layout. When the data source changes, columns are auto-fitted only if no layout was
 * restored. A toolbar button opens a print preview of the grid.
 */
using Atom.Core.Persistence;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using System;
using System.IO;

namespace LorroRix.Client.View
{
    public partial class ViewLapDetail : ViewWpfDevExpress, IViewLapDetail
    {
        #region Private Fields

        /// <summary>
        /// Set only after a saved layout loads, so later data changes do not override the restored
        /// column widths.
        /// </summary>
        private bool _gridLayoutRestored = false;

        #endregion

        #region Constructors

        public ViewLapDetail()
        {
            InitializeComponent();
            Title = "Lap Detail";

            DataGridLap.DesignTimeDataObjectType = typeof(ObjectData.ViewModel.LapDetailViewModel);
        }

        #endregion

        #region Override Methods

        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // Other persistence types or a null layout leave the grid untouched and the flag
                // false, as does any swallowed restore failure.
                if (data is ViewLapDetailPersistenceData persistenceData && persistenceData.DataGridLayout != null)
                {
                    using (var stream = new MemoryStream(persistenceData.DataGridLayout))
                    {
                        stream.Position = 0;
                        DataGridLap.RestoreLayoutFromStream(stream);
                        _gridLayoutRestored = true;
                    }
                }
            }
            catch (Exception) { }
        }

        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    DataGridLap.SaveLayoutToStream(stream);
                    return new ViewLapDetailPersistenceData
                    {
                        DataGridLayout = stream.ToArray(),
                    };
                }
            }
            catch (Exception)
            {
                // A failed save yields null instead of throwing to the caller.
                return null;
            }
        }

        #endregion

        #region Methods

        private void DataGridLap_ItemsSourceChanged(object sender, DevExpress.Xpf.Grid.ItemsSourceChangedEventArgs e)
        {
            if (!_gridLayoutRestored)
            {
                // Runs on every source change until a layout has been restored.
                TableView.BestFitColumns();
            }
        }

        private void ButtonPrint_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DataGridLap.View.ShowPrintPreviewDialog(ViewWindow);
        }

        #        endregion
    }
}
