/*
 * Stores which custom view and which car number were selected, plus the lap history follow switch.
 * It clones them by copying the three fields into a new instance.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class ViewCustomViewPersistenceData : AtomPersistenceData
{

    #region private members

    long _selectedCustomViewId;
    /// <summary>
    /// Null means no car number has been stored. The explicit null and false initializers match the
    /// field defaults.
    /// </summary>
    string _selectedCarNumber = null;
    bool _followLapHistorySelection = false;

    #endregion

    #region constructors

    public ViewCustomViewPersistenceData() : base()
    {
    }

    #endregion

    #region Properties

    public long SelectedCustomViewId
    {
        get { return _selectedCustomViewId; }
        set { _selectedCustomViewId = value; }
    }

    public string SelectedCarNumber
    {
        get { return _selectedCarNumber; }
        set { _selectedCarNumber = value; }
    }

    /// <summary>
    /// Indicates if the details values should be refreshed to display the selected
    /// value in the lap history
    /// </summary>
    public bool FollowLapHistorySelection
    {
        get { return _followLapHistorySelection; }
        set { _followLapHistorySelection = value; }
    }
    #endregion

    #region Public methods

    #region AtomPersistenceData Members

    /// <summary>
    /// The car number string is shared rather than copied, which still leaves the clone independent
    /// because strings cannot be modified.
    /// </summary>
    public override object Clone()
    {
        return new ViewCustomViewPersistenceData()
        {
            _selectedCustomViewId = _selectedCustomViewId,
            _selectedCarNumber = _selectedCarNumber,
            _followLapHistorySelection = _followLapHistorySelection,
        };
    }
    #endregion

    #endregion
}
