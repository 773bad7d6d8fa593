/*
 * Loads a speed profile of distances from a text file, one number per line, into DisData and
 * derives values from it under the inherited Lock. LoadProfilVitesseFromBin writes bytes to a
 * temporary file and parses it with LoadProfilVitesseFromFile. ComputeNormalizedValues then fills
 * in smoothed normalized speeds and map distances, which GetNearestDistance searches.
 * GetTrackLenght and GetRealDistance read the raw DistanceReal values, and Clear stores an empty
 * list so Count reports 0.
 */
using System.Globalization;
using System.Text;

using Atom.Core;

using NLog;

namespace Atom.Mvp;

public class DataManagerDis : DataManager<DisData>
{
    #region Constructors

    public DataManagerDis()
    {
    }

    #endregion

    #region Fields / Properties

    /// <summary>
    /// Set to true at the start of each load and reset to false by an empty file name, by any line
    /// that fails to parse, or by an exception.
    /// </summary>
    private bool _isLoaded;

    public int Count
    {
        get
        {
            lock (Lock)
            {
                return Value?.Ditances != null ? Value.Ditances.Count : 0;
            }
        }
    }

    public bool IsLoaded
    {
        get => _isLoaded;
        set => _isLoaded = value;
    }

    #endregion

    #region Methods

    #region Get Data

    /// <summary>
    /// Shifts every point by offset, wraps it back into the track once, and returns the values
    /// sorted ascending, or null when there are no points. With a track length of 1000, a point at
    /// 950 and an offset of 100 gives 1050, which wraps to 50.
    /// </summary>
    public double[] GetRealDistance(double offset = 0)
    {
        double distance;
        int i;
        double[] distances = null;
        // GetTrackLenght and Count each take Lock as well. A C# lock is reentrant on one thread,
        // so calling Count inside the block below does not deadlock.
        var trackLenght = GetTrackLenght();
        lock (Lock)
        {
            var count = Count;
            if (count > 0)
            {
                distances = new double[count];
                for (i = 0; i < count; i++)
                {
                    distance = Value.Ditances[i].DistanceReal + offset;
                    if (distance < 0)
                        distance += trackLenght;
                    else if (distance > trackLenght) distance -= trackLenght;

                    distances[i] = distance;
                }
            }
        }

        if (distances != null) Array.Sort(distances);
        return distances;
    }

    /// <summary>
    /// Adds a closing step to the last distance; the closing step is the last gap minus the first
    /// distance, rounded to one decimal. Distances 2, 10, …, 990 give a last gap of 10, a closing
    /// step of 8 and a length of 998. Fewer than two points give 0.
    /// </summary>
    public double GetTrackLenght()
    {
        double trackLenght = 0;
        lock (Lock)
        {
            var count = Count;
            if (count > 1)
            {
                var item = Value.Ditances[count - 1];
                var lastDistance = item.DistanceReal;
                item = Value.Ditances[count - 2];
                var lastStep = lastDistance - item.DistanceReal;
                item = Value.Ditances[0];
                var closingStep = Math.Round(lastStep - item.DistanceReal, 1);
                item = Value.Ditances[count - 1];
                trackLenght = item.DistanceReal + closingStep;
            }
        }

        return trackLenght;
    }

    public DistanceData? GetDistanceAt(int index)
    {
        lock (Lock)
        {
            if (index < 0 || index >= Value.Ditances.Count) return null;
            return Value.Ditances[index];
        }
    }

    /// <summary>
    /// The temporary file is deleted in finally, so it is removed whether parsing succeeds or
    /// throws.
    /// </summary>
    public void LoadProfilVitesseFromBin(byte[] bytes, string temporaryFilePath)
    {
        if (bytes == null || string.IsNullOrEmpty(temporaryFilePath))
        {
            Logger.Warn("[DataManagerDis][LoadProfilVitesseFromBin] bytes is null ou temporaryFilePath is empty");
            return;
        }

        try
        {
            File.WriteAllBytes(temporaryFilePath, bytes);
            LoadProfilVitesseFromFile(temporaryFilePath);
        }
        catch (Exception ex)
        {
            Logger.Warn("[DataManagerDis][LoadProfilVitesseFromBin] error : " + ex.Message);
        }
        finally
        {
            if (File.Exists(temporaryFilePath)) File.Delete(temporaryFilePath);
        }
    }

