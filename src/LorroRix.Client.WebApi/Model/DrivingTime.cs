#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Runtime.Serialization;

    /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime" />
    [DataContract]
    public class DrivingTime
    {
        #region Properties

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime.StartTime" />
        [DataMember(Order = 1)]
        public double StartTime { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime.EndTime" />
        [DataMember(Order = 2)]
        public double EndTime { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime.IsExtrapolated" />
        [DataMember(Order = 3)]
        public bool IsExtrapolated { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime.StintNumber" />
        [DataMember(Order = 4)]
        public int StintNumber { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Communication.DrivingTime.DriverId" />
        [DataMember(Order = 5)]
        public long DriverId { get; set; }

        #endregion
    }
}
