#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeCustomValue" />
    [DataContract]
    public class CustomValue : ISeCustomValue
    {
        #region Properties

        /// <inheritdoc cref="ISeCustomValue.Id" />
        [DataMember(Order = 1), Required]
        public long Id { get; set; }

        /// <inheritdoc cref="ISeCustomValue.CustomFieldId" />
        [DataMember(Order = 2), Required]
        public long CustomFieldId { get; set; }

        /// <inheritdoc cref="ISeCustomValue.EventId" />
        [DataMember(Order = 3), Required]
        public long EventId { get; set; }

        /// <inheritdoc cref="ISeCustomValue.CarId" />
        [DataMember(Order = 4)]
        public long? CarId { get; set; }

        /// <inheritdoc cref="ISeCustomValue.SessionId" />
        [DataMember(Order = 5)]
        public long? SessionId { get; set; }

        /// <inheritdoc cref="ISeCustomValue.LapNumber" />
        [DataMember(Order = 6)]
        public int? LapNumber { get; set; }

        /// <inheritdoc cref="ISeCustomValue.StringValue" />
        [DataMember(Order = 7)]
        public string? StringValue { get; set; }

        /// <inheritdoc cref="ISeCustomValue.NumberValue" />
        [DataMember(Order = 8)]
        public double? NumberValue { get; set; }

        /// <inheritdoc cref="ISeCustomValue.TimespanValue" />
        [DataMember(Order = 9)]
        public double? TimespanValue { get; set; }

        /// <inheritdoc cref="ISeCustomValue.LastUpdateDateUtc" />
        [DataMember(Order = 10)]
        public DateTime LastUpdateDateUtc { get; set; }

        #endregion
    }
}
