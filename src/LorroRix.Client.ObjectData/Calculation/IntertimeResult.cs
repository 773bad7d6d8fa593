/*
 * Keeps best intermediate times keyed by TimeType, along with the last intermediate id. It also
 * turns them into fixed ten-slot arrays, either as milliseconds or as TimeSpans. A flag fixed at
 * construction chooses whether the slots start at I1 or at XTRAFEED_I1. GetBestSector reads one
 * entry and gives double.MaxValue when there is none; both array methods are built on it. Clone
 * deep-copies the dictionary by cloning each InterTime.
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
    public class InterTimeResult : ReadOnlyViewModelBase
    {
		#region Ctor
		/// <summary>
		/// Ctor
		/// </summary>
		public InterTimeResult()
        {
            // The bool constructor chains here, so every instance, clones included, has this set
            // to false.
            _usePropertyChanged = false;
        }

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="isXtraSectionInterResult">Flag indicating if should compute xtra-section interTime results.</param>
		public InterTimeResult(bool isXtraSectionInterResult) : this()
		{
			this._isXtraSectionInterResult = isXtraSectionInterResult;
		}
		#endregion

		#region Properties
		public long LastIntertimeId
        {
            get { return _lastIntertimeId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lastIntertimeId = value;

                OnPropertyChanged("LastIntertimeId");
            }
        }

        /// <summary>
        /// The setter stores the given dictionary as is; GetBestSector and the array methods read
        /// it live on each call.
        /// </summary>
        public Dictionary<TimeType, InterTime> BestSectors
        {
            get { return _bestSectorDictionary; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestSectorDictionary = value;

                OnPropertyChanged("BestSectors");
            }
        }

		/// <summary>
		/// Flag indicating if instance should compute xtra section sector times or not
		/// </summary>
		public bool IsXtraSectionResult { get { return this._isXtraSectionInterResult; } }
		#endregion

		#region Methods

		public override object Clone()
        {
            // The flag is passed to the constructor because it has no setter; the id is written
            // straight to the field, skipping the read-only check.
            InterTimeResult intertimeResult = new InterTimeResult(this._isXtraSectionInterResult)
            {
                _lastIntertimeId = _lastIntertimeId
            };

            if (_bestSectorDictionary != null)
            {
                // Each InterTime is cloned, so editing a best sector in the copy leaves the
                // original untouched.
                Dictionary<TimeType, InterTime> d = new Dictionary<TimeType, InterTime>();
                foreach (KeyValuePair<TimeType, InterTime> entry in _bestSectorDictionary)
                    d.Add(entry.Key, (InterTime)entry.Value.Clone());

                intertimeResult._bestSectorDictionary = d;
            }
            else
                intertimeResult._bestSectorDictionary = null;

            return intertimeResult;
        }

		/// <summary>
		/// Get best sector for given intertime type.
		/// </summary>
		/// <param name="interType"></param>
		/// <returns></returns>
		public double GetBestSector(TimeType interType)
		{
			// Returned both when the dictionary is null and when the type has no entry, so
			// double.MaxValue means "no best sector" to every caller.
			double bestSectorTime = double.MaxValue;
			if (BestSectors != null && BestSectors.TryGetValue(interType, out InterTime bestSectorInter))
				bestSectorTime = bestSectorInter.IntermediaryTime;

			return bestSectorTime;
		}

		/// <summary>
		/// Get best sector array.
		/// </summary>
		public double[] GetBestSectorArrayAsDouble()
		{
			// Slot i reads the starting TimeType plus i. This relies on ten sector types following
			// I1, or XTRAFEED_I1, in consecutive enum order; for example, slot 2 reads the value
			// two past the start.
			double[] bestSectorArray = new double[10];
            TimeType tType = this._isXtraSectionInterResult ? TimeType.XTRAFEED_I1 : TimeType.I1;
			
            for (int i = 0; i < bestSectorArray.Length; i++)
			{
				// Update sector table with best sector time
				bestSectorArray[i] = GetBestSector(tType + i);
			}

            return bestSectorArray;
		}

        /// <summary>
		/// Get best sector array.
		/// </summary>
		public TimeSpan?[] GetBestSectorArrayAsTimeSpan(bool returnNullIfSectorEmpty)
        {
			TimeSpan?[] bestSectorArray = new TimeSpan?[10];
            TimeType tType = this._isXtraSectionInterResult ? TimeType.XTRAFEED_I1 : TimeType.I1;
			
            for (int i = 0; i < bestSectorArray.Length; i++)
			{
                // Update sector table with best sector time
                double interTime = GetBestSector(tType + i);
                // Empty slots become null only when asked for; otherwise double.MaxValue is passed
                // to AtomConverter.DoubleMsToTimeSpan as it stands.
                if (returnNullIfSectorEmpty && interTime == double.MaxValue)
                    bestSectorArray[i] = null;
                else
                    bestSectorArray[i] = AtomConverter.DoubleMsToTimeSpan(interTime);
			}

			return bestSectorArray;
		}
        #endregion
        #region Private fields
        private Dictionary<TimeType, InterTime> _bestSectorDictionary;
		private long _lastIntertimeId;
		/// <summary>
		/// Set only by the bool constructor and read by Clone and the array methods.
		/// </summary>
		private bool _isXtraSectionInterResult;
		#endregion
	}
}
