#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeEvent" />
    [DataContract]
    public class Event : ISeEvent
    {
        #region Properties

        /// <inheritdoc cref="ISeEvent.Id" />
        [DataMember(Order = 1), Required]
        public long Id { get; set; }

        /// <inheritdoc cref="ISeEvent.DateEvent" />
        [DataMember(Order = 2), Required]
        public DateTime DateEvent { get; set; }

        /// <inheritdoc cref="ISeEvent.Name" />
        [DataMember(Order = 3), Required]
        public string Name { get; set; } = null!;

        /// <inheritdoc cref="ISeEvent.Description" />
        [DataMember(Order = 4)]
        public string? Description { get; set; } = null!;

        /// <inheritdoc cref="ISeEvent.LocalTimeOffset" />
        [DataMember(Order = 5)]
        public double? LocalTimeOffset { get; set; }

        #endregion
    }
}
