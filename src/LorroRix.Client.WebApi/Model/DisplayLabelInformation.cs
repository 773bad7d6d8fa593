#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDisplayLabelInformation" />
    [DataContract]
    public class DisplayLabelInformation : DisplayItemInformation, ISeDisplayLabelInformation
    {
        #region Properties

        /// <inheritdoc cref="ISeDisplayLabelInformation.LabelText" />
        [DataMember(Order = 100), Required]
        public string? LabelText { get; set; }

        #endregion
    }
}
