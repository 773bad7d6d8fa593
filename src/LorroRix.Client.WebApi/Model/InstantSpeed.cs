#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Runtime.Serialization;

    /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed" />
    [DataContract]
    public class InstantSpeed
    {
        #region Properties

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.Distance" />
        [DataMember(Order = 1)]
        public double Distance { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.Speed" />
        [DataMember(Order = 2)]
        public double Speed { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.Latitude" />
        [DataMember(Order = 3)]
        public double Latitude { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.Longitude" />
        [DataMember(Order = 4)]
        public double Longitude { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.X" />
        [DataMember(Order = 5)]
        public double X { get; set; }

        /// <inheritdoc cref="LorroRix.ObjectData.Tables.Strategy.InstantSpeed.Y" />
        [DataMember(Order = 6)]
        public double Y { get; set; }

        #endregion
    }
}
