/*
 * Buffers timing-feed objects that cannot be processed yet. Classifications, pit-outs, speeds and
 * intermediate times are grouped per competitor under the competitor ID as decimal text;
 * intermediate times waiting for a sector are grouped under their int Id; objects waiting for a
 * session start sit in one list. Add methods append in arrival order and skip null or non-positive
 * IDs, while Get methods hand back a whole group and remove it, returning null when nothing is
 * held, so each buffered object comes out at most once.
 */
using System.Collections.Generic;
using System.Linq;
using LorroRix.DataStream.Impl.TslTiming.DataModel;


namespace LorroRix.DataStream.Impl.TslTiming
{
    public class TslTimingTemporyFifo
    {
        #region Member

        /// <summary>
        /// Keys are ID.ToString(), so 42 is stored as "42"; lookups must pass that same text, as
        /// "042" finds nothing.
        /// </summary>
        Dictionary<string, List<Classification>> _updateResultFifo;
        Dictionary<string, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed>> _intermediatesSpeedFifo;
        Dictionary<string, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>> _intermediatesTimesFifo;
        /// <summary>
        /// Keyed by the IntermediatesTimes Id, not by competitor.
        /// </summary>
        Dictionary<int, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>> _missingSectorFifo;
        Dictionary<string, List<CompetitorPitOut>> _competitorPitOutFifo;
        /// <summary>
        /// Holds any object type; the replayer reads each back as ITimeObject.
        /// </summary>
        List<object> _missingActualStartFifo;

        #endregion

        #region Constructor

        public TslTimingTemporyFifo()
        {
            _updateResultFifo = new Dictionary<string, List<Classification>>();
            _competitorPitOutFifo = new Dictionary<string, List<CompetitorPitOut>>();
            _intermediatesSpeedFifo = new Dictionary<string, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed>>();
            _intermediatesTimesFifo = new Dictionary<string, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>>();
            _missingSectorFifo = new Dictionary<int, List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>>();
            _missingActualStartFifo = new List<object>();
        }

        #endregion

        /// <summary>
        /// Duplicates are kept: a second classification for the same ID is appended after the first
        /// rather than replacing it.
        /// </summary>
        public void AddClassificationFifo(Classification classification)
        {
            if (classification == null || classification.ID <= 0)
                return;

            var key = classification.ID.ToString();
            // The first object for a key creates its list and later ones append, so list order is
            // arrival order.
            if (!_updateResultFifo.ContainsKey(key))
                _updateResultFifo[key] = new List<Classification>() { classification };
            else
                _updateResultFifo[key].Add(classification);
        }

        /// <summary>
        /// Same grouping rules as AddClassificationFifo, applied to pit-out records.
        /// </summary>
        public void AddcompetitorPitOutFifo(CompetitorPitOut competitor)
        {
            if (competitor == null || competitor.CompetitorID <= 0)
                return;

            var key = competitor.CompetitorID.ToString();
            if (!_competitorPitOutFifo.ContainsKey(key))
                _competitorPitOutFifo[key] = new List<CompetitorPitOut>() { competitor };
            else
                _competitorPitOutFifo[key].Add(competitor);
        }

        /// <summary>
        /// Same grouping rules, applied to speed readings.
        /// </summary>
        public void AddIntermediatesSpeedFifo(global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed inter)
        {
            if (inter == null || inter.CompetitorID <= 0)
                return;

            var key = inter.CompetitorID.ToString();
            if (!_intermediatesSpeedFifo.ContainsKey(key))
                _intermediatesSpeedFifo[key] = new List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed>() { inter };
            else
                _intermediatesSpeedFifo[key].Add(inter);
        }

        public void AddIntermediatesTimesFifo(global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes inter)
        {
            if (inter == null || inter.CompetitorID <= 0)
                return;

            var key = inter.CompetitorID.ToString();
            if (!_intermediatesTimesFifo.ContainsKey(key))
                _intermediatesTimesFifo[key] = new List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>() { inter };
            else
                _intermediatesTimesFifo[key].Add(inter);
        }

        /// <summary>
        /// Needs both a positive CompetitorID and a positive Id; an entry with Id 0 is dropped even
        /// for a valid competitor.
        /// </summary>
        public void AddMissingSector(global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes obj)
        {
            if (obj == null || obj.CompetitorID <= 0 || obj.Id <= 0)
                return;

            var key = obj.Id;
            if (!_missingSectorFifo.ContainsKey(key))
                _missingSectorFifo[key] = new List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>() { obj };
            else
                _missingSectorFifo[key].Add(obj);
        }

        /// <summary>
        /// Accepts any non-null object with no type check; arrival order is kept for
        /// GetMissingActualStartObjects.
        /// </summary>
        public void AddMissingActualStartObject(object obj)
        {
            if (obj == null)
                return;

            _missingActualStartFifo.Add(obj);
        }

        /// <summary>
        /// Drains the group: the first call returns the stored list and removes its key, and a
        /// second call returns null until new adds arrive. Null also comes back for an empty or
        /// unknown ID, so callers must check before iterating.
        /// </summary>
        public IEnumerable<Classification> GetClassifications(string competitorId)
        {
            if (string.IsNullOrEmpty(competitorId))
                return null;

            List<Classification> tmpClassification = null;
            if (_updateResultFifo.TryGetValue(competitorId, out tmpClassification))
                _updateResultFifo.Remove(competitorId);

            return tmpClassification;
        }

        /// <summary>
        /// Same draining behaviour as GetClassifications.
        /// </summary>
        public IEnumerable<CompetitorPitOut> GetCompetitorPitOuts(string competitorId)
        {
            if (string.IsNullOrEmpty(competitorId))
                return null;

            List<CompetitorPitOut> tmpCompetitorPitOut = null;
            if (_competitorPitOutFifo.TryGetValue(competitorId, out tmpCompetitorPitOut))
                _competitorPitOutFifo.Remove(competitorId);

            return tmpCompetitorPitOut;
        }

        public IEnumerable<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed> GetIntermediatesSpeeds(string competitorId)
        {
            if (string.IsNullOrEmpty(competitorId))
                return null;

            List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed> tmpSpeed = null;
            if (_intermediatesSpeedFifo.TryGetValue(competitorId, out tmpSpeed))
                _intermediatesSpeedFifo.Remove(competitorId);

            return tmpSpeed;
        }

        public IEnumerable<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes> GetIntermediatesTimes(string competitorId)
        {
            if (string.IsNullOrEmpty(competitorId))
                return null;

            List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes> tmpTimes = null;
            if (_intermediatesTimesFifo.TryGetValue(competitorId, out tmpTimes))
                _intermediatesTimesFifo.Remove(competitorId);

            return tmpTimes;
        }

        /// <summary>
        /// Drains by sector Id; zero or negative ids return null without a lookup.
        /// </summary>
        public IEnumerable<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes> GetMissingSectors(int sectorId)
        {
            if (sectorId <= 0)
                return null;

            List<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes> tmpTimes = null;
            if (_missingSectorFifo.TryGetValue(sectorId, out tmpTimes))
                _missingSectorFifo.Remove(sectorId);

            return tmpTimes;
        }

        /// <summary>
        /// Copies to an array before clearing, so the result survives the clear; with three objects
        /// held it returns three, and the next call returns an empty array, never null.
        /// </summary>
        public IEnumerable<object> GetMissingActualStartObjects()
        {
            var res = _missingActualStartFifo.ToArray();
            _missingActualStartFifo.Clear();
            return res;
        }
    }
}
