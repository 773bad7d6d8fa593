/*
 * Code-behind for the speed export view, which persists its options through the presenter.
 * LoadOptions copies ExportSpeedPersistenceData into presenter.Options, and SaveOptions returns
 * that same Options value. Both methods catch every exception, so a load fails silently and a save
 * yields null.
 */
using System;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using System.Windows;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Interaction logic for ViewExportSpeed.xaml
    /// </summary>
    public partial class ViewExportSpeed : ViewWpfDevExpress, IViewExportSpeed
    {
        public ViewExportSpeed()
        {
            InitializeComponent();
        }

        #region Base Overrides
        /// <summary>
        /// Options are applied only when the presenter is an IPresenterExportSpeed and the data is
        /// ExportSpeedPersistenceData. Null data or any other type leaves the presenter's options
        /// unchanged.
        /// </summary>
        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                if (Presenter is not IPresenterExportSpeed presenter)
                    return;
                if (data is ExportSpeedPersistenceData exportOptions)
                    presenter.Options = exportOptions;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the presenter's current Options, which may itself be null.
        /// </summary>
        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                if (Presenter is not IPresenterExportSpeed presenter)
                    return null;
                return presenter.Options;
            }
            catch (Exception)
            {
                // A failure while reading the options gives the same null result as having no
                // matching presenter.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Passes the clicked element to the same PropertyGridHelper browse routine used by the
        /// server configuration view.
        /// </summary>
        private void PropertyGridHelper_OnBrowseClicked(object sender, RoutedEventArgs e)
        {
            PropertyGridHelper.BrowseFileOrFolder(sender);
        }
    }
}
