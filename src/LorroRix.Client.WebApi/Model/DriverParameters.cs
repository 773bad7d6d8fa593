#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDriverParameters" />
    [DataContract]
    public class DriverParameters : ISeDriverParameters
    {
        #region Properties

        /// <inheritdoc cref="ISeDriverParameters.DrivingTimeWindowSize" />
        [DataMember(Order = 1)]
        public double? DrivingTimeWindowSize { get; set; }

        /// <inheritdoc cref="ISeDriverParameters.DrivingTimeMaxTimeInWindow" />
        [DataMember(Order = 2)]
        public double? DrivingTimeMaxTimeInWindow { get; set; }

        /// <inheritdoc cref="ISeDriverParameters.DrivingTimeMaxTimeInRace" />
        [DataMember(Order = 3)]
        public double? DrivingTimeMaxTimeInRace { get; set; }

        /// <inheritdoc cref="ISeDriverParameters.DrivingTimeMinTimeInRace" />
        [DataMember(Order = 4)]
        public double? DrivingTimeMinTimeInRace { get; set; }

        /// <inheritdoc cref="ISeDriverParameters.DriverId" />
        [DataMember(Order = 5)]
        public long DriverId { get; set; }

        #endregion
    }
}
