using System;
using System.Collections.Generic;
using Atom.Core;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents KML data containing a list of coordinates and distances.
    /// </summary>
    [Serializable]
    public class KmlData : ICloneable
    {
        private readonly List<CoordonneeGps> _dataGps;
        private readonly List<double> _distances;

        /// <summary>
        /// Initializes a new instance of the KmlData class.
        /// </summary>
        public KmlData()
        {
            _dataGps = new List<CoordonneeGps>();
            _distances = new List<double>();
        }

        /// <summary>
        /// Initializes a new instance of the KmlData class.
        /// </summary>
        /// <param name="dataGps">The list of GPS coordinates.</param>
        public KmlData(List<CoordonneeGps> dataGps)
        {
            // Copies the list so later changes to the caller's list do not alter the computed
            // distances.
            _dataGps = new List<CoordonneeGps>(dataGps);
            _distances = new List<double>();
            ComputeDistances();
        }

        /// <summary>
        /// Gets the list of GPS coordinates.
        /// </summary>
        public List<CoordonneeGps> DataGps => _dataGps;

        /// <summary>
        /// Gets the list of distances.
        /// </summary>
        public List<double> Distances => _distances;

        /// <summary>
        /// Gets the track length.
        /// </summary>
        public double TrackLenght { get; private set; }

        private void SetTrackLength(double value) => TrackLenght = value;

        /// <summary>
        /// Clones the KmlData object.
        /// </summary>
        /// <returns>A new KmlData object that is a clone of the current object.</returns>
        public object Clone()
        {
            // Clone rebuilds from the coordinates, recomputing distances and track length rather
            // than copying them.
            return new KmlData(_dataGps);
        }

        private void ComputeDistances()
        {
            // With no points, Distances stays empty and TrackLenght keeps its default 0.
            if (DataGps.IsNullOrEmpty())
            {
                return;
            }

            Distances.Clear();
            // Interim value only; it is overwritten at the end of this method.
            SetTrackLength(1);
            // Distances holds cumulative values with one entry per point, starting at 0 for the
            // first point.
            Distances.Add(0);
            double distanceTotale = 0;
            for (int i = 1; i < DataGps.Count; i++)
            {
                var gpsA = DataGps[i - 1];
                var gpsB = DataGps[i];
                var dist = GeoHelper.HaversineDistance(gpsA, gpsB);
                distanceTotale += dist;
                Distances.Add(distanceTotale);
            }

            var gpsC = DataGps[0];
            // The track length also adds the segment from the last point back to the first, so it
            // treats the track as closed; with one point this adds 0.
            var distLastFirstGps = GeoHelper.HaversineDistance(DataGps[DataGps.Count - 1], gpsC);
            SetTrackLength(distanceTotale + distLastFirstGps);
        }
    }
}
