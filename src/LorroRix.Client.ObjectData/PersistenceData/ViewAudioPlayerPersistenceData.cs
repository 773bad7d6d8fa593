/*
 * Stores audio player view state: the chosen x-axis type, the ids of unmuted streams, a mute-all
 * switch and a solo stream id. Clone builds a new instance field by field and gives it its own
 * list.
 */
using Atom.Core.Persistence;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class ViewAudioPlayerPersistenceData : AtomPersistenceData
{
    #region private members

    private AxisType _selectedXAxisType;
    private List<Guid> _unMutedStreams;
    private bool _isMuteAll;
    /// <summary>
    /// Holds Guid.Empty until a value is assigned.
    /// </summary>
    private Guid _soloStream;

    #endregion

    #region constructors

    public ViewAudioPlayerPersistenceData()
    {
    }

    #endregion

    #region properties

    public AxisType SelectedXAxisType
    {
        get
        {
            return this._selectedXAxisType;
        }
        set
        {
            this._selectedXAxisType = value;
        }
    }

    public List<Guid> UnMutedStreams
    {
        get
        {
            return this._unMutedStreams;
        }
        set
        {
            this._unMutedStreams = value;
        }
    }

    public bool IsMuteAll
    {
        get
        {
            return this._isMuteAll;
        }
        set
        {
            this._isMuteAll = value;
        }
    }

    public Guid SoloStream
    {
        get { return _soloStream; }
        set { _soloStream = value; }
    }

    #endregion

    #region methods

    #region AtomPersistenceData Members

    public override object Clone()
    {
        ViewAudioPlayerPersistenceData d = new ViewAudioPlayerPersistenceData();

        d._selectedXAxisType = this._selectedXAxisType;
        // Copies the list, so the clone's stream ids can change independently. A null source list
        // becomes an empty list, so a clone never has a null UnMutedStreams.
        d._unMutedStreams = this._unMutedStreams != null ? new List<Guid>(this._unMutedStreams) : new List<Guid>();
        d._isMuteAll = this._isMuteAll;
        d._soloStream = this._soloStream;

        return d;
    }

    #endregion

    #endregion
}
