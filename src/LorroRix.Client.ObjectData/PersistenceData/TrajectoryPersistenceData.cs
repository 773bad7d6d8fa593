/*
 * Stores display options for a trajectory view: map and track visibility, automatic centering and
 * rotation angle. Clone copies all four fields into a new instance.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class TrajectoryPersistenceData : AtomPersistenceData
{
    private bool _showImageMap;
    /// <summary>
    /// This flag and _autoCenter both start true, so a fresh instance shows the track and centers
    /// automatically until a stored value says otherwise.
    /// </summary>
    private bool _showTrack = true;
    private bool _autoCenter = true;
    private double _rotationAngle;

    public TrajectoryPersistenceData()
    {
    }

    public bool ShowImageMap
    {
        get { return _showImageMap; }
        set { _showImageMap = value; }
    }

    public bool ShowTrack
    {
        get { return _showTrack; }
        set { _showTrack = value; }
    }

    public bool AutoCenter
    {
        get { return _autoCenter; }
        set { _autoCenter = value; }
    }

    public double RotationAngle
    {
        get { return _rotationAngle; }
        set { _rotationAngle = value; }
    }

    #region AtomPersistenceData Members

    public override object Clone()
    {
        return new TrajectoryPersistenceData()
        {
            _showImageMap = _showImageMap,
            _showTrack = _showTrack,
            _autoCenter = _autoCenter,
            _rotationAngle = _rotationAngle,
        };
    }

    #endregion
}
