/*
 * Holds one calculation result: completed, extrapolation-input and extrapolated laps, lap, inter,
 * extra-section, loop and in/out time results, rank and category rank, best speeds, per-key rank
 * laps, stints, per-driver results and the final race order. Every public setter refuses edits
 * once the object is read-only and then raises a property change. Clone, CreateReadOnlyCopy and
 * CreateWritableCopy each rebuild every collection and copy each child object through that child's
 * own matching method. SetReadOnly and SetWritable pass the caller down to every non-null child,
 * so the whole tree changes state together.
 */
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.Calculation;

public class CalculationResult : ReadOnlyViewModelBase
{
    public const long OverallCalulcationCarId = long.MinValue;
    private IEnumerable<LapCompleted> _lapsCompleted;
    private IEnumerable<LapCompleted> _lapCompletedForExtrapolation;
    private IEnumerable<LapExtrapolated> _lapsExtrapolated;
    private LaptimeResult _laptimeResult;
    private InterTimeResult _interTimeResult;
    /// <summary>
    /// Same type as _interTimeResult but a separate slot; every copy and lock method handles it on
    /// its own.
    /// </summary>
    private InterTimeResult _xtraSectionTimeResult;
    private LoopTimeResult _loopTimeResult;
    private InOutResult _inOutResult;
    private RankResult _rankResult;
    /// <summary>
    /// Keyed by SpeedType. A key that is absent, or a null dictionary, reads as 0 through
    /// GetBestCarSpeedValue.
    /// </summary>
    private Dictionary<SpeedType, SpeedAc> _bestSpeedsResult;
    /// <summary>
    /// Each int key maps to a list of RankLapResult. CreateReadOnlyCopy, CreateWritableCopy,
    /// SetReadOnly and SetWritable keep or skip a null list under a key instead of walking it.
    /// </summary>
    private Dictionary<int, List<RankLapResult>> _rankResults;
    private List<StintResult> _stintResults;
    /// <summary>
    /// Keyed by a long id. The copy methods write entries with the indexer rather than Add.
    /// </summary>
    private Dictionary<long, DriverResult> _driverResults;
    private List<KeyValuePair<int, long>> _endRaceRank; //Position, Id
    private long _carId;
    private RankResult _rankCategoryResult;

    public CalculationResult()
    {
        // Every copy method starts from this constructor, so each copy gets this same
        // _usePropertyChanged setting.
        _usePropertyChanged = false;
    }

    public long CarId
    {
        get => _carId;
        set
        {
            // All setters share this guard: on a read-only instance the exception from
            // GetNoEditableException is thrown before the field changes, so no change notification
            // is raised.
            if (IsReadOnly)
                throw GetNoEditableException();
            _carId = value;
            OnPropertyChanged(nameof(CarId));
        }
    }

