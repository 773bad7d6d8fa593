/*
 * A resizable class-editing window with a class grid and a property grid. It stores and restores
 * the grid layout and the two column widths in the same way as the car editor, this time through
 * ViewEditClassPersistenceData. The constructor also builds a bindable list of ghost icons, one
 * item per GhostIcon value, and each item carries a description and a pack URI into this
 * assembly's resources. Clicking a Grid that hosts combo boxes opens the drop-down of the first
 * combo box that is not already open.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Persistence;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using LorroRix.Client.View.Controls;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Interaction logic for ViewEditClass.xaml
    /// </summary>
    public partial class ViewEditClass : ViewWpfDevExpress, IViewEditClass
    {
        #region Members

        /// <summary>
        /// Filled once in the constructor and handed out through GhostIcons. Bindings see changes
        /// to it through collection notifications, because the property never swaps the instance.
        /// </summary>
        private ObservableCollection<GhostIconItem> iGhostIcons;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewEditClass"/> class.
        /// </summary>
        public ViewEditClass()
        {
            this.InitializeComponent();

            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The class grid is given the Class type as its design-time type for its columns.
            this.gridClasses.DesignTimeDataObjectType = typeof(Class);

            this.iGhostIcons = new ObservableCollection<GhostIconItem>();
            // Enum.GetValues lists the values in order of their underlying numbers, so the icon
            // list follows that order.
            foreach (GhostIcon item in System.Enum.GetValues(typeof(GhostIcon)))
            {
                // The resource path is the fixed GhostIcons_ prefix followed by the text
                // GetEnumValue returns for the item. The description from GetEnumDescription
                // serves as the label.
                this.iGhostIcons.Add(new GhostIconItem(item, Atom.Core.EnumTools.GetEnumDescription(item), "pack://application:,,,/LorroRix.Client.View;component/Resources/GhostIcons/GhostIcons_" + Atom.Core.EnumTools.GetEnumValue(item)));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the ghost icons.
        /// </summary>
        public ObservableCollection<GhostIconItem> GhostIcons
        {
            get { return this.iGhostIcons; }
        }

        #endregion

        #region IViewAddEditClass members

        /// <inheritdoc/>
        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // For null data or a different persistence type the cast gives null, and the
                // window keeps its XAML layout.
                var options = data as ViewEditClassPersistenceData;
                if (options == null)
                {
                    return;
                }

                //Set the saved datagrid layout
                if (options.DataGridLayout != null)
                {
                    using (MemoryStream strDataGridLayout = new MemoryStream(options.DataGridLayout))
                    {
                        // The position is set to 0 so the grid reads the layout from its first
                        // byte.
                        strDataGridLayout.Position = 0;
                        gridClasses.RestoreLayoutFromStream(strDataGridLayout);
                    }
                }

                // A stored width of 0 counts as unset. Nonzero pixel widths are applied as star
                // weights, so 200 and 600 give the property grid a quarter of the shared space.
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
                    // The layout is written into the stream before ToArray copies out the whole
                    // buffer.
                    gridClasses.SaveLayoutToStream(strDataGridLayout);

                    //Save settngs        
                    ViewEditClassPersistenceData options = new ViewEditClassPersistenceData();
                    options.DataGridLayout = strDataGridLayout.ToArray();
                    options.GridControlColWidth = this.colGridControl.ActualWidth;
                    // The actual rendered widths are saved, and LoadOptions reads them back as
                    // proportions.
                    options.PropGridColWidth = this.colPropertyGrid.ActualWidth;

                    return options;
                }
            }
            catch (Exception ex)
            {
                // If saving fails, null is returned instead of partial options.
                return null;
            }
        }

        #endregion

        #region grid data

        private void PropertyGrid_CustomExpand(object sender, DevExpress.Xpf.PropertyGrid.CustomExpandEventArgs e)
        {
            if (e != null)
            {
                // Expansion is forced only while the property grid initialises, so later collapses
                // by the user stay as they are.
                if (e.IsInitializing)
                {
                    e.IsExpanded = true;
                }
            }
        }

        private void ComboGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a Grid sender is handled. A click on any other element is ignored.
            if (sender is Grid grid)
                foreach (object child in grid.Children)
                {
                    ComboBoxEdit comboBox = child as ComboBoxEdit;
                    // A combo box whose popup is already open is skipped, and the loop moves on to
                    // the next one. The break stops it after the first popup it opens.
                    if ((comboBox != null) && (!comboBox.IsPopupOpen))
                    {
                        comboBox.OpenPopupCommand.Execute(null);
                        break;
                    }
                }
        }
        #endregion
    }
}
