/*
 * Persists live gap view settings: a reference car, a manual value range with optional bounds, and
 * filters for watched cars, pass-arounds and ghosts. Clone copies each property into a new
 * instance.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class LiveGapPersitenceData : AtomPersistenceData
    {
        public string RefCarName { get; set; }

        public bool RefCarEnabled {  get; set; }

        public bool RangeManualEnabled { get; set; }

        /// <summary>
        /// Null means no bound is stored; each bound is nullable on its own, whatever
        /// RangeManualEnabled holds.
        /// </summary>
        public double? RangeMin { get; set; }

        public double? RangeMax { get; set; }

        public bool ShowWatchedOnly { get; set; }

        public bool EnablePassAroundFilter { get; set; }

        public bool ShowGhosts { get; set; }


        public override object Clone() => new LiveGapPersitenceData
        {
            RefCarName = RefCarName,
            RefCarEnabled = RefCarEnabled,
            RangeManualEnabled = RangeManualEnabled,
            RangeMin = RangeMin,
            RangeMax = RangeMax,
            ShowWatchedOnly = ShowWatchedOnly,
            EnablePassAroundFilter = EnablePassAroundFilter,
            ShowGhosts = ShowGhosts
        };
    }
}
