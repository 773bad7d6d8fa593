/*
 * Defines the GPS data types. Gps is a full position sample tied to a car, session and lap.
 * GpsInfo is an entity keyed by lap id that holds a list of compact samples, and GpsLight is that
 * compact sample, with int coordinates and one-letter contract names. Unlike the other entity
 * types, their setters store values directly, with no read-only check and no change notification.
 * Each Clone copies fields directly, and GpsInfo passes its list through ListCloneable's own
 * Clone.
 */
using System;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using System.ComponentModel;
using Atom.Core;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// Description of a position gps
    /// </summary>
    [DataContract]
    public class Gps : ReadOnlyViewModelBase
    {
        #region Fields

        // just for DataMember order
        [DataMember(Order = 1)]
        private double _longitude;
        [DataMember(Order = 2)]
        private double _latitude;
        [DataMember(Order = 3)]
        private long _carId;
        [DataMember(Order = 4)]
        private long _sessionId;
        [DataMember(Order = 5)]
        private long _receiveTime;
        [DataMember(Order = 6)]
        private int _lapNumber;
        [DataMember(Order = 8)]
        private double _instantRefLongitude;
        [DataMember(Order = 9)]
        private double _instantRefLatitude;

        #endregion

        #region Constructors

        public Gps( ) { }

        #endregion

        #region Properties
        /// <summary>
        /// Plain pass-through properties: the setters in this class call no OnPropertyChanged and
        /// check no IsReadOnly, so they work on read-only instances too.
        /// </summary>
        public double Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
            }
        }
        public double Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
            }
        }

        public double InstantRefLongitude
        {
            get { return _instantRefLongitude; }
            set
            {
                _instantRefLongitude = value;
            }
        }

        public double InstantRefLatitude
        {
            get { return _instantRefLatitude; }
            set
            {
                _instantRefLatitude = value;
            }
        }

        public long CarId
        {
            get { return _carId; }
            set
            {
                _carId = value;
            }
        }

        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                _sessionId = value;
            }
        }

        public long ReceiveTime
        {
            get { return _receiveTime; }
            set
            {
                _receiveTime = value;
            }
        }

        public int LapNumber
        {
            get
            {
                return _lapNumber;
            }
            set
            {
                _lapNumber = value;
            }
        }

        #endregion

        #region ICloneable implementation
        public override object Clone()
        {
            // Every field is a value type, so the copy is fully independent of the source.
            return new Gps()
            {
                _sessionId = _sessionId,
                _carId = _carId,
                _lapNumber = _lapNumber,
                _latitude = _latitude,
                _longitude = _longitude,
                _receiveTime = _receiveTime,
                _instantRefLatitude = _instantRefLatitude,
                _instantRefLongitude = _instantRefLongitude,
            };
        }
        #endregion
    }


    #region GpsInfo
    /// <summary>
    /// Groups the compact positions of one lap, keyed by LapId through the IEntity members below.
    /// </summary>
    [DataContract]
    public class GpsInfo : ReadOnlyViewModelBase, Types.IEntity
    {

        #region Fields

        [DataMember(Order = 1)]
        private long _lapId;
        [DataMember(Order = 2)]
        private ListCloneable<GpsLight> _positions;

        #endregion

        public GpsInfo() { }

	    #region properties

        public long LapId
        {
            get
            {
                return _lapId;
            }

            set
            {
                _lapId = value;
            }
        }

        /// <summary>
        /// The list is kept by reference; the setter neither copies it nor rejects null.
        /// </summary>
        public ListCloneable<GpsLight> Positions
        {
            get
            {
                return _positions;
            }

            set
            {
                _positions = value;
            }
        }

	    #endregion

        #region IObject implementation

        [Browsable(false)]
        [IgnoreDataMember]
        public object Key
        {
            get { return LapId; }
            set
            {
                // Null is ignored, no read-only check runs, and any value that is not a boxed long
                // throws InvalidCastException.
                if (value == null) { return; }
                LapId = (long)value;
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsNewEntity
        {
            // A lap id of zero or below marks the entity as new, which is the default for a fresh
            // GpsInfo.
            get { return LapId <= 0; }
        }

        #endregion
        
        #region ICloneable implementation
        public override object Clone()
        {
            // A null list stays null through the ?. operator. Otherwise the copy is whatever
            // ListCloneable.Clone returns, cast back to the list type.
            return new GpsInfo()
            {
                _lapId = _lapId,
                _positions = (ListCloneable<GpsLight>)_positions?.Clone()
            };
        }
        #endregion

    }

    /// <summary>
    /// the compact version of the gps, used for mass storage
    /// </summary>
    [Serializable]
    [DataContract(Name = "G")]
    public class GpsLight : ICloneable
    {
        #region Fields

        // just for DataMember order
        [DataMember(Order = 1, Name = "X")]
        private int _longitude;
        /// <summary>
        /// The one-letter Name values, together with the contract name G, are what the serialized
        /// data carries. Renaming the C# fields leaves the format alone, while changing a Name
        /// means existing data no longer matches.
        /// </summary>
        [DataMember(Order = 2, Name = "Y")]
        private int _latitude;
        [DataMember(Order = 3, Name = "P")]
        private long _receiveTime;
        [DataMember(Order = 4, Name = "G")]
        private int _instantReflongitude;
        [DataMember(Order = 5, Name = "L")]
        private int _instantRefLatitude;

        #endregion

        #region Constructors

        public GpsLight() { }

        #endregion

        #region Properties
        /// <summary>
        /// Coordinates are int here, while Gps holds double values.
        /// </summary>
        public int Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
            }
        }
        public int Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
            }
        }
        public long ReceiveTime
        {
            get { return _receiveTime; }
            set
            {
                _receiveTime = value;
            }
        }

        public int InstantRefLongitude
        {
            get { return _instantReflongitude; }
            set
            {
                _instantReflongitude = value;
            }
        }

        public int InstantRefLatitude
        {
            get { return _instantRefLatitude; }
            set
            {
                _instantRefLatitude = value;
            }
        }


        #endregion

        #region ICloneable implementation
        /// <summary>
        /// All five fields are value types, so the copy shares nothing with the source.
        /// </summary>
        public object Clone()
        {
            return new GpsLight()
            {
                _latitude = _latitude,
                _longitude = _longitude,
                _receiveTime = _receiveTime,
                _instantRefLatitude = _instantRefLatitude,
                _instantReflongitude = _instantReflongitude,
            };
        }
        #endregion
    }
    #endregion
}