    public void LoadProfilVitesseFromFile(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            _isLoaded = false;
            return;
        }

        try
        {
            _isLoaded = true;
            string text;
            var index = 0;

            var list = new List<DistanceData>();
            using var streamReader = new StreamReader(fileName, Encoding.UTF8);
            while ((text = streamReader.ReadLine()) != null)
            {
                // The "//" test runs before trimming, so an indented comment line is not skipped.
                // It then fails to parse and sets _isLoaded to false.
                if (text.StartsWith("//") || text.Length == 0) continue;
                var trimmedText = text.Trim().Replace(',', '.');
                if (trimmedText.Length <= 0) continue;
                var distance = 0.0;
                if (double.TryParse(trimmedText, NumberStyles.Any, CultureInfo.InvariantCulture, out distance))
                    list.Add(new DistanceData
                    {
                        Index = index++,
                        DistanceReal = distance
                    });
                else
                    _isLoaded = false;
            }

            if (list.Count == 0) Logger.Warn("Les donnees trouvees dans " + fileName + " semblent etre vides ou incorrectes");
            // The parsed list is stored even when it is empty or some lines failed, and it
            // replaces earlier data.
            SetValue(new DisData(list));
        }
        catch (Exception ex)
        {
            Logger.Warn("DataManagerDis, Error loading " + fileName + " - " + ex.Message);
            _isLoaded = false;
        }
    }

    public void ComputeNormalizedValues(double trackLenght)
    {
        if (Value?.Ditances != null && Value.Ditances.Count > 1)
        {
            var ditances = Value.Ditances;
            int index;
            // speedRange is the largest speed minus the smallest.
            double minSpeed = ditances[0].Speed;
            double maxSpeed = ditances[0].Speed;
            var realDistanceMax = Value.Ditances[0].DistanceReal;
            for (var i = 1; i < ditances.Count; i++)
            {
                var item = ditances[i];
                var delta = item.DistanceReal - ditances[i - 1].DistanceReal;
                // Each speed after the first is half the gap to the previous point plus half the
                // previous smoothed speed. Distances 0, 10 and 30 with a first speed of 0 give 5
                // and then 12.5, which are normalized below to 0, 0.4 and 1.
                item.Speed = delta * 0.5 + ditances[i - 1].Speed * 0.5;
                ditances[i] = item;
                if (item.Speed > maxSpeed) maxSpeed = item.Speed;
                if (item.Speed < minSpeed) minSpeed = item.Speed;
                if (item.DistanceReal > realDistanceMax) realDistanceMax = item.DistanceReal;
            }

            var speedRange = maxSpeed - minSpeed;
            // Point 0 keeps its stored speed, which is included in the min/max scan. If all
            // speeds are equal, speedRange is 0 and every normalized speed is 0.
            for (index = 0; index < ditances.Count; index++)
            {
                var item = ditances[index];
                var normalizedSpeed = speedRange > 0 ? (item.Speed - minSpeed) / speedRange : 0;
                item.Speed = normalizedSpeed;
                item.DistanceNormalized = item.DistanceReal / realDistanceMax;
                item.DistanceMap = item.DistanceNormalized * trackLenght;
                ditances[index] = item;
            }

            SetValue(new DisData(ditances));
        }
    }

    /// <summary>
    /// Scans DistanceMap in order and stops once the gap grows past its previous value, so it finds
    /// the nearest point only when map distances ascend. Points 0, 10, 20 and 30 searched at 12
    /// give gaps 12, 2 and 8, and the point at 10 is returned. A negative position returns a
    /// default item, and when gaps are equal the later point wins.
    /// </summary>
    public DistanceData GetNearestDistance(double positionSearch)
    {
        if (positionSearch < 0.0) return new DistanceData();
        var gap = 0.0;
        double last = double.MaxValue;
        var bestGap = double.MaxValue;
        var result = new DistanceData();
        var ditances = Value.Ditances;
        foreach (var distanceData in ditances)
        {
            gap = Math.Abs(positionSearch - distanceData.DistanceMap);
            if (gap <= bestGap)
            {
                bestGap = gap;
                result = distanceData;
            }
            else if (gap > last)
            {
                return result;
            }

            last = gap;
        }

        return result;
    }

    public void Clear()
    {
        lock (Lock)
        {
            SetValue(new DisData(new List<DistanceData>()));
        }
    }

    #endregion

    #endregion
}
