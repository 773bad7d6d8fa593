/*
 * Loads a track from the gx coordinates of a KML file into KmlData, then converts between
 * positions along that track and GPS coordinates under the inherited Lock. LoadFromBin writes
 * bytes to a temporary file for LoadFromFile to parse. GetCoordonneeGpsFromDistance and
 * GetCoordonneeGpsBetween find the stored point nearest a distance and interpolate between
 * neighbours. GetDistanceAt goes the other way by projecting a GPS point onto its nearest segment.
 * The track is treated as a loop: the point before index 0 is the last point, and the point after
 * the last is index 0.
 */
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using System.Xml.Schema;

using Atom.Core;

using NLog;

namespace Atom.Mvp;

public class DataManagerKml : DataManager<KmlData>
{
    #region Constructors

    public DataManagerKml()
    {
    }

    #endregion

    #region Methods

    public int Count
    {
        get
        {
            lock (Lock)
            {
                return Value.Distances.Count;
            }
        }
    }

    /// <summary>
    /// Returns 1 when Value or its TrackLenght is null, and reads Value without taking Lock.
    /// </summary>
    public double TrackLenght
    {
        get
        {
            var t = Value?.TrackLenght;
            return t == null ? 1 : t.Value;
        }
    }

    /// <summary>
    /// Writes a "point,lat,lon" header and then one zero-based row per point using the invariant
    /// culture, so decimals use a dot and never clash with the comma separator. Errors are logged,
    /// and the writer is closed in finally.
    /// </summary>
    public static void WriteCsvGpsFile(IEnumerable<CoordonneeGps> gpsData, string fileName)
    {
        StreamWriter streamWriter = null;
        try
        {
            streamWriter = new StreamWriter(fileName);
            streamWriter.WriteLine("point,lat,lon");
            var pointIndex = 0;
            foreach (var item in gpsData)
            {
                var coordonneeGps = item;
                streamWriter.WriteLine($"{pointIndex},{coordonneeGps.Latitude.ToString(CultureInfo.InvariantCulture)},{coordonneeGps.Longitude.ToString(CultureInfo.InvariantCulture)}");
                pointIndex++;
            }
        }
        catch (Exception ex)
        {
            LogManager.GetCurrentClassLogger().Warn(ex.Message);
        }
        finally
        {
            streamWriter?.Close();
            if (streamWriter != null) streamWriter.Dispose();
        }
    }

