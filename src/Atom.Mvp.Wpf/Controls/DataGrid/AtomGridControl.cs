using DevExpress.Xpf.Grid;

namespace Atom.Mvp.Wpf.Controls.DataGrid
{
    /// <summary>
    /// The data grid of the views; its layout is handled by GridLayoutLoader and DxGridControlMigrator.
    /// </summary>
    public class AtomGridControl : GridControl
    {
    }
}
