/*
 * Holds the layout and styling of one on-screen item as an abstract data-contract base, and the
 * KnownType attributes let the DataContractSerializer rebuild a label, field or image item where
 * the declared type is this base. The DataMember Order values fix the member order on the wire
 * from Id through TabOrder. The three colour and font-name strings start as null and stay so until
 * a caller sets them. The engine interface is served by the same auto-properties, so a write
 * through either view is seen by the other.
 */
#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDisplayItemInformation" />
    [DataContract]
    [KnownType(typeof(DisplayLabelInformation))]
    [KnownType(typeof(DisplayFieldInformation))]
    [KnownType(typeof(DisplayImageInformation))]
    public abstract class DisplayItemInformation : ISeDisplayItemInformation
    {
        #region Const

        /// <inheritdoc cref="ISeDisplayItemInformation.DefaultFontFamilly" />
        public const string DefaultFontFamilly = "Comic Sans MS";

        #endregion
        #region Ctor

        /// <summary>
        /// Default ctor.
        /// </summary>
        protected DisplayItemInformation() { }

        #endregion
        #region Properties

        /// <inheritdoc cref="ISeDisplayItemInformation.Id" />
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.LocationX" />
        [DataMember(Order = 2)]
        public int LocationX { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.LocationY" />
        [DataMember(Order = 3)]
        public int LocationY { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.Width" />
        [DataMember(Order = 4)]
        public int Width { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.Height" />
        [DataMember(Order = 5)]
        public int Height { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.BackColorArgb" />
        [DataMember(Order = 6)]
        public string BackColorArgb { get; set; } = null!;

        /// <inheritdoc cref="ISeDisplayItemInformation.ForeColorArgb" />
        [DataMember(Order = 7)]
        public string ForeColorArgb { get; set; } = null!;

        /// <inheritdoc cref="ISeDisplayItemInformation.FontFamilyName" />
        [DataMember(Order = 8)]
        public string FontFamilyName { get; set; } = null!;

        /// <inheritdoc cref="ISeDisplayItemInformation.FontSize" />
        [DataMember(Order = 9)]
        public double FontSize { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.FontStyle" />
        [DataMember(Order = 10)]
        public FontStyle FontStyle { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.FontStretch" />
        [DataMember(Order = 11)]
        public FontStretch FontStretch { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.FontWeight" />
        [DataMember(Order = 12)]
        public FontWeight FontWeight { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.ZOrder" />
        [DataMember(Order = 13)]
        public int ZOrder { get; set; }

        /// <inheritdoc cref="ISeDisplayItemInformation.TabOrder" />
        [DataMember(Order = 14)]
        public int TabOrder { get; set; }

        /// <summary>
        /// The font properties cast between the interface and model types, whose values are the same numbers.
        /// </summary>
        ISeFontStyleEnum ISeDisplayItemInformation.FontStyle { get => (ISeFontStyleEnum)this.FontStyle; set => this.FontStyle = (FontStyle)value; }
        /// <summary>
        /// Enum casts do not check that a member is defined, so any number written through the
        /// interface is stored on FontStretch unchanged and read back as the same number.
        /// </summary>
        ISeFontStretchEnum ISeDisplayItemInformation.FontStretch { get => (ISeFontStretchEnum)this.FontStretch; set => this.FontStretch = (FontStretch)value; }
        /// <summary>
        /// The setter writes the public FontWeight property itself, so there is one stored value;
        /// for example, writing 700 through the interface makes the model FontWeight read 700.
        /// </summary>
        ISeFontWeightEnum ISeDisplayItemInformation.FontWeight { get => (ISeFontWeightEnum)this.FontWeight; set => this.FontWeight = (FontWeight)value; }

        #endregion
    }
}
