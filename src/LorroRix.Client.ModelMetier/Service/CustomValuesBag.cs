/*
 * Holds five independent groups of custom values for one context: by event, by session, by car, by
 * car and session, and per lap keyed by an integer. It has no logic. Each property reads or
 * replaces the whole collection reference, and every group is null until a caller assigns it, so
 * readers must check for null before use.
 */
using LorroRix.ObjectData;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// Bag (collection de collection)
    /// </summary>

    public class CustomValuesBag
    {
        private IList<CustomValue> valuesByEvent = null;
        private IList<CustomValue> valuesBySession = null;
        private IList<CustomValue> valuesByCar = null;
        private IList<CustomValue> valuesByCarSession = null;
        /// <summary>
        /// Unlike the other fields it has no initializer, but as a reference field it also starts
        /// null. Each int key maps to its own list of values.
        /// </summary>
        private Dictionary<int, List<CustomValue>> valuesByLap;

        public CustomValuesBag()
        {
        }

        public IList<CustomValue> ValuesByEvent
        {
            get
            {
                return this.valuesByEvent;
            }
            // Stores the caller's list itself, not a copy, so later changes made through that list
            // are visible through this bag.
            set
            {
                this.valuesByEvent = value;
            }
        }

        public IList<CustomValue> ValuesBySession
        {
            get
            {
                return this.valuesBySession;
            }
            set
            {
                this.valuesBySession = value;
            }
        }

        public IList<CustomValue> ValuesByCar
        {
            get
            {
                return this.valuesByCar;
            }
            set
            {
                this.valuesByCar = value;
            }
        }

        public IList<CustomValue> ValuesByCarSession
        {
            get
            {
                return this.valuesByCarSession;
            }
            set
            {
                this.valuesByCarSession = value;
            }
        }

        public Dictionary<int, List<CustomValue>> ValuesByLap
        {
            get
            {
                return this.valuesByLap;
            }
            set
            {
                this.valuesByLap = value;
            }
        }
    }
}
