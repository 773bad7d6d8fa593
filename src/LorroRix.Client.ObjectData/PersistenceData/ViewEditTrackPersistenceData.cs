/*
 * Stores the state of a track editing view: a grid layout as bytes, two column widths, two row
 * heights, map and track visibility, and a rotation angle. Clone copies every other field only
 * when a layout is present, so a layout-less source clones to the constructor defaults.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class ViewEditTrackPersistenceData : AtomPersistenceData
{

    #region private members

    byte[] _dataGridLayout;
    double _gridControlColWidth;
    double _propGridColWidth;
    /// <summary>
    /// Both row heights and the rotation angle start at 0, and the image map starts at false. These
    /// are the values a clone keeps when no layout is stored.
    /// </summary>
    private double _trackRowUpHeight = 0;
    private double _trackRowDownHeight = 0;
    private bool _showImageMap = false;
    private double _rotationAngle = 0;
    /// <summary>
    /// Starts true, unlike the image map flag, so a clone of a layout-less source always shows the
    /// track.
    /// </summary>
    private bool _showTrack = true;

    #endregion

    #region constructors

    public ViewEditTrackPersistenceData()
        : base()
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

    public double TrackRowUpHeight
    {
        get
        {
            return _trackRowUpHeight;
        }
        set
        {
            _trackRowUpHeight = value;
        }
    }

    public double TrackRowDownHeight
    {
        get
        {
            return _trackRowDownHeight;
        }
        set
        {
            _trackRowDownHeight = value;
        }
    }

    public bool ShowImageMap
    {
        get
        {
            return _showImageMap;
        }
        set
        {
            _showImageMap = value;
        }
    }

    /// <summary>
    /// Show the predefined track or not
    /// </summary>
    public bool ShowTrack
    {
        get
        {
            return _showTrack;
        }
        set
        {
            _showTrack = value;
        }
    }

    public double RotationAngle
    {
        get
        {
            return _rotationAngle;
        }
        set
        {
            _rotationAngle = value;
        }
    }
    #endregion

    #region Public methods

    #region AtomPersistenceData Members

    public override object Clone()
    {
        ViewEditTrackPersistenceData d = new ViewEditTrackPersistenceData();

        // Every field copy sits inside this branch. A source with ShowTrack false, RotationAngle
        // 90 and a null layout clones to ShowTrack true and RotationAngle 0.
        if (_dataGridLayout != null)
        {
            d._rotationAngle = this._rotationAngle;
            d._showTrack = this._showTrack;
            d._showImageMap = this._showImageMap;
            d._gridControlColWidth = this._gridControlColWidth;
            d._propGridColWidth = this._propGridColWidth;
            d._trackRowUpHeight = this._trackRowUpHeight;
            d._trackRowDownHeight = this._trackRowDownHeight;
            // The layout bytes go into a new array of equal length, so the clone owns a separate
            // buffer.
            d._dataGridLayout = new byte[this._dataGridLayout.Length];
            Array.Copy(this._dataGridLayout, d._dataGridLayout, this._dataGridLayout.Length);
        }
        else { d._dataGridLayout = null; }

        return d;
    }
    #endregion

    #endregion

}
