#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDisplayFieldInformation" />
    [DataContract]
    public class DisplayFieldInformation : DisplayItemInformation, ISeDisplayFieldInformation
    {
        #region Properties

        /// <inheritdoc cref="ISeDisplayFieldInformation.CustomFieldId" />
        [DataMember(Order = 100), Required]
        public long CustomFieldId { get; set; }

        /// <inheritdoc cref="ISeDisplayFieldInformation.ViewItemType" />
        [DataMember(Order = 101)]
        public ViewItemType ViewItemType { get; set; }

        /// <inheritdoc cref="ISeDisplayFieldInformation.MinValue" />
        [DataMember(Order = 102)]
        public double? MinValue { get; set; }

        /// <inheritdoc cref="ISeDisplayFieldInformation.MaxValue" />
        [DataMember(Order = 103)]
        public double? MaxValue { get; set; }

        #endregion
        #region ISeDisplayFieldInformation Members

        /// <summary>
        /// Cast between ViewItemType and ISeViewItemTypeEnum, whose values are the same numbers.
        /// </summary>
        ISeViewItemTypeEnum ISeDisplayFieldInformation.ViewItemType { get => (ISeViewItemTypeEnum)this.ViewItemType; set => this.ViewItemType = (ViewItemType)value; }

        #endregion
    }
}
