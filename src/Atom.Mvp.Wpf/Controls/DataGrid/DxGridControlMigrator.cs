using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;

namespace Atom.Mvp.Wpf.Controls.DataGrid
{
    /// <summary>
    /// Saves and restores the layout of a grid under a version number. Each upgrade action is
    /// registered under the version it brings a layout to; restoring a layout saved under an
    /// older version runs, in order, the actions of every later version.
    /// </summary>
    public class DxGridControlMigrator
    {
        private readonly ViewBaseWpf _view;
        private readonly GridControl _grid;
        private readonly SortedDictionary<int, Func<GridControl, LayoutUpgradeEventArgs, bool>> _upgradeActions = new();

        public DxGridControlMigrator(ViewBaseWpf view, GridControl grid)
        {
            _view = view;
            _grid = grid;
            DXSerializer.AddLayoutUpgradeHandler(grid, OnLayoutUpgrade);
        }

        /// <summary>
        /// Registers the action bringing a layout to the given version, which becomes the version
        /// layouts are saved under when it is the highest.
        /// </summary>
        public void AddUpgradeAction(int version, Func<GridControl, LayoutUpgradeEventArgs, bool> action)
        {
            _upgradeActions[version] = action;
            DXSerializer.SetLayoutVersion(_grid, _upgradeActions.Keys.Max().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Drops the actions and the grid's upgrade handler (when the view closes).
        /// </summary>
        public void RemoveUpgradeActions()
        {
            _upgradeActions.Clear();
            DXSerializer.RemoveLayoutUpgradeHandler(_grid, OnLayoutUpgrade);
        }

        public void RestoreLayoutFromByteArray(byte[] layout)
        {
            if (layout == null || layout.Length == 0)
                return;
            using var stream = new MemoryStream(layout);
            _grid.RestoreLayoutFromStream(stream);
        }

        public byte[] StoreLayoutToByteArray()
        {
            using var stream = new MemoryStream();
            _grid.SaveLayoutToStream(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Raised by the grid while restoring a layout saved under another version; a layout
        /// without a version counts as version 0.
        /// </summary>
        private void OnLayoutUpgrade(object sender, LayoutUpgradeEventArgs e)
        {
            int.TryParse(e.PreviousVersion, NumberStyles.Integer, CultureInfo.InvariantCulture, out var previous);
            foreach (var action in _upgradeActions.Where(a => a.Key > previous).ToList())
            {
                if (!action.Value(_grid, e))
                    _view?.Presenter?.Logger.Warn($"Grid layout upgrade to version {action.Key} not applied ({_view.ViewName}).");
            }
        }
    }
}
