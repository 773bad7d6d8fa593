using System;
using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents a collection of distance data.
    /// </summary>
    [Serializable]
    public class DisData : ICloneable
    {
        private readonly List<DistanceData> _distances;

        /// <summary>
        /// Initializes a new instance of the DisData class.
        /// </summary>
        public DisData()
        {
            // The list is never null, so callers may add to Ditances directly.
            _distances = new List<DistanceData>();
        }

        /// <summary>
        /// Initializes a new instance of the DisData class with the specified distances.
        /// </summary>
        /// <param name="distances">The list of distances.</param>
        public DisData(List<DistanceData> distances)
        {
            // Copies the list; since DistanceData is a struct, the elements are copied too and the
            // clone shares no state. A null argument throws.
            _distances = new List<DistanceData>(distances);
        }

        /// <summary>
        /// Gets the distance data list.
        /// </summary>
        public List<DistanceData> Ditances => _distances;

        /// <summary>
        /// Clones the DisData object.
        /// </summary>
        /// <returns>A new DisData object that is a clone of the current object.</returns>
        public object Clone()
        {
            return new DisData(_distances);
        }
    }

    /// <summary>
    /// Represents a distance data.
    /// </summary>
    public struct DistanceData
    {
        /// <summary>
        /// Gets or sets the real distance.
        /// </summary>
        public double DistanceReal { readonly get; set; }

        /// <summary>
        /// Gets or sets the normalized distance.
        /// </summary>
        public double DistanceNormalized { readonly get; set; }

        /// <summary>
        /// Gets or sets the map distance.
        /// </summary>
        public double DistanceMap { readonly get; set; }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        public double Speed { readonly get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { readonly get; set; }
    }
}
