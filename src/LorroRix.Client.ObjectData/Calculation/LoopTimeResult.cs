/*
 * Keeps best loop times keyed by TimeType, along with the last loop-time id, and exposes them as
 * fixed 49-slot arrays of milliseconds or TimeSpans. GetBestLoop reads one entry and gives
 * double.MaxValue when there is none; both array methods are built on it. Every setter throws once
 * the base reports read-only. Clone deep-copies the dictionary by cloning each InterTime.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using LorroRix.Client.StaticData; 
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ObjectData.Calculation
{ 
    public class LoopTimeResult : ReadOnlyViewModelBase
    {
        #region Ctor
        public LoopTimeResult()
        {
            // This is the only constructor, so every instance, clones included, has this set to
            // false.
            _usePropertyChanged = false;
        }
        #endregion

        #region Properties
        public long LastLoopTimeId
        {
            get { return _lastLoopTimeId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lastLoopTimeId = value;

                OnPropertyChanged("LastLoopTimeId");
            }
        }

        /// <summary>
        /// The setter stores the given dictionary as is; GetBestLoop and the array methods read it
        /// on each call.
        /// </summary>
        public Dictionary<TimeType, InterTime> BestLoops
        {
            get { return _bestLoopDictionary; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestLoopDictionary = value;

                OnPropertyChanged("BestLoops");
            }
        }
        #endregion
        #region Methods

        public override object Clone()
        {
            // The id is written straight to the field, so the copy skips the read-only check.
            LoopTimeResult loopTimeResult = new LoopTimeResult()
            {
                _lastLoopTimeId = _lastLoopTimeId
            };

            if (_bestLoopDictionary != null)
            {
                // Each InterTime is cloned, so changing a best loop in the copy does not alter the
                // original.
                Dictionary<TimeType, InterTime> d = new Dictionary<TimeType, InterTime>();
                foreach (KeyValuePair<TimeType, InterTime> entry in _bestLoopDictionary)
                    d.Add(entry.Key, (InterTime)entry.Value.Clone());

                loopTimeResult._bestLoopDictionary = d;
            }
            else
                loopTimeResult._bestLoopDictionary = null;

            return loopTimeResult;
        }

        /// <summary>
        /// Get best loop for given loop time type.
        /// </summary>
        /// <param name="interType"></param>
        /// <returns></returns>
        public double GetBestLoop(TimeType interType)
        {
            // Returned when the dictionary is null or has no entry for the type, so callers
            // compare against double.MaxValue to detect an empty slot.
            double bestLoopTime = double.MaxValue;
            if (BestLoops != null && BestLoops.TryGetValue(interType, out InterTime bestSectorInter))
                bestLoopTime = bestSectorInter.IntermediaryTime;

            return bestLoopTime;
        }

        /// <summary>
        /// Get best loop array.
        /// </summary>
        public double[] GetBestLoopArrayAsDouble()
        {
            // Slot i reads TimeType.L1 plus i, which relies on 49 loop types following L1 in
            // consecutive enum order. Unlike the sector arrays, there is no alternate start.
            double[] bestLoopArray = new double[49];

            for (int i = 0; i < bestLoopArray.Length; i++)
            {
                // Update loop table with best loop time
                bestLoopArray[i] = GetBestLoop(TimeType.L1 + i);
            }

            return bestLoopArray;
        }

        /// <summary>
        /// Get best loop array.
        /// </summary>
        public TimeSpan?[] GetBestLoopArrayAsTimeSpan(bool returnNullIfSectorEmpty)
        {
            TimeSpan?[] bestLoopArray = new TimeSpan?[49];

            for (int i = 0; i < bestLoopArray.Length; i++)
            {
                // Update loop table with best loop time
                double interTime = GetBestLoop(TimeType.L1 + i);
                // The parameter keeps its sector name here; when it is false, double.MaxValue is
                // converted like any other time.
                if (returnNullIfSectorEmpty && interTime == double.MaxValue)
                    bestLoopArray[i] = null;
                else
                    bestLoopArray[i] = AtomConverter.DoubleMsToTimeSpan(interTime);
            }

            return bestLoopArray;
        }


        #endregion 
        #region Private fields
        private Dictionary<TimeType, InterTime> _bestLoopDictionary;
        /// <summary>
        /// Only Clone and the property touch this id; nothing in this class reads it for computing.
        /// </summary>
        private long _lastLoopTimeId;
        #endregion
    }

    
}
