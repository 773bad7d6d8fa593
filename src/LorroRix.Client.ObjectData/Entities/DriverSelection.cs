/*
 * Keeps one driver's graph choice, keyed by car number together with driver short name. Those two
 * strings and ShowInGraph are serialized. The driver, car and event ids are runtime only and are
 * left out of both binary and XML output. Clone copies every field, and SetDriverSelection copies
 * the runtime ids and the flag from a matching instance.
 */
using System;
using System.Xml.Serialization;

namespace LorroRix.Client.ObjectData.Entities
{
    [Serializable]
    public class DriverSelection : ICloneable
    {
        private string _driverShortName= null;
        private string _carNumber = null;
        /// <summary>
        /// Zero after deserialization until set again, like _carId and _eventId below.
        /// </summary>
        [NonSerialized] private long _driverId;
        [NonSerialized] private long _carId;
        [NonSerialized] private long _eventId;
        private bool _showInGraph = false;


        public DriverSelection()
        {

        }

        public string DriverShortName
        {
            get => _driverShortName;
            set => _driverShortName= value;
        }

        public string CarNumber
        {
            get => _carNumber;
            set => _carNumber = value;
        }


        [XmlIgnore]
        public string KeyName
        {
            // Joins car number and short name with a dash: car "12" and driver "ABC" give
            // "12-ABC". A null part becomes empty, so a missing short name gives "12-". The
            // property has only a getter and is XmlIgnore, so it is rebuilt on every read and
            // never stored.
            get => _carNumber + "-" + _driverShortName;
        }

        [XmlIgnore]
        public long DriverId
        {
            get => _driverId;
            set => _driverId = value;
        }

        [XmlIgnore]
        public long CarId
        {
            get => _carId;
            set => _carId = value;
        }

        [XmlIgnore]
        public long EventId
        {
            get => _eventId;
            set => _eventId = value;
        }

        public bool ShowInGraph
        {
            get => _showInGraph;
            set => _showInGraph = value;
        }

        public object Clone()
        {
            return new DriverSelection()
            {
                DriverShortName = _driverShortName,
                CarNumber = _carNumber,
                DriverId = _driverId,
                CarId = _carId,
                EventId = _eventId,
                ShowInGraph = _showInGraph,
            };
        }
        public void SetDriverSelection(DriverSelection driverSelection)
        {
            // Both the short name and the car number must match, with nulls comparing equal.
            // Otherwise the call does nothing, and neither key string is ever overwritten.
            if (driverSelection != null && driverSelection.DriverShortName == DriverShortName && driverSelection.CarNumber == CarNumber)
            {
                _driverId = driverSelection._driverId;
                _carId = driverSelection._carId;
                _eventId = driverSelection._eventId;
                _showInGraph = driverSelection._showInGraph;
            }
        }
    }
}
