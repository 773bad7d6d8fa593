/*
 * Holds four optional driver time limits that are set only through the constructor and cannot be
 * changed afterwards. It gives them value semantics: Equals compares all four, and GetHashCode
 * mixes the same four. Two instances with identical limits therefore count as the same key in
 * dictionaries, Distinct or GroupBy, as the comment on GetHashCode expects.
 */
using System;
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.Calculation
{
    /// <summary>
    /// Object that allows the storage of each driver race parameters.
    /// </summary>
    public class DriverParameters
    {
        /// <summary>
        /// Leaves every limit null, and since the setters are private an instance built this way
        /// stays all-null.
        /// </summary>
        public DriverParameters() { }

        public DriverParameters(double? drivingTimeWindowSize, double? drivingTimeMaxTimeInWindow, double? drivingTimeMaxTimeInRace, double? drivingTimeMinTimeInRace)
            : this()
        {
            this.DrivingTimeWindowSize = drivingTimeWindowSize;
            this.DrivingTimeMaxTimeInWindow = drivingTimeMaxTimeInWindow;
            this.DrivingTimeMaxTimeInRace = drivingTimeMaxTimeInRace;
            this.DrivingTimeMinTimeInRace = drivingTimeMinTimeInRace;
        }

        /// <summary>
        /// DrivingTimeWindowSize in hours.
        /// </summary>
        public double? DrivingTimeWindowSize { get; private set; }

        /// <summary>
        /// DrivingTimeMaxTimeInWindow in hours.
        /// </summary>
        public double? DrivingTimeMaxTimeInWindow { get; private set; }

        /// <summary>
        /// DrivingTimeMaxTimeInRace in hours.
        /// </summary>
        public double? DrivingTimeMaxTimeInRace { get; private set; }

        /// <summary>
        /// DrivingTimeMinTimeInRace in hours.
        /// </summary>
        public double? DrivingTimeMinTimeInRace { get; private set; }

        /** Equality testing requires GethashCode be checked (in linq style queries) **/
        public override int GetHashCode()
        {
            // FNV-1 style mixing: start from the 32-bit offset basis, then for each property
            // multiply by the FNV prime and XOR in its hash. Unchecked lets the multiply wrap
            // instead of throwing on overflow. Because each step depends on the previous one,
            // swapping two limits' values gives a different hash.
            unchecked
            {
                int hash = (int)2166136261;
                // A null limit contributes 1, so null and a value whose hash is 1 mix alike here;
                // Equals still tells them apart.
                hash = (hash * 16777619) ^ (DrivingTimeMaxTimeInRace.HasValue ? DrivingTimeMaxTimeInRace.GetHashCode() : 1);
                hash = (hash * 16777619) ^ (DrivingTimeMinTimeInRace.HasValue ? DrivingTimeMinTimeInRace.GetHashCode() : 1);
                hash = (hash * 16777619) ^ (DrivingTimeMaxTimeInWindow.HasValue ? DrivingTimeMaxTimeInWindow.GetHashCode() : 1);
                hash = (hash * 16777619) ^ (DrivingTimeWindowSize.HasValue ? DrivingTimeWindowSize.GetHashCode() : 1);

                return hash;
            }
        }

        /** Structural equality - All elements must be equal. **/
        public override bool Equals(object obj)
        {
            // Starts false, so a null argument or any object that is not a DriverParameters
            // returns false.
            bool isEqual = false;

            DriverParameters d = obj as DriverParameters;
            if (d != null)
            {
                // Lifted == on double?: two nulls count as equal and null against a value does
                // not, which keeps this consistent with the null handling in GetHashCode.
                isEqual = this.DrivingTimeMinTimeInRace == d.DrivingTimeMinTimeInRace
                    && this.DrivingTimeMaxTimeInRace == d.DrivingTimeMaxTimeInRace
                    && this.DrivingTimeMaxTimeInWindow == d.DrivingTimeMaxTimeInWindow
                    && this.DrivingTimeWindowSize == d.DrivingTimeWindowSize;
            }

            return isEqual;
        }
    }
}
