/*
 * Keeps one car's display choices, keyed by car number: whether the car shows in graphs and
 * whether it shows as a ghost car. The car number and both flags are serialized. The car and event
 * ids exist only at runtime: they are marked NonSerialized for binary serialization and XmlIgnore
 * for XML. Clone copies every field, and SetCarSelection copies runtime state from another
 * instance.
 */
using System;
using System.Xml.Serialization;

namespace LorroRix.Client.ObjectData.Entities
{
    [Serializable]
    public class CarSelection : ICloneable
    {
        private string _carNumber = null;
        /// <summary>
        /// After deserialization this is 0 until the setter or SetCarSelection fills it; the same
        /// holds for _eventId.
        /// </summary>
        [NonSerialized] private long _carId;
        [NonSerialized] private long _eventId;
        private bool _showInGraph = false;
        private bool _showGhostCar = false;

        public CarSelection()
        {

        }

        public string CarNumber
        {
            get => _carNumber;
            set => _carNumber = value;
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

        public bool ShowGhostCar
        {
            get => _showGhostCar;
            set => _showGhostCar = value;
        }

        public object Clone()
        {
            return new CarSelection()
            {
                CarId = _carId,
                CarNumber = _carNumber,
                EventId = _eventId,
                ShowInGraph = _showInGraph,
                ShowGhostCar = _showGhostCar,
            };
        }
        public void SetCarSelection(CarSelection carSelection)
        {
            // Only a non-null selection with the same car number is merged, and two null numbers
            // count as equal. Otherwise nothing changes. The car number itself is never
            // overwritten.
            if (carSelection != null && carSelection.CarNumber == CarNumber)
            {
                _carId = carSelection._carId;
                _eventId = carSelection._eventId;
                _showInGraph = carSelection._showInGraph;
                _showGhostCar = carSelection._showGhostCar;
            }
        }
    }
}