    public IEnumerable<LapCompleted> LapsCompleted
    {
        get => _lapsCompleted;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _lapsCompleted = value;
            OnPropertyChanged(nameof(LapsCompleted));
        }
    }

    public IEnumerable<LapCompleted> LapsCompletedForExtrapolation
    {
        get => _lapCompletedForExtrapolation;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _lapCompletedForExtrapolation = value;
            OnPropertyChanged(nameof(LapsCompletedForExtrapolation));
        }
    }


    public IEnumerable<LapExtrapolated> LapsExtrapolated
    {
        get => _lapsExtrapolated;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _lapsExtrapolated = value;
            OnPropertyChanged(nameof(LapsExtrapolated));
        }
    }

    public LaptimeResult LaptimeResult
    {
        get => _laptimeResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _laptimeResult = value;
            OnPropertyChanged(nameof(LaptimeResult));
        }
    }

    public InterTimeResult InterTimeResult
    {
        get => _interTimeResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _interTimeResult = value;
            OnPropertyChanged(nameof(InterTimeResult));
        }
    }

    public LoopTimeResult LoopTimeResult
    {
        get => _loopTimeResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _loopTimeResult = value;
            OnPropertyChanged(nameof(LoopTimeResult));
        }
    }

    public InterTimeResult XtraSectionTimeResult
    {
        get => _xtraSectionTimeResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _xtraSectionTimeResult = value;
            OnPropertyChanged(nameof(XtraSectionTimeResult));
        }
    }

    public InOutResult InOutResult
    {
        get => _inOutResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _inOutResult = value;
            OnPropertyChanged(nameof(InOutResult));
        }
    }

    public RankResult RankResult
    {
        get => _rankResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _rankResult = value;
            OnPropertyChanged(nameof(RankResult));
        }
    }

    public Dictionary<SpeedType, SpeedAc> BestSpeedsResult
    {
        get => _bestSpeedsResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _bestSpeedsResult = value;
            OnPropertyChanged(nameof(BestSpeedsResult));
        }
    }

    public Dictionary<int, List<RankLapResult>> RankResults
    {
        get => _rankResults;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _rankResults = value;
            OnPropertyChanged(nameof(RankResults));
        }
    }

    public List<StintResult> StintResults
    {
        get => _stintResults;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _stintResults = value;
            OnPropertyChanged(nameof(StintResults));
        }
    }

    public Dictionary<long, DriverResult> DriverResults
    {
        get => _driverResults;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _driverResults = value;
            OnPropertyChanged(nameof(DriverResults));
        }
    }

    public IEnumerable<KeyValuePair<int, long>> EndRaceRank //Position, Id
    {
        // A read-only instance hands out a ReadOnlyCollection wrapper, so a caller cannot cast the
        // result back to List and change the order. A writable instance returns its own list, and
        // edits to it change this object directly.
        get => IsReadOnly ? _endRaceRank?.AsReadOnly() : _endRaceRank;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            // Assigning null clears the order. Any other sequence is copied pair by pair below.
            if (value is null)
            {
                _endRaceRank = null;
            }
            else
            {
                // Copying into a new list means later changes to the caller's sequence do not
                // reach this object. It also lets the getter rely on the field being a List for
                // AsReadOnly.
                var list = new List<KeyValuePair<int, long>>();
                foreach (var pair in value)
                    list.Add(new KeyValuePair<int, long>(pair.Key, pair.Value));
                _endRaceRank = list;
            }

            OnPropertyChanged(nameof(EndRaceRank));
        }
    }

    public RankResult RankCategoryResult
    {
        get => _rankCategoryResult;
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();
            _rankCategoryResult = value;
            OnPropertyChanged(nameof(RankCategoryResult));
        }
    }

    /// <summary>
    /// Returns 0 both when BestSpeedsResult is null and when it has no entry for st. A stored speed
    /// of 0 and a missing speed therefore look the same to callers.
    /// </summary>
    public float GetBestCarSpeedValue(SpeedType st)
    {
        float speed = 0;
        // TryGetValue avoids a KeyNotFoundException for speed types that were never measured.
        if (BestSpeedsResult != null &&
            BestSpeedsResult.TryGetValue(st, out var bestSpeed))
            speed = bestSpeed.SpeedAcInfo;
        return speed;
    }

    /// <summary>
    /// Fixed 10-slot layout: index 0 is VMax, 1 to 5 are V1 to V5, and 6 to 9 are StartLine1 to
    /// StartLine4. For example, if BestSpeedsResult holds only VMax = 250, the array is 250
    /// followed by nine zeros.
    /// </summary>
    public float[] GetBestCarSpeedArray()
    {
        return
        [
            GetBestCarSpeedValue(SpeedType.VMax), GetBestCarSpeedValue(SpeedType.V1), GetBestCarSpeedValue(SpeedType.V2), GetBestCarSpeedValue(SpeedType.V3),
            GetBestCarSpeedValue(SpeedType.V4), GetBestCarSpeedValue(SpeedType.V5), GetBestCarSpeedValue(SpeedType.StartLine1), GetBestCarSpeedValue(SpeedType.StartLine2),
            GetBestCarSpeedValue(SpeedType.StartLine3), GetBestCarSpeedValue(SpeedType.StartLine4)
        ];
    }

    #region ICloneable Members

    /// <summary>
    /// Deep copy written straight to the fields, so it never passes through the guarded setters. It
    /// does not set _isReadOnly itself, so the clone keeps the state a newly built instance has.
    /// </summary>
    public override object Clone()
    {
        var result = new CalculationResult();
        result._carId = _carId;
        // The "as" casts give null if a child's Clone returned a different type, rather than
        // throwing.
        result._laptimeResult = _laptimeResult?.Clone() as LaptimeResult;
        result._interTimeResult = _interTimeResult?.Clone() as InterTimeResult;
        result._loopTimeResult = _loopTimeResult?.Clone() as LoopTimeResult;
        result._inOutResult = _inOutResult?.Clone() as InOutResult;
        result._rankResult = _rankResult?.Clone() as RankResult;
        result._xtraSectionTimeResult = _xtraSectionTimeResult?.Clone() as InterTimeResult;
        // Each lap is cloned into a new List. The copy is a materialised list even if the source
        // was a lazy sequence.
        if (_lapsCompleted is not null)
        {
            var lst = new List<LapCompleted>();
            foreach (var lpt in _lapsCompleted)
                lst.Add(lpt.Clone() as LapCompleted);
            result._lapsCompleted = lst;
        }
        else
            result._lapsCompleted = null;

        if (_lapCompletedForExtrapolation is not null)
        {
            var lst = new List<LapCompleted>();
            foreach (var lpt in _lapCompletedForExtrapolation)
                lst.Add(lpt.Clone() as LapCompleted);
            result._lapCompletedForExtrapolation = lst;
        }
        else
            result._lapCompletedForExtrapolation = null;

        if (_lapsExtrapolated is not null)
        {
            var lst = new List<LapExtrapolated>();
            foreach (var lpt in _lapsExtrapolated)
                lst.Add(lpt.Clone() as LapExtrapolated);
            result._lapsExtrapolated = lst;
        }
        else
            result._lapsExtrapolated = null;

        // Both the dictionary and each SpeedAc value are new. Keys are enum values and are reused
        // as they are.
        if (_bestSpeedsResult is not null)
        {
            var dic = new Dictionary<SpeedType, SpeedAc>();
            foreach (var keyVal in _bestSpeedsResult)
                dic.Add(keyVal.Key, (SpeedAc)keyVal.Value.Clone());
            result._bestSpeedsResult = dic;
        }
        else
            result._bestSpeedsResult = null;

        // Both levels are rebuilt: a new dictionary, and for each key a new list of cloned
        // RankLapResult entries.
        if (_rankResults is not null)
        {
            var dic = new Dictionary<int, List<RankLapResult>>();
            foreach (var keyVal in _rankResults)
            {
                var ls = new List<RankLapResult>();
                foreach (var sr in keyVal.Value)
                    ls.Add((RankLapResult)sr.Clone());
                dic.Add(keyVal.Key, ls);
            }

            result._rankResults = dic;
        }
        else
            result._rankResults = null;

        // There is no else branch here; the clone's field keeps its default when the source has no
        // stints.
        if (_stintResults is not null)
        {
            var ls = new List<StintResult>();
            foreach (var sr in _stintResults)
            {
                var sresult = sr.Clone() as StintResult;
                ls.Add(sresult);
            }

            result._stintResults = ls;
        }

        // The indexer assignment means the new dictionary ends up with the same keys as the
        // source, each holding a cloned DriverResult.
        if (_driverResults is not null)
        {
            var dic = new Dictionary<long, DriverResult>();
            foreach (var keyVal in _driverResults)
            {
                var drresult = keyVal.Value.Clone() as DriverResult;
                dic[keyVal.Key] = drresult;
            }

            result._driverResults = dic;
        }

        // KeyValuePair<int,long> is a value type, so rebuilding the list gives a copy that is
        // fully independent of this object.
        if (_endRaceRank is not null)
        {
            var list = new List<KeyValuePair<int, long>>();
            foreach (var pair in _endRaceRank)
                list.Add(new KeyValuePair<int, long>(pair.Key, pair.Value));
            result._endRaceRank = list;
        }

        result._rankCategoryResult = _rankCategoryResult?.Clone() as RankResult;
        return result;
    }

    #endregion

    #region ICopyable Members

    /// <summary>
    /// Builds a copy while it is still writable, so the guarded setters can be used, and turns it
    /// read-only only at the end. The children are copied through their own CreateReadOnlyCopy.
    /// </summary>
    public override object CreateReadOnlyCopy()
    {
        var result = new CalculationResult();
        // CarId is copied first. Every later block only runs when the matching source value is
        // non-null, so null slots stay null in the copy.
        result.CarId = _carId;
        if (LaptimeResult is not null)
            result.LaptimeResult = LaptimeResult.CreateReadOnlyCopy() as LaptimeResult;
        if (InterTimeResult is not null)
            result.InterTimeResult = InterTimeResult.CreateReadOnlyCopy() as InterTimeResult;

        if (XtraSectionTimeResult is not null)
            result.XtraSectionTimeResult = XtraSectionTimeResult.CreateReadOnlyCopy() as InterTimeResult;

        if (LoopTimeResult is not null)
            result.LoopTimeResult = LoopTimeResult.CreateReadOnlyCopy() as LoopTimeResult;

        if (InOutResult is not null)
            result.InOutResult = InOutResult.CreateReadOnlyCopy() as InOutResult;

        if (RankResult is not null)
            result.RankResult = RankResult.CreateReadOnlyCopy() as RankResult;

        if (LapsCompleted is not null)
        {
            // Count() presizes the list. It enumerates once before the copy loop when the sequence
            // is not already a collection.
            var lst = new List<LapCompleted>(LapsCompleted.Count());
            foreach (var lpt in LapsCompleted)
                lst.Add(lpt.CreateReadOnlyCopy() as LapCompleted);
            result.LapsCompleted = lst;
        }

        if (LapsCompletedForExtrapolation is not null)
        {
            var lst = new List<LapCompleted>(LapsCompletedForExtrapolation.Count());
            foreach (var lpt in LapsCompletedForExtrapolation)
                lst.Add(lpt.CreateReadOnlyCopy() as LapCompleted);
            result.LapsCompletedForExtrapolation = lst;
        }

        if (LapsExtrapolated is not null)
        {
            var lst = new List<LapExtrapolated>(LapsExtrapolated.Count());
            foreach (var lpt in LapsExtrapolated)
                lst.Add(lpt.CreateReadOnlyCopy() as LapExtrapolated);
            result.LapsExtrapolated = lst;
        }

        if (BestSpeedsResult is not null)
        {
            var dic = new Dictionary<SpeedType, SpeedAc>(BestSpeedsResult.Count());
            foreach (var keyVal in BestSpeedsResult)
                dic.Add(keyVal.Key, keyVal.Value?.CreateReadOnlyCopy() as SpeedAc);
            result.BestSpeedsResult = dic;
        }

        if (RankResults is not null)
        {
            var dic = new Dictionary<int, List<RankLapResult>>(RankResults.Count());
            foreach (var keyVal in RankResults)
            {
                // A null list under a key is kept as null, so the copy has the same key set as the
                // source.
                List<RankLapResult> ls = null;
                if (keyVal.Value is not null)
                {
                    ls = new List<RankLapResult>(keyVal.Value.Count);
                    foreach (var sr in keyVal.Value)
                        ls.Add(sr.CreateReadOnlyCopy() as RankLapResult);
                }

                dic.Add(keyVal.Key, ls);
            }

            result.RankResults = dic;
        }

        if (StintResults is not null)
        {
            var ls = new List<StintResult>(StintResults.Count());
            foreach (var sr in StintResults)
                ls.Add(sr?.CreateReadOnlyCopy() as StintResult);
            result.StintResults = ls;
        }

        // Assigned to the field rather than through DriverResults, so this step does not raise a
        // change notification on the copy.
        if (_driverResults is not null)
        {
            var dic = new Dictionary<long, DriverResult>(_driverResults.Count);
            foreach (var keyVal in _driverResults)
            {
                var drresult = keyVal.Value.CreateReadOnlyCopy() as DriverResult;
                dic[keyVal.Key] = drresult;
            }

            result._driverResults = dic;
        }

        // Written to the field as a plain List. Once the flag below is set, the EndRaceRank getter
        // wraps it as read-only.
        if (_endRaceRank is not null)
        {
            var list = new List<KeyValuePair<int, long>>();
            foreach (var pair in _endRaceRank)
                list.Add(new KeyValuePair<int, long>(pair.Key, pair.Value));
            result._endRaceRank = list;
        }

        if (RankCategoryResult is not null)
            result.RankCategoryResult = RankCategoryResult.CreateReadOnlyCopy() as RankResult;
        // Must stay last: every setter above throws once _isReadOnly is true. It is set directly
        // because the copy was built without a SetReadOnly caller.
        result._isReadOnly = true;
        return result;
    }

    /// <summary>
    /// Mirror of CreateReadOnlyCopy that asks every child for a writable copy. Elements are copied
    /// with null-conditional calls, so null entries stay null.
    /// </summary>
    public override T CreateWritableCopy<T>()
    {
        var result = new CalculationResult();
        // Set before any setter runs so the guard in each setter lets the copy be filled.
        result._isReadOnly = false;
        result.CarId = _carId;
        if (LaptimeResult is not null)
            result.LaptimeResult = LaptimeResult.CreateWritableCopy<LaptimeResult>();
        if (InterTimeResult is not null)
            result.InterTimeResult = InterTimeResult.CreateWritableCopy<InterTimeResult>();

        if (XtraSectionTimeResult is not null)
            result.XtraSectionTimeResult = XtraSectionTimeResult.CreateWritableCopy<InterTimeResult>();

        if (LoopTimeResult is not null)
            result.LoopTimeResult = LoopTimeResult.CreateWritableCopy<LoopTimeResult>();

        if (InOutResult is not null)
            result.InOutResult = InOutResult.CreateWritableCopy<InOutResult>();

        if (RankResult is not null)
            result.RankResult = RankResult.CreateWritableCopy<RankResult>();

        if (LapsCompleted is not null)
        {
            var lst = new List<LapCompleted>(LapsCompleted.Count());
            foreach (var lpt in LapsCompleted)
                lst.Add(lpt?.CreateWritableCopy<LapCompleted>());
            result.LapsCompleted = lst;
        }

        if (LapsCompletedForExtrapolation is not null)
        {
            var lst = new List<LapCompleted>(LapsCompletedForExtrapolation.Count());
            foreach (var lpt in LapsCompletedForExtrapolation)
                lst.Add(lpt?.CreateWritableCopy<LapCompleted>());
            result.LapsCompletedForExtrapolation = lst;
        }

        if (LapsExtrapolated is not null)
        {
            var lst = new List<LapExtrapolated>(LapsExtrapolated.Count());
            foreach (var lpt in LapsExtrapolated)
                lst.Add(lpt?.CreateWritableCopy<LapExtrapolated>());
            result.LapsExtrapolated = lst;
        }

        if (BestSpeedsResult is not null)
        {
            var dic = new Dictionary<SpeedType, SpeedAc>(BestSpeedsResult.Count());
            foreach (var keyVal in BestSpeedsResult)
                dic.Add(keyVal.Key, keyVal.Value?.CreateWritableCopy<SpeedAc>());
            result.BestSpeedsResult = dic;
        }

        if (RankResults is not null)
        {
            var dic = new Dictionary<int, List<RankLapResult>>(RankResults.Count());
            foreach (var keyVal in RankResults)
            {
                List<RankLapResult> ls = null;
                if (keyVal.Value is not null)
                {
                    ls = new List<RankLapResult>(keyVal.Value.Count);
                    foreach (var sr in keyVal.Value)
                        ls.Add(sr?.CreateWritableCopy<RankLapResult>());
                }

                dic.Add(keyVal.Key, ls);
            }

            result.RankResults = dic;
        }

        if (StintResults is not null)
        {
            var ls = new List<StintResult>(StintResults.Count());
            foreach (var sr in StintResults)
                ls.Add(sr?.CreateWritableCopy<StintResult>());
            result.StintResults = ls;
        }

        if (_driverResults is not null)
        {
            var dic = new Dictionary<long, DriverResult>(_driverResults.Count);
            foreach (var keyVal in _driverResults)
            {
                var drresult = keyVal.Value.CreateWritableCopy<DriverResult>();
                dic[keyVal.Key] = drresult;
            }

            result._driverResults = dic;
        }

        // Reads through the getter, which may return a ReadOnlyCollection if this instance is
        // read-only. The new List and the setter's own copy give the result a separate, editable
        // list either way.
        if (EndRaceRank is not null)
            result.EndRaceRank = new List<KeyValuePair<int, long>>(EndRaceRank);

        if (RankCategoryResult is not null)
            result.RankCategoryResult = RankCategoryResult.CreateWritableCopy<RankResult>();
        // The "as T" cast returns null if T is not CalculationResult or one of its base types.
        return result as T;
    }

    /// <summary>
    /// Gives the caller an editable copy of RankResult alone, without making this whole result
    /// writable. Returns null when no rank result is set.
    /// </summary>
    public RankResult CreateWritableRankResultCopy()
    {
        if (_rankResult is not null)
            return _rankResult.CreateWritableCopy<RankResult>();
        return null;
    }

    /// <summary>
    /// Same as CreateWritableRankResultCopy, but for the category ranking.
    /// </summary>
    public RankResult CreateWritableRankCategoryResultCopy()
    {
        if (_rankCategoryResult is not null)
            return _rankCategoryResult.CreateWritableCopy<RankResult>();
        return null;
    }

    #endregion

    #region IReadOnlyObject Members

    /// <summary>
    /// The base call runs first, so this object is locked before its children. Each non-null child
    /// then gets the same caller.
    /// </summary>
    public override void SetReadOnly(IReadOnlyDataManager caller)
    {
        base.SetReadOnly(caller);
        if (LaptimeResult is not null)
            LaptimeResult.SetReadOnly(caller);
        if (InterTimeResult is not null)
            InterTimeResult.SetReadOnly(caller);

        if (XtraSectionTimeResult is not null)
            XtraSectionTimeResult.SetReadOnly(caller);

        if (LoopTimeResult is not null)
            LoopTimeResult.SetReadOnly(caller);

        if (InOutResult is not null)
            InOutResult.SetReadOnly(caller);

        if (RankResult is not null)
            RankResult.SetReadOnly(caller);

        // Null laps, speeds, stints and driver results inside the collections are skipped by the
        // null-conditional calls rather than throwing.
        if (LapsCompleted is not null)
            foreach (var lap in LapsCompleted)
                lap?.SetReadOnly(caller);
        if (LapsCompletedForExtrapolation is not null)
            foreach (var lap in LapsCompletedForExtrapolation)
                lap?.SetReadOnly(caller);
        if (LapsExtrapolated is not null)
            foreach (var lap in LapsExtrapolated)
                lap?.SetReadOnly(caller);

        if (BestSpeedsResult is not null)
            foreach (var lap in BestSpeedsResult)
                lap.Value?.SetReadOnly(caller);
        // Both the per-key list and each entry in it may be null, and both are skipped.
        if (RankResults is not null)
            foreach (var kv in RankResults)
                if (kv.Value is not null)
                    foreach (var sr in kv.Value)
                        sr?.SetReadOnly(caller);

        if (StintResults is not null)
            foreach (var sr in StintResults)
                sr?.SetReadOnly(caller);

        // EndRaceRank has no child to lock. Its read-only behaviour comes from the getter wrapping
        // the list once IsReadOnly is true.
        if (_driverResults is not null)
            foreach (var drresult in _driverResults.Values)
                drresult?.SetReadOnly(caller);

        if (RankCategoryResult is not null)
            RankCategoryResult.SetReadOnly(caller);
    }

    /// <summary>
    /// Reverse of SetReadOnly: it unlocks this object through the base call, then every non-null
    /// child with the same caller, using the same null checks.
    /// </summary>
    public override void SetWritable(IReadOnlyDataManager caller)
    {
        base.SetWritable(caller);
        if (LaptimeResult is not null)
            LaptimeResult.SetWritable(caller);
        if (InterTimeResult is not null)
            InterTimeResult.SetWritable(caller);

        if (XtraSectionTimeResult is not null)
            XtraSectionTimeResult.SetWritable(caller);

        if (LoopTimeResult is not null)
            LoopTimeResult.SetWritable(caller);

        if (InOutResult is not null)
            InOutResult.SetWritable(caller);

        if (RankResult is not null)
            RankResult.SetWritable(caller);

        if (LapsCompleted is not null)
            foreach (var lap in LapsCompleted)
                lap?.SetWritable(caller);
        if (LapsCompletedForExtrapolation is not null)
            foreach (var lap in LapsCompletedForExtrapolation)
                lap?.SetWritable(caller);
        if (LapsExtrapolated is not null)
            foreach (var lap in LapsExtrapolated)
                lap?.SetWritable(caller);

        if (BestSpeedsResult is not null)
            foreach (var lap in BestSpeedsResult)
                lap.Value?.SetWritable(caller);

        if (RankResults is not null)
            foreach (var kv in RankResults)
                if (kv.Value is not null)
                    foreach (var sr in kv.Value)
                        sr?.SetWritable(caller);

        if (StintResults is not null)
            foreach (var sr in StintResults)
                sr?.SetWritable(caller);

        if (_driverResults is not null)
            foreach (var drresult in _driverResults.Values)
                drresult?.SetWritable(caller);

        if (RankCategoryResult is not null)
            RankCategoryResult.SetWritable(caller);
    }

    #endregion
}
