#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Runtime.Serialization;

    /// <inheritdoc cref="LorroRix.ObjectData.Tables.Telemetry.Gps" />
    [DataContract]
    public class Gps
    {
        #region Properties

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Telemetry.Gps.Longitude" />
        [DataMember(Order = 1)]
        public int Longitude { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Telemetry.Gps.Latitude" />
        [DataMember(Order = 2)]
        public int Latitude { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Telemetry.Gps.ReceiveTime" />
        [DataMember(Order = 3)]
        public long ReceiveTime { get; set; }

        #endregion
    }
}
