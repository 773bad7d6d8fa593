/*
 * Carries one GPS position for a lap time. It holds a latitude and longitude pair, a second pair
 * with the Brut suffix, and the IsBrut flag. It is a mutable class: each property has a public
 * setter over its own field, so a receiver can change the values after construction.
 */
namespace LorroRix.Client.ObjectData.MvpMsgArgs
{
    public class GpsPositionValuesArgs
    {
        private long _lapTimeId;
        private double _latitude;
        private double _longitude;
        private double _latitudeBrut;
        private double _longitudeBrut;
        private bool _isBrut;

        /// <summary>
        /// The parameters run as the plain pair, then the Brut pair, then the flag. All four
        /// coordinates are doubles, so swapping the pairs at a call site still compiles.
        /// </summary>
        public GpsPositionValuesArgs(long lapTimeId, double latitude, double longitude, double latitudeBrut, double longitudeBrut, bool isBrut)
        {
            this._lapTimeId = lapTimeId;
            this._latitude = latitude;
            this._longitude = longitude;
            this._isBrut = isBrut;
            this._latitudeBrut = latitudeBrut;
            this._longitudeBrut = longitudeBrut;
        }

        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }

        public double LatitudeBrut
        {
            get { return _latitudeBrut; }
            set { _latitudeBrut = value; }
        }

        public double LongitudeBrut
        {
            get { return _longitudeBrut; }
            set { _longitudeBrut = value; }
        }
        
        public long LapTimeId
        {
            get { return _lapTimeId; }
            set { _lapTimeId = value; }
        }
        
        public bool IsBrut
        {
            get { return _isBrut; }
            set { _isBrut = value; }
        }
    }
}
