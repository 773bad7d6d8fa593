#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDisplayImageInformation" />
    [DataContract]
    public class DisplayImageInformation : DisplayItemInformation, ISeDisplayImageInformation
    {
        #region Properties

        /// <inheritdoc cref="ISeDisplayImageInformation.Image" />
        [DataMember(Order = 100), Required]
        public byte[] Image { get; set; } = null!;

        #endregion
    }
}
