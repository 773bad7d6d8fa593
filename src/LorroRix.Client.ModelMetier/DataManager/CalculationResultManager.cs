/*
 * Keeps one calculation result per car id in a concurrent read-only dictionary base and answers
 * queries over those results. SetCalculationResult stores whole results keyed by their CarId. The
 * two Update methods later swap in ranking sub-results: they briefly reopen the stored object for
 * writing under a private lock, then make it read-only again. The query methods work on an array
 * copy of the values taken when they are called.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.StaticData;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class CalculationResultManager : DataManagerConcurrentDictionnaryReadOnly<long, CalculationResult>,
                                            ICalculationResultManager
    {
        private object m_SyncLock = new object();

        public CalculationResultManager() { }

        public CalculationResult GetCalculationResult(long carId) { return GetValue(carId); }

        public IEnumerable<CalculationResult> GetAllCalculationResultNotNull()
        {
            // The values are copied to an array first, so the loop only sees the results present
            // at this moment.
            CalculationResult[] calculResults = Values.ToArray();
            List<CalculationResult> res = new();

            if (calculResults != null)
            {
                foreach (var calculResult in calculResults)
                {
                    // A result is kept when at least one of its parts holds data, meaning a
                    // non-empty collection or a non-null object; a result whose parts are all null
                    // or empty is left out.
                    if (   !calculResult.BestSpeedsResult.IsNullOrEmpty()
                        || calculResult.InterTimeResult != null
                        || calculResult.LoopTimeResult != null
                        || calculResult.XtraSectionTimeResult != null
                        || calculResult.InOutResult != null
                        || calculResult.LaptimeResult != null
                        || calculResult.RankResult != null
                        || !calculResult.RankResults.IsNullOrEmpty()
                        || !calculResult.LapsExtrapolated.IsNullOrEmpty())
                    {
                        res.Add(calculResult);
                    }
                }
            }

            return res;
        }
        /// <summary>
        /// Returns the ids of cars whose category rank is 1, plus the car whose overall rank is 1.
        /// A value of -1 means no overall leader was found, and if several results carry overall
        /// rank 1, the last one met wins.
        /// </summary>
        public (IEnumerable<long> carsIdsMainClass, long carIdLeaderIdAllCars) GetAllLeaderByClass()
        {
            CalculationResult[] calculResults = Values.ToArray();
            List<long> carsIdsMainClass = new();
            long carIdLeaderIdAllCars = -1;

            if (calculResults != null)
            {
                foreach (var calculResult in calculResults)
                {
                    if (calculResult.RankResult != null && calculResult.RankResult.Rank == 1)
                    {
                        carIdLeaderIdAllCars = calculResult.CarId;
                    }

                    if (calculResult.RankCategoryResult != null && calculResult.RankCategoryResult.Rank == 1)
                    {
                        carsIdsMainClass.Add(calculResult.CarId);
                    }
                }
            }

            return (carsIdsMainClass, carIdLeaderIdAllCars);
        }

        public void SetCalculationResult(CalculationResult item)
        {
            // Null items are ignored without error.
            if (item != null)
            {
                this.AddValue(item.CarId, item);
            }
        }
        public void DeleteCalculationResult(long id)
        {
            this.DeleteValue(id);
        }

        /// <summary>
        /// Replaces the overall rank of a stored result; an unknown car id or a null stored value
        /// changes nothing. The new rank is made read-only by this manager before it is attached,
        /// and the finally block makes the stored result read-only again even if the assignment
        /// throws.
        /// </summary>
        public void UpdateRankResultProperty(long carId, RankResult rkResToUpdate)
        {
            if (_innerCollection.TryGetValue(carId, out var calculResInner) && calculResInner != null)
            {
                lock (m_SyncLock)
                {
                    try
                    {
                        calculResInner.SetWritable(this);
                        rkResToUpdate.SetReadOnly(this);
                        calculResInner.RankResult = rkResToUpdate;
                    }
                    finally
                    {
                        calculResInner.SetReadOnly(this);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as UpdateRankResultProperty, applied to the category rank instead.
        /// </summary>
        public void UpdateRankCategoryResultProperty(long carId, RankResult rkCategoryResToUpdate)
        {
            if (_innerCollection.TryGetValue(carId, out var calculResInner) && calculResInner != null)
            {
                lock (m_SyncLock)
                {
                    try
                    {
                        calculResInner.SetWritable(this);
                        rkCategoryResToUpdate.SetReadOnly(this);
                        calculResInner.RankCategoryResult = rkCategoryResToUpdate;
                    }
                    finally
                    {
                        calculResInner.SetReadOnly(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the keys, so callers can enumerate it while results are added or
        /// deleted.
        /// </summary>
        public IEnumerable<long> GetCarIds()
        {
            return _innerCollection.Keys.ToArray();
        }
    }
}
