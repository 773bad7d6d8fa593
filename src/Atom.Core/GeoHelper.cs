/*
 * Geodesy helpers for CoordonneeGps values: a great-circle distance on a sphere, and a projection
 * from WGS84 latitude, longitude and height to Lambert II extended. The projection builds
 * Earth-centred Cartesian coordinates on the WGS84 ellipsoid, shifts them by a fixed translation,
 * turns them back into latitude and longitude on Clarke 1880, then applies the conic formulas.
 */
namespace Atom.Core
{
    public static class GeoHelper
    {
        /// <summary>
        /// Mean Earth radius in metres, which is why HaversineDistance returns metres.
        /// </summary>
        private const double EarthRadius = 6371000.0;

        /// <summary>
        /// Great-circle distance in metres between two coordinates.
        /// </summary>
        public static double HaversineDistance(CoordonneeGps a, CoordonneeGps b)
        {
            double dLat = ToRad(b.Latitude - a.Latitude);
            double dLon = ToRad(b.Longitude - a.Longitude);
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                       + Math.Cos(ToRad(a.Latitude)) * Math.Cos(ToRad(b.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Clamping to 1 keeps Asin defined when rounding pushes sqrt(h) just past 1, which can
            // happen for nearly antipodal points.
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        /// <summary>
        /// Projects a WGS84 coordinate to Lambert II extended (NTF, metres): datum shift to NTF on
        /// the Clarke 1880 ellipsoid, then the conic projection of the IGN.
        /// </summary>
        public static (double X, double Y) ConvertWGS84ToLambertII(CoordonneeGps gps)
        {
            const double aW = 6378137.0, e2W = 0.00669437999014;
            double lat = ToRad(gps.Latitude), lon = ToRad(gps.Longitude);
            double nW = aW / Math.Sqrt(1 - e2W * Math.Sin(lat) * Math.Sin(lat));
            // Cartesian coordinates on WGS84, plus the fixed translation of 168, 60 and -320
            // metres.
            double x = (nW + gps.Hauteur) * Math.Cos(lat) * Math.Cos(lon) + 168;
            double y = (nW + gps.Hauteur) * Math.Cos(lat) * Math.Sin(lon) + 60;
            double z = (nW * (1 - e2W) + gps.Hauteur) * Math.Sin(lat) - 320;

            const double aC = 6378249.2, bC = 6356515.0;
            double e2C = (aC * aC - bC * bC) / (aC * aC), eC = Math.Sqrt(e2C);
            double p = Math.Sqrt(x * x + y * y);
            double lonN = Math.Atan2(y, x);
            double latN = Math.Atan2(z, p * (1 - e2C));
            // Latitude on Clarke 1880 has no closed form from x, y and z; each of a fixed ten
            // passes refines it from the previous estimate.
            for (int i = 0; i < 10; i++)
            {
                double nC = aC / Math.Sqrt(1 - e2C * Math.Sin(latN) * Math.Sin(latN));
                latN = Math.Atan2(z + e2C * nC * Math.Sin(latN), p);
            }

            const double n = 0.7289686274, c = 11745793.39, xs = 600000.0, ys = 8199695.768;
            const double lonParis = 0.04079234433;
            double sinLat = Math.Sin(latN);
            // Isometric latitude of the point: r shrinks as latitude grows, and g is the angle
            // from the Paris meridian scaled by n.
            double l = Math.Log(Math.Tan(Math.PI / 4 + latN / 2) * Math.Pow((1 - eC * sinLat) / (1 + eC * sinLat), eC / 2));
            double r = c * Math.Exp(-n * l), g = n * (lonN - lonParis);
            // Easting and northing in metres, offset by xs and ys.
            return (xs + r * Math.Sin(g), ys - r * Math.Cos(g));
        }

        private static double ToRad(double deg) => deg * Math.PI / 180.0;
    }
}
