/*
 * Holds seven dictionary indexes over CustomValue objects, keyed by long values and, for per-car
 * laps, by a further int key. All of them start empty in the constructor. Clear empties each one
 * in place rather than replacing it, so code that holds a reference to one of these dictionaries
 * sees it emptied.
 */
namespace LorroRix.Client.ObjectData
{
    using LorroRix.ObjectData;
    using System.Collections.Generic;

    public class CustomValues
    {
        public CustomValues()
        {
            ValuesByEvent = new Dictionary<long, CustomValue>();
            ValuesByCar = new Dictionary<long, List<CustomValue>>();
            ValuesBySession = new Dictionary<long, CustomValue>();
            ValuesByCarSession = new Dictionary<long, List<CustomValue>>();
            ValuesByCarLap = new Dictionary<long, Dictionary<int, List<CustomValue>>>();
            Values = new Dictionary<long, CustomValue>();
            ValuesByCustomField = new Dictionary<long, Dictionary<long, CustomValue>>();
        }        
        public Dictionary<long, CustomValue> ValuesByEvent { get; set; }
        public Dictionary<long, List<CustomValue>> ValuesByCar { get; set; }
        public Dictionary<long, CustomValue> ValuesBySession { get; set; }
        public Dictionary<long, List<CustomValue>> ValuesByCarSession { get; set; }
        /// <summary>
        /// Two levels of keys: an outer long key, then an inner int key, each pair holding a list
        /// of values.
        /// </summary>
        public Dictionary<long, Dictionary<int, List<CustomValue>>> ValuesByCarLap { get; set; }
        public Dictionary<long, CustomValue> Values { get; set; }
        public Dictionary<long, Dictionary<long, CustomValue>> ValuesByCustomField { get; set; }

        public void Clear()
        {
            Values.Clear();
            ValuesByEvent.Clear();
            ValuesByCar.Clear();
            ValuesBySession.Clear();
            ValuesByCarSession.Clear();
            ValuesByCarLap.Clear();
            ValuesByCustomField.Clear();
        }
    }
}
