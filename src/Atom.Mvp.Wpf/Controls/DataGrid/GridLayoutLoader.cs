using System.IO;
using DevExpress.Xpf.Grid;

namespace Atom.Mvp.Wpf.Controls.DataGrid
{
    /// <summary>
    /// Keeps the layout a grid has when the loader is built (all columns, as designed) so that a
    /// saved layout can be applied and the grid brought back to its default.
    /// </summary>
    public class GridLayoutLoader
    {
        private readonly GridControl _grid;

        public GridLayoutLoader(GridControl grid)
        {
            _grid = grid;
            using var stream = new MemoryStream();
            grid.SaveLayoutToStream(stream);
            DefaultLayout = stream.ToArray();
        }

        /// <summary>
        /// The layout of the grid as designed.
        /// </summary>
        public byte[] DefaultLayout { get; }

        /// <summary>
        /// Applies a saved layout; null or empty applies the default layout.
        /// </summary>
        public void ApplyLayout(byte[] layout)
        {
            if (layout == null || layout.Length == 0)
                layout = DefaultLayout;
            using var stream = new MemoryStream(layout);
            _grid.RestoreLayoutFromStream(stream);
        }
    }
}
