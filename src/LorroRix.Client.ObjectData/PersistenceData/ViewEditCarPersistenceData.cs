/*
 * Stores a data grid layout as raw bytes, along with two column widths. Clone copies the widths
 * and a fresh copy of the byte array only when a layout is present.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class ViewEditCarPersistenceData : AtomPersistenceData
{

    #region private members

    byte[] _dataGridLayout;
    double _gridControlColWidth;
    double _propGridColWidth;
    #endregion

    #region constructors

    public ViewEditCarPersistenceData() : base()
    {
    }

    #endregion

    #region Properties

    public byte[] DataGridLayout
    {
        get { return _dataGridLayout; }
        set { _dataGridLayout = value; }
    }

    public double GridControlColWidth
    {
        get { return _gridControlColWidth; }
        set { _gridControlColWidth = value; }
    }

    public double PropGridColWidth
    {
        get { return _propGridColWidth; }
        set { _propGridColWidth = value; }
    }

    #endregion

    #region Public methods

    #region AtomPersistenceData Members

    public override object Clone()
    {
        ViewEditCarPersistenceData d = new ViewEditCarPersistenceData();

        // With a null layout, the clone keeps its default widths. For example, a source with no
        // layout and a GridControlColWidth of 150 yields a clone whose width is 0.
        if (_dataGridLayout != null)
        {
            d._gridControlColWidth = this._gridControlColWidth;
            d._propGridColWidth = this._propGridColWidth;
            // A new array of the same length is filled by Array.Copy, so changing bytes in one
            // instance leaves the other untouched.
            d._dataGridLayout = new byte[this._dataGridLayout.Length];
            Array.Copy(this._dataGridLayout, d._dataGridLayout, this._dataGridLayout.Length);
        }
        else { d._dataGridLayout = null; }

        return d;
    }
    #endregion

    #endregion

}
