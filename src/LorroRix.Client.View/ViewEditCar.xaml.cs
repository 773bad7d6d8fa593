/*
 * A resizable window, centred on its owner, that shows a car grid next to a property grid.
 * LoadOptions and SaveOptions carry three things through ViewEditCarPersistenceData: the grid's
 * layout as a byte array, and the widths of the grid column and the property-grid column.
 * SaveOptions writes the widths as rendered pixels, and LoadOptions reads them back as star
 * weights. The grid sorts one column with an alphanumeric comparer. HideColorEditor lets any
 * thread close the property grid's open editor on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Atom.Core;
using Atom.Core.Persistence;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Interaction logic for ViewEditCar.xaml
    /// </summary>
    public partial class ViewEditCar : ViewWpfDevExpress, IViewEditCar
    {
        #region Construction

        /// <summary>
        /// Construction
        /// </summary>
        public ViewEditCar()
        {
            // The named elements used below, such as gridCars and the layout columns, are created
            // here, so this call has to come first.
            this.InitializeComponent();

            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.gridCars.DesignTimeDataObjectType = typeof(CarViewModel);
        }

        #endregion

        /// <summary>
        /// A single comparer instance is reused for every comparison the grid makes while it sorts.
        /// </summary>
        private AlphanumComparator alphanumComparator = new AlphanumComparator();

        #region IViewAddEditCar members

        /// <inheritdoc/>
        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // For null data or any other persistence type, the cast gives null and the XAML
                // defaults stay in place.
                var options = data as ViewEditCarPersistenceData;
                if (options == null)
                {
                    return;
                }

                //Set the saved datagrid layout
                if (options.DataGridLayout != null)
                {
                    using (MemoryStream strDataGridLayout = new MemoryStream(options.DataGridLayout))
                    {
                        // The position is set to 0 so the grid reads the saved layout from its
                        // first byte.
                        strDataGridLayout.Position = 0;
                        gridCars.RestoreLayoutFromStream(strDataGridLayout);
                    }
                }

                // A width of 0 means nothing was saved. Saved pixel widths become star weights, so
                // only their ratio counts: a property grid of 300 and a grid of 600 give the
                // property grid one third of the shared space.
                if (options.PropGridColWidth != 0)
                    this.colPropertyGrid.Width = new GridLength(options.PropGridColWidth, GridUnitType.Star);

                if (options.GridControlColWidth != 0)
                    this.colGridControl.Width = new GridLength(options.GridControlColWidth, GridUnitType.Star);

            }
            catch (Exception ex)
            {
            }
        }

        /// <inheritdoc/>
        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                //Save layout of the group grid
                using (MemoryStream strDataGridLayout = new MemoryStream())
                {
                    // The grid writes its layout into the stream. ToArray then copies every
                    // written byte, whatever the stream position.
                    gridCars.SaveLayoutToStream(strDataGridLayout);

                    //Save settngs        
                    ViewEditCarPersistenceData options = new ViewEditCarPersistenceData();
                    options.DataGridLayout = strDataGridLayout.ToArray();
                    // These are the rendered widths at save time. LoadOptions reuses them as
                    // proportions rather than fixed sizes.
                    options.GridControlColWidth = this.colGridControl.ActualWidth;
                    options.PropGridColWidth = this.colPropertyGrid.ActualWidth;

                    return options;
                }
            }
            catch (Exception ex)
            {
                // If saving fails, the caller gets null and no options object.
                return null;
            }
        }

        public void HideColorEditor()
        {
            // Dispatcher.Invoke runs synchronously, so the calling thread waits until the editor
            // is closed.
            this.Dispatcher.Invoke(new Action(this.CloseColorEditor));
        }

        private void CloseColorEditor()
        {
            try
            {
                propertyGrid.CloseEditor();
            }
            catch (Exception ex)
            {
                // A failure to close is logged as a warning through the presenter's logger,
                // prefixed with this view's type name.
                this.Presenter.Logger.Warn(this.GetType().Name + " -> " + ex.Message);
            }
        }

        #endregion

        private void PropertyGrid_CustomExpand(object sender, DevExpress.Xpf.PropertyGrid.CustomExpandEventArgs e)
        {
            if (e != null)
            {
                // Only the initial expansion is forced, so every expandable property starts open
                // and the user can still collapse rows later.
                if (e.IsInitializing)
                {
                    e.IsExpanded = true;
                }
            }
        }

        private void GridControl_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            try
            {
                // Only the alphanumeric column gets the custom order. Setting Handled makes the
                // grid use Result instead of its default comparison.
                if (e.Column != null && e.Column == this.gridColumnAlphanumeric)
                {
                    e.Handled = true;
                    e.Result = this.alphanumComparator.Compare(e.Value1, e.Value2);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