    /// <summary>
    /// Builds a polyline from the start distance to the end distance: an exact or interpolated
    /// first point, every stored point strictly between the two nearest indices, then the last
    /// point. With distances 0, 100, 200 and 300, a start of 80 and an end of 260 give nearest
    /// indices 1 and 3, so the list holds a point interpolated at 80, stored point 2, and a point
    /// interpolated at 260. Any exception is swallowed and the partly built list is returned.
    /// </summary>
    public IEnumerable<CoordonneeGps> GetCoordonneeGpsBetween(double startDistance, double endDistance, bool atNextIfEndDisEmpty = false)
    {
        var list = new List<CoordonneeGps>();
        lock (Lock)
        {
            if (Value == null || EnumerableTools.IsNullOrEmpty(Value.Distances) || EnumerableTools.IsNullOrEmpty(Value.DataGps))
            {
                return list;
            }

            try
            {
                var startGap = double.MaxValue;
                var endGap = double.MaxValue;
                var startIndex = -1;
                var endIndex = -1;
                // Both ends are clamped to TrackLenght, so a distance past the end maps to the
                // last position.
                if (startDistance > TrackLenght)
                {
                    startDistance = TrackLenght;
                }

                if (endDistance > TrackLenght)
                {
                    endDistance = TrackLenght;
                }

                for (var i = 0; i < Value.Distances.Count; i++)
                {
                    var currentDistance = Value.Distances[i];
                    var currentStartGap = Math.Abs(startDistance - currentDistance);
                    if (currentStartGap < startGap)
                    {
                        startGap = currentStartGap;
                        startIndex = i;
                    }

                    // An endDistance of 0 means there is no end: endIndex stays -1, so maxIndex
                    // equals startIndex and only the start point is added.
                    if (endDistance == 0.0)
                    {
                        continue;
                    }

                    var currentEndGap = Math.Abs(endDistance - currentDistance);
                    if (currentEndGap < endGap)
                    {
                        endGap = currentEndGap;
                        endIndex = i;
                    }
                }

                // Taking the min and max lets the end come before the start, while points are
                // still listed from the lower index to the higher.
                var minIndex = endIndex < 0 ? startIndex : Math.Min(startIndex, endIndex);
                var maxIndex = Math.Max(startIndex, endIndex);
                // A stored point counts as exact when its distance is within 1.0 of the requested
                // one; otherwise GetCoordonneeGpsFromIndex interpolates.
                var isMinExact = (minIndex == startIndex && startGap < 1.0) || (minIndex == endIndex && endGap < 1.0);
                var isMaxExact = (maxIndex == startIndex && startGap < 1.0) || (maxIndex == endIndex && endGap < 1.0);
                list.Add(isMinExact ? Value.DataGps[minIndex] : GetCoordonneeGpsFromIndex(minIndex == startIndex ? startDistance : endDistance, minIndex));
                for (var j = minIndex + 1; j < maxIndex; j++)
                {
                    // Guards against DataGps being shorter than Distances, whose indices drive the
                    // loop.
                    if (j < Value.DataGps.Count)
                    {
                        list.Add(Value.DataGps[j]);
                    }
                }

                if (endDistance != 0.0 && minIndex != maxIndex)
                {
                    list.Add(isMaxExact ? Value.DataGps[maxIndex] : GetCoordonneeGpsFromIndex(maxIndex == endIndex ? endDistance : startDistance, maxIndex));
                }

                // When the list holds only one point, the stored point after maxIndex is appended,
                // wrapping to point 0 after the last, so the result forms at least one segment.
                if (atNextIfEndDisEmpty && list.Count == 1)
                {
                    if (maxIndex + 1 < Value.DataGps.Count)
                    {
                        list.Add(Value.DataGps[maxIndex + 1]);
                    }
                    else
                    {
                        list.Add(Value.DataGps[0]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return list;
    }

    public void Clear()
    {
        lock (Lock)
        {
            SetValue(new KmlData());
        }
    }

    /// <summary>
    /// Returns the stored point when the nearest distance is within 1.0, otherwise a point
    /// interpolated from the nearest point and the one before it. Empty data or an exception gives
    /// default(CoordonneeGps).
    /// </summary>
    public CoordonneeGps GetCoordonneeGpsFromDistance(double distance)
    {
        var result = default(CoordonneeGps);
        lock (Lock)
        {
            if (Value == null || EnumerableTools.IsNullOrEmpty(Value.Distances) || EnumerableTools.IsNullOrEmpty(Value.DataGps))
            {
                return result;
            }
            try
            {
                var (index, isEqual) = GetIndexFromDistance(distance);
                if (isEqual)
                {
                    return Value.DataGps[index];
                }

                return GetCoordonneeGpsFromIndex(distance, index);
            }
            catch (Exception)
            {
                return result;
            }
        }
    }

    public void LoadFromBin(byte[] bytes, string temporaryFilePath)
    {
        if (bytes == null || string.IsNullOrEmpty(temporaryFilePath))
        {
            Logger.Warn("[DataManagerKml][LoadFromBin] bytes is null ou temporaryFilePath is empty");
            return;
        }

        try
        {
            // écrire
            File.WriteAllBytes(temporaryFilePath, bytes);
            LoadFromFile(temporaryFilePath);
        }
        catch (Exception ex)
        {
            Logger.Warn("[DataManagerDis][LoadProfilVitesseFromBin] error : " + ex.Message);
        }
        finally
        {
            // les supprimer
            if (File.Exists(temporaryFilePath)) File.Delete(temporaryFilePath);
        }
    }

    /// <summary>
    /// Reads only the first coordinates element in the namespace bound to the "gx" prefix on the
    /// root. It splits that element's text on spaces and parses each "lon,lat" or "lon,lat,height"
    /// tuple with en-US numbers, using a height of 0 when none is given. Tuples with any other
    /// number of parts are skipped, and any exception is collected into one warning prefixed with
    /// the file path. Value is replaced afterwards in every case, so a failed load keeps only the
    /// tuples parsed before the failure.
    /// </summary>
    public void LoadFromFile(string filePath)
    {
        var text = string.Empty;
        var provider = new CultureInfo("en-US");
        var list = new List<CoordonneeGps>();
        try
        {
            var xDocument = XDocument.Load(filePath);
            var xNamespace = xDocument.Root.GetNamespaceOfPrefix("gx");
            var xElement = xDocument.Root.Descendants(xNamespace + "coordinates").FirstOrDefault();
            if (xElement != null)
            {
                var coordinates = xElement.Value.Split(' ');
                foreach (var coordinate in coordinates)
                {
                    if (!string.IsNullOrEmpty(coordinate))
                    {
                        var parts = coordinate.Split(',');
                        var item = default(CoordonneeGps);
                        if (parts.Length == 3)
                        {
                            item.Longitude = double.Parse(parts[0], provider);
                            item.Latitude = double.Parse(parts[1], provider);
                            item.Hauteur = double.Parse(parts[2], provider);
                        }
                        else { 
                            if (parts.Length != 2) continue;
                            item.Longitude = double.Parse(parts[0], provider);
                            item.Latitude = double.Parse(parts[1], provider);
                            item.Hauteur = 0;
                        }
                        list.Add(item);
                    }
                }
            }
        }
        catch (FileNotFoundException ex)
        {
            text = text + "[] " + ex.Message;
        }
        catch (UnauthorizedAccessException ex)
        {
            text = text + "[] " + ex.Message;
        }
        catch (XmlSchemaValidationException ex)
        {
            text = text + "[] " + ex.Message;
        }
        catch (XmlException ex)
        {
            text = text + "[] " + ex.Message;
        }
        catch (Exception ex)
        {
            text = text + "[] " + ex.Message;
        }
        finally
        {
            if (text.Length > 0)
            {
                text = "Associated file " + filePath + text;
                Logger.Warn(text);
            }
        }

        lock (Lock)
        {
            Value = new KmlData(list);
        }
    }

    /// <summary>
    /// Converts a GPS point to a distance along the track. It picks the stored point nearest the
    /// GPS point, limited to points near previousDistance, then chooses the segment toward
    /// whichever neighbour is closer. It projects the point onto that segment and adds the
    /// projection to the stored distance of the segment start. Failed index checks and exceptions
    /// return NaN.
    /// </summary>
    public double GetDistanceAt(CoordonneeGps gpsPoint, double previousDistance = 0)
    {
        try
        {
            lock (Lock)
            {
                // Obtenir l'index le plus proche du point GPS
                var nearestIndex = GetIndexFromGps(gpsPoint, previousDistance);
                var count = Count;
                if (Value.DataGps.Count <= nearestIndex)
                    return double.NaN;
                var coordonneeGps = Value.DataGps[nearestIndex];

                // Obtenir l'index du point précédent
                var previousIndex = nearestIndex > 0 ? nearestIndex - 1 : count - 1;
                if (Value.DataGps.Count <= previousIndex)
                    return double.NaN;
                var previousGps = Value.DataGps[previousIndex];

                // Si les points sont les mêmes, obtenir le point précédent
                if (previousGps.Latitude == coordonneeGps.Latitude && previousGps.Longitude == coordonneeGps.Longitude)
                {
                    previousIndex = previousIndex > 0 ? previousIndex - 1 : count - 1;
                    if (Value.DataGps.Count <= previousIndex)
                        return double.NaN;
                    previousGps = Value.DataGps[previousIndex];
                }

                // Déterminer le point suivant (en prenant en compte la bouclure)
                var nextIndex = nearestIndex < count - 1 ? nearestIndex + 1 : 0;
                if (Value.DataGps.Count <= nextIndex)
                    return double.NaN;
                var nextGps = Value.DataGps[nextIndex];

                // Choisir les points pour le calcul de la distance
                CoordonneeGps point1, point2;
                int indexToUse;

                var distAvecPointPrecedent = GeoHelper.HaversineDistance(gpsPoint, previousGps);
                var distAvecPointSuivant = GeoHelper.HaversineDistance(gpsPoint, nextGps);

                if (distAvecPointSuivant < distAvecPointPrecedent)
                {
                    // Point le plus proche est le point suivant
                    point1 = coordonneeGps;
                    point2 = nextGps;
                    indexToUse = nearestIndex;
                }
                else
                {
                    // Point le plus proche est le point précédent
                    point1 = previousGps;
                    point2 = coordonneeGps;
                    indexToUse = previousIndex;
                }


                var point3 = gpsPoint;  // Le point pour lequel on cherche la distance

                // Calcul des distances entre les trois points
                var a = GeoHelper.HaversineDistance(point2, point3);
                var b = GeoHelper.HaversineDistance(point1, point3);
                var c = GeoHelper.HaversineDistance(point1, point2); // Distance entre point1 et point2

                // Calcul de l'angle alpha entre les points
                var cosAlpha = (b * b + c * c - a * a) / (2 * b * c);
                var alpha = Math.Acos(cosAlpha);

                // Calcul de la distance entre point1 et la projection de gpsPoint sur le segment [point1, point2]
                var distanceProjection = b * Math.Cos(alpha);

                // Si le point est avant le premier point du kml, on retourne la distance entre le premier point et le point
                var distanceFinale = 0.0;
                // Applies only when the nearest index is 0: a projection of 25 on a segment of 20
                // gives 5.
                if (c < distanceProjection && nearestIndex == 0)
                {
                    distanceFinale = distanceProjection - c;
                }
                else
                {
                    // Trouver la distance cumulée entre les deux points et la projection
                    distanceFinale = Value.Distances[indexToUse] + distanceProjection;
                }

                return distanceFinale;
            }
        }
        catch (Exception)
        {
            return double.NaN;
        }
    }

    /// <summary>
    /// Returns the index of the stored point with the smallest haversine distance. When
    /// previousDistance is positive, points whose stored distance is 100 or more away from it are
    /// skipped, and 0 is returned if none qualify.
    /// </summary>
    private int GetIndexFromGps(CoordonneeGps currentCoord, double previousDistance)
    {
        int i;
        var distance = 0.0;
        var result = 0;
        var bestDistance = double.MaxValue;
        lock (Lock)
        {
            if (Value != null && Value.DataGps != null)
            {
                for (i = 0; i < Value.DataGps.Count; i++)
                {
                    var gps = Value.DataGps[i];
                    var distanceGap = Math.Abs(Value.Distances[i] - previousDistance);
                    distance = GeoHelper.HaversineDistance(currentCoord, gps);
                    if (!(distance < bestDistance))
                        continue;

                    if (previousDistance > 0)
                    {
                        if (distanceGap >= 100.0)
                            continue;
                    }

                    bestDistance = distance;
                    result = i;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first index with the smallest gap, flagged as equal when that gap is at most
    /// 1.0. With no distances it returns index 0.
    /// </summary>
    private (int index, bool isEqual) GetIndexFromDistance(double distance)
    {
        var index = 0;
        var bestGap = double.MaxValue;
        lock (Lock)
        {
            if (Value != null && Value.Distances != null)
            {
                var i = 0;
                foreach (var currentDistance in Value.Distances)
                {
                    var gap = Math.Abs(distance - currentDistance);
                    if (gap < bestGap)
                    {
                        bestGap = gap;
                        index = i;
                    }

                    i++;
                }
            }
        }

        return (index: index, isEqual: bestGap <= 1.0);
    }

    /// <summary>
    /// Interpolates latitude and longitude linearly between idx-1 and idx, with index 0 using the
    /// last point as its previous point; a previous distance of 200, a current distance of 300 and
    /// a target of 260 give a ratio of 0.6. The ratio can fall outside 0 to 1, in which case the
    /// result is extrapolated. Equal distances divide by zero, and Hauteur is left at its default.
    /// The method takes no lock, and both callers above hold Lock when they call it.
    /// </summary>
    private CoordonneeGps GetCoordonneeGpsFromIndex(double distance, int idx)
    {
        var previousIndex = idx - 1 < 0 ? Value.Distances.Count - 1 : idx - 1;
        var index = idx;
        var previousGps = Value.DataGps[previousIndex];
        var currentGps = Value.DataGps[index];
        var previousDistance = Value.Distances[previousIndex];
        var currentDistance = Value.Distances[index];
        var ratio = (distance - previousDistance) / (currentDistance - previousDistance);
        var deltaLatitude = currentGps.Latitude - previousGps.Latitude;
        var deltaLongitude = currentGps.Longitude - previousGps.Longitude;
        return new CoordonneeGps
        {
            Latitude = previousGps.Latitude + deltaLatitude * ratio,
            Longitude = previousGps.Longitude + deltaLongitude * ratio
        };
    }

    #endregion
}
