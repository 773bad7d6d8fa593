/*
 * Holds one reference latitude and one reference longitude for the whole process. Both start at 0,
 * and each is read and written under its own lock object.
 */
namespace LorroRix.StaticData
{
    public static class GpsRefPointError
    {
        /// <summary>
        /// The two locks are separate, so a caller that reads latitude and then longitude takes two
        /// separate locked steps.
        /// </summary>
        private static readonly object LockLatitude = new object();
        private static readonly object LockLongitude = new object();

        private static double _instantRefLatitude = 0;
        public static double InstantRefLatitude
        {
            get { lock (LockLatitude) return _instantRefLatitude; }
            set { lock (LockLatitude) _instantRefLatitude = value; }
        }

        private static double _instantRefLongitude = 0;
        public static double InstantRefLongitude
        {
            get { lock (LockLongitude) return _instantRefLongitude; }
            set { lock (LockLongitude) _instantRefLongitude = value; }
        }
    }
}
