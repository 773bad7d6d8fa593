using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using JsonSubTypes;
using static JsonSubTypes.JsonSubtypes;
using LorroRix.StrategyEngine.ISe;
using LorroRix.StrategyEngine.ISe.Model;
using System.Drawing;

namespace LorroRix.Client.WebApiProxy.Model
{
    /// <summary>
    /// The JSON "ClassName" property picks the concrete subtype on deserialisation, so each value
    /// listed below has to match a subtype name exactly. ClassName has a private setter and is
    /// filled only by the serializer when reading.
    /// </summary>
    [DataContract]
    [JsonConverter(typeof(JsonSubtypes), "ClassName")]
    [KnownSubType(typeof(DisplayImageInformation), "DisplayImageInformation")]
    [KnownSubType(typeof(DisplayLabelInformation), "DisplayLabelInformation")]
    [KnownSubType(typeof(DisplayFieldInformation), "DisplayFieldInformation")]
    public class DisplayItemInformation : IEquatable<DisplayItemInformation>, IValidatableObject, ISeDisplayItemInformation
    {
        /// <summary>
        /// Gets or Sets FontStyle
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FontStyleEnum
        {
            
            /// <summary>
            /// Enum NormalEnum for Normal
            /// </summary>
            [EnumMember(Value = "Normal")]
            Normal = 1,
            
            /// <summary>
            /// Enum ItalicEnum for Italic
            /// </summary>
            [EnumMember(Value = "Italic")]
            Italic = 2,
            
            /// <summary>
            /// Enum ObliqueEnum for Oblique
            /// </summary>
            [EnumMember(Value = "Oblique")]
            Oblique = 3
        }

        /// <summary>
        /// Gets or Sets FontStyle
        /// </summary>
        [DataMember(Name = "FontStyle", EmitDefaultValue = false)]
        public FontStyleEnum? FontStyle { get; set; }
        /// <summary>
        /// Gets or Sets FontStretch
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FontStretchEnum
        {
            
            /// <summary>
            /// Enum UltraCondensedEnum for UltraCondensed
            /// </summary>
            [EnumMember(Value = "UltraCondensed")]
            UltraCondensed = 1,
            
            /// <summary>
            /// Enum ExtraCondensedEnum for ExtraCondensed
            /// </summary>
            [EnumMember(Value = "ExtraCondensed")]
            ExtraCondensed = 2,
            
            /// <summary>
            /// Enum CondensedEnum for Condensed
            /// </summary>
            [EnumMember(Value = "Condensed")]
            Condensed = 3,
            
            /// <summary>
            /// Enum SemiCondensedEnum for SemiCondensed
            /// </summary>
            [EnumMember(Value = "SemiCondensed")]
            SemiCondensed = 4,
            
            /// <summary>
            /// Enum MediumEnum for Medium
            /// </summary>
            [EnumMember(Value = "Medium")]
            Medium = 5,
            
            /// <summary>
            /// Enum SemiExpandedEnum for SemiExpanded
            /// </summary>
            [EnumMember(Value = "SemiExpanded")]
            SemiExpanded = 6,
            
            /// <summary>
            /// Enum ExpandedEnum for Expanded
            /// </summary>
            [EnumMember(Value = "Expanded")]
            Expanded = 7,
            
            /// <summary>
            /// Enum ExtraExpandedEnum for ExtraExpanded
            /// </summary>
            [EnumMember(Value = "ExtraExpanded")]
            ExtraExpanded = 8,
            
            /// <summary>
            /// Enum UltraExpandedEnum for UltraExpanded
            /// </summary>
            [EnumMember(Value = "UltraExpanded")]
            UltraExpanded = 9
        }

        /// <summary>
        /// Gets or Sets FontStretch
        /// </summary>
        [DataMember(Name = "FontStretch", EmitDefaultValue = false)]
        public FontStretchEnum? FontStretch { get; set; }
        /// <summary>
        /// Gets or Sets FontWeight
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FontWeightEnum
        {
            
            /// <summary>
            /// Enum ThinEnum for Thin
            /// </summary>
            [EnumMember(Value = "Thin")]
            Thin = 1,
            
            /// <summary>
            /// Enum ExtraLightEnum for ExtraLight
            /// </summary>
            [EnumMember(Value = "ExtraLight")]
            ExtraLight = 2,
            
            /// <summary>
            /// Enum LightEnum for Light
            /// </summary>
            [EnumMember(Value = "Light")]
            Light = 3,
            
            /// <summary>
            /// Enum NormalEnum for Normal
            /// </summary>
            [EnumMember(Value = "Normal")]
            Normal = 4,
            
            /// <summary>
            /// Enum MediumEnum for Medium
            /// </summary>
            [EnumMember(Value = "Medium")]
            Medium = 5,
            
            /// <summary>
            /// Enum SemiBoldEnum for SemiBold
            /// </summary>
            [EnumMember(Value = "SemiBold")]
            SemiBold = 6,
            
            /// <summary>
            /// Enum BoldEnum for Bold
            /// </summary>
            [EnumMember(Value = "Bold")]
            Bold = 7,
            
            /// <summary>
            /// Enum ExtraBoldEnum for ExtraBold
            /// </summary>
            [EnumMember(Value = "ExtraBold")]
            ExtraBold = 8,
            
            /// <summary>
            /// Enum BlackEnum for Black
            /// </summary>
            [EnumMember(Value = "Black")]
            Black = 9
        }

        /// <summary>
        /// Gets or Sets FontWeight
        /// </summary>
        [DataMember(Name = "FontWeight", EmitDefaultValue = false)]
        public FontWeightEnum? FontWeight { get; set; }
        /// <summary>
        /// Gets or Sets ViewItemType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ViewItemTypeEnum
        {
            
            /// <summary>
            /// Enum StringSingleEnum for StringSingle
            /// </summary>
            [EnumMember(Value = "StringSingle")]
            StringSingle = 1,
            
            /// <summary>
            /// Enum StringMultiEnum for StringMulti
            /// </summary>
            [EnumMember(Value = "StringMulti")]
            StringMulti = 2,
            
            /// <summary>
            /// Enum TimespanEnum for Timespan
            /// </summary>
            [EnumMember(Value = "Timespan")]
            Timespan = 3,
            
            /// <summary>
            /// Enum NumericEnum for Numeric
            /// </summary>
            [EnumMember(Value = "Numeric")]
            Numeric = 4,
            
            /// <summary>
            /// Enum LinearModelEnum for LinearModel
            /// </summary>
            [EnumMember(Value = "LinearModel")]
            LinearModel = 5,
            
            /// <summary>
            /// Enum CircularModelEnum for CircularModel
            /// </summary>
            [EnumMember(Value = "CircularModel")]
            CircularModel = 6
        }

        /// <summary>
        /// Gets or Sets ViewItemType
        /// </summary>

        [DataMember(Name = "ViewItemType", EmitDefaultValue = false)]
        public ViewItemTypeEnum? ViewItemType { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayItemInformation" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected DisplayItemInformation() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayItemInformation" /> class.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="locationX">locationX.</param>
        /// <param name="locationY">locationY.</param>
        /// <param name="width">width.</param>
        /// <param name="height">height.</param>
        /// <param name="backColorArgb">backColorArgb.</param>
        /// <param name="foreColorArgb">foreColorArgb.</param>
        /// <param name="fontFamilyName">fontFamilyName.</param>
        /// <param name="fontSize">fontSize.</param>
        /// <param name="fontStyle">fontStyle.</param>
        /// <param name="fontStretch">fontStretch.</param>
        /// <param name="fontWeight">fontWeight.</param>
        /// <param name="zOrder">zOrder.</param>
        /// <param name="tabOrder">tabOrder.</param>
        /// <param name="viewItemType">viewItemType.</param>
        public DisplayItemInformation(Guid? id = default(Guid?), int? locationX = default(int?), int? locationY = default(int?), int? width = default(int?), int? height = default(int?), int? backColorArgb = default(int?), int? foreColorArgb = default(int?), string fontFamilyName = default(string), double? fontSize = default(double?), FontStyleEnum? fontStyle = default(FontStyleEnum?), FontStretchEnum? fontStretch = default(FontStretchEnum?), FontWeightEnum? fontWeight = default(FontWeightEnum?), int? zOrder = default(int?), int? tabOrder = default(int?), ViewItemTypeEnum? viewItemType = default(ViewItemTypeEnum?))
        {
            this.Id = id;
            this.LocationX = locationX;
            this.LocationY = locationY;
            this.Width = width;
            this.Height = height;
            this.BackColorArgb = backColorArgb;
            this.ForeColorArgb = foreColorArgb;
            this.FontFamilyName = fontFamilyName;
            this.FontSize = fontSize;
            this.FontStyle = fontStyle;
            this.FontStretch = fontStretch;
            this.FontWeight = fontWeight;
            this.ZOrder = zOrder;
            this.TabOrder = tabOrder;
            this.ViewItemType = viewItemType;
        }
        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or Sets LocationX
        /// </summary>
        [DataMember(Name = "LocationX", EmitDefaultValue = false)]
        public int? LocationX { get; set; }

        /// <summary>
        /// Gets or Sets LocationY
        /// </summary>
        [DataMember(Name = "LocationY", EmitDefaultValue = false)]
        public int? LocationY { get; set; }

        /// <summary>
        /// Gets or Sets Width
        /// </summary>
        [DataMember(Name = "Width", EmitDefaultValue = false)]
        public int? Width { get; set; }

        /// <summary>
        /// Gets or Sets Height
        /// </summary>
        [DataMember(Name = "Height", EmitDefaultValue = false)]
        public int? Height { get; set; }

        /// <summary>
        /// Gets or Sets BackColorArgb
        /// </summary>
        [DataMember(Name = "BackColorArgb", EmitDefaultValue = false)]
        public int? BackColorArgb { get; set; }

        /// <summary>
        /// Gets or Sets ForeColorArgb
        /// </summary>
        [DataMember(Name = "ForeColorArgb", EmitDefaultValue = false)]
        public int? ForeColorArgb { get; set; }

        /// <summary>
        /// Gets or Sets FontFamilyName
        /// </summary>
        [DataMember(Name = "FontFamilyName", EmitDefaultValue = false)]
        public string FontFamilyName { get; set; }

        /// <summary>
        /// Gets or Sets FontSize
        /// </summary>
        [DataMember(Name = "FontSize", EmitDefaultValue = false)]
        public double? FontSize { get; set; }

        /// <summary>
        /// Gets or Sets ZOrder
        /// </summary>
        [DataMember(Name = "ZOrder", EmitDefaultValue = false)]
        public int? ZOrder { get; set; }

        /// <summary>
        /// Gets or Sets TabOrder
        /// </summary>
        [DataMember(Name = "TabOrder", EmitDefaultValue = false)]
        public int? TabOrder { get; set; }


        /// <summary>
        /// Gets or Sets ClassName
        /// </summary>
        [DataMember(Name = "ClassName", EmitDefaultValue = false)]
        public string ClassName { get; private set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Nullable members that are unset print as empty text after their labels.
            var sb = new StringBuilder();
            sb.Append("class DisplayItemInformation {\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  LocationX: ").Append(LocationX).Append("\n");
            sb.Append("  LocationY: ").Append(LocationY).Append("\n");
            sb.Append("  Width: ").Append(Width).Append("\n");
            sb.Append("  Height: ").Append(Height).Append("\n");
            sb.Append("  BackColorArgb: ").Append(BackColorArgb).Append("\n");
            sb.Append("  ForeColorArgb: ").Append(ForeColorArgb).Append("\n");
            sb.Append("  FontFamilyName: ").Append(FontFamilyName).Append("\n");
            sb.Append("  FontSize: ").Append(FontSize).Append("\n");
            sb.Append("  FontStyle: ").Append(FontStyle).Append("\n");
            sb.Append("  FontStretch: ").Append(FontStretch).Append("\n");
            sb.Append("  FontWeight: ").Append(FontWeight).Append("\n");
            sb.Append("  ZOrder: ").Append(ZOrder).Append("\n");
            sb.Append("  TabOrder: ").Append(TabOrder).Append("\n");
            sb.Append("  ViewItemType: ").Append(ViewItemType).Append("\n");
            sb.Append("  ClassName: ").Append(ClassName).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // JsonConvert honours the JsonSubtypes converter on the class, so the output carries
            // the ClassName discriminator whenever it has been set.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A non-DisplayItemInformation argument becomes null through "as", so the typed
            // overload returns false for it instead of throwing.
            return this.Equals(input as DisplayItemInformation);
        }

        /// <summary>
        /// Returns true if DisplayItemInformation instances are equal
        /// </summary>
        /// <param name="input">Instance of DisplayItemInformation to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(DisplayItemInformation input)
        {
            if (input == null)
                return false;

            // Each clause treats two nulls as equal and compares values otherwise. ClassName is
            // part of the comparison, so two items whose fields match but whose subtype tags
            // differ are not equal.
            return 
                (
                    this.Id == input.Id ||
                    (this.Id != null &&
                    this.Id.Equals(input.Id))
                ) && 
                (
                    this.LocationX == input.LocationX ||
                    (this.LocationX != null &&
                    this.LocationX.Equals(input.LocationX))
                ) && 
                (
                    this.LocationY == input.LocationY ||
                    (this.LocationY != null &&
                    this.LocationY.Equals(input.LocationY))
                ) && 
                (
                    this.Width == input.Width ||
                    (this.Width != null &&
                    this.Width.Equals(input.Width))
                ) && 
                (
                    this.Height == input.Height ||
                    (this.Height != null &&
                    this.Height.Equals(input.Height))
                ) && 
                (
                    this.BackColorArgb == input.BackColorArgb ||
                    (this.BackColorArgb != null &&
                    this.BackColorArgb.Equals(input.BackColorArgb))
                ) && 
                (
                    this.ForeColorArgb == input.ForeColorArgb ||
                    (this.ForeColorArgb != null &&
                    this.ForeColorArgb.Equals(input.ForeColorArgb))
                ) && 
                (
                    this.FontFamilyName == input.FontFamilyName ||
                    (this.FontFamilyName != null &&
                    this.FontFamilyName.Equals(input.FontFamilyName))
                ) && 
                (
                    this.FontSize == input.FontSize ||
                    (this.FontSize != null &&
                    this.FontSize.Equals(input.FontSize))
                ) && 
                (
                    this.FontStyle == input.FontStyle ||
                    (this.FontStyle != null &&
                    this.FontStyle.Equals(input.FontStyle))
                ) && 
                (
                    this.FontStretch == input.FontStretch ||
                    (this.FontStretch != null &&
                    this.FontStretch.Equals(input.FontStretch))
                ) && 
                (
                    this.FontWeight == input.FontWeight ||
                    (this.FontWeight != null &&
                    this.FontWeight.Equals(input.FontWeight))
                ) && 
                (
                    this.ZOrder == input.ZOrder ||
                    (this.ZOrder != null &&
                    this.ZOrder.Equals(input.ZOrder))
                ) && 
                (
                    this.TabOrder == input.TabOrder ||
                    (this.TabOrder != null &&
                    this.TabOrder.Equals(input.TabOrder))
                ) && 
                (
                    this.ViewItemType == input.ViewItemType ||
                    (this.ViewItemType != null &&
                    this.ViewItemType.Equals(input.ViewItemType))
                ) && 
                (
                    this.ClassName == input.ClassName ||
                    (this.ClassName != null &&
                    this.ClassName.Equals(input.ClassName))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The running product wraps on overflow instead of throwing. For example, 41 * 59 =
            // 2419 after the first member, and the value grows with every member after that.
            unchecked // Overflow is fine, just wrap
            {
                // Null members are skipped rather than mixed in as 0. Members that Equals treats
                // as equal always produce the same hash, which is the rule a hash has to keep.
                var hashCode = 41;
                    if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                    if (this.LocationX != null)
                    hashCode = hashCode * 59 + this.LocationX.GetHashCode();
                    if (this.LocationY != null)
                    hashCode = hashCode * 59 + this.LocationY.GetHashCode();
                    if (this.Width != null)
                    hashCode = hashCode * 59 + this.Width.GetHashCode();
                    if (this.Height != null)
                    hashCode = hashCode * 59 + this.Height.GetHashCode();
                    if (this.BackColorArgb != null)
                    hashCode = hashCode * 59 + this.BackColorArgb.GetHashCode();
                    if (this.ForeColorArgb != null)
                    hashCode = hashCode * 59 + this.ForeColorArgb.GetHashCode();
                    if (this.FontFamilyName != null)
                    hashCode = hashCode * 59 + this.FontFamilyName.GetHashCode();
                    if (this.FontSize != null)
                    hashCode = hashCode * 59 + this.FontSize.GetHashCode();
                    if (this.FontStyle != null)
                    hashCode = hashCode * 59 + this.FontStyle.GetHashCode();
                    if (this.FontStretch != null)
                    hashCode = hashCode * 59 + this.FontStretch.GetHashCode();
                    if (this.FontWeight != null)
                    hashCode = hashCode * 59 + this.FontWeight.GetHashCode();
                    if (this.ZOrder != null)
                    hashCode = hashCode * 59 + this.ZOrder.GetHashCode();
                    if (this.TabOrder != null)
                    hashCode = hashCode * 59 + this.TabOrder.GetHashCode();
                    if (this.ViewItemType != null)
                    hashCode = hashCode * 59 + this.ViewItemType.GetHashCode();
                    if (this.ClassName != null)
                    hashCode = hashCode * 59 + this.ClassName.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // This is an explicit implementation, so it can only be reached through
            // IValidatableObject, for instance from a Validator call.
            return this.BaseValidate(validationContext);
        }
 

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        protected IEnumerable<ValidationResult> BaseValidate(ValidationContext validationContext)
        {
            // The base type has no rules of its own, so validating it always gives an empty
            // result. BaseValidate is protected, which lets subtypes include it in their own
            // checks.
            yield break;
        }
        #region ISeDisplayItemInformation
#pragma warning disable IDE1006
#pragma warning disable S107
        /// <summary>
        /// The engine side cannot hold a null id, so an unset Id reads as Guid.Empty. Setting it
        /// through this interface always stores a value, so a null cannot be restored this way.
        /// </summary>
        System.Guid ISeDisplayItemInformation.Id { get { return Id ?? Guid.Empty; } set { Id = value; } }

        /// <summary>
        /// An unset coordinate reads as 0 on the engine side, so "unset" and "explicitly 0" look
        /// the same there even though Equals tells them apart.
        /// </summary>
        int ISeDisplayItemInformation.LocationX { get { return LocationX.GetValueOrDefault(); } set { LocationX = value; } }

        int ISeDisplayItemInformation.LocationY { get { return LocationY.GetValueOrDefault(); } set { LocationY = value; } }

        int ISeDisplayItemInformation.Width { get { return Width.GetValueOrDefault(); } set { Width = value; } }

        int ISeDisplayItemInformation.Height { get { return Height.GetValueOrDefault(); } set { Height = value; } }

        /// <summary>
        /// The engine sees this colour as a string: the getter turns the stored ARGB int into
        /// "#AARRGGBB" text and falls back to black when unset, and the setter parses the
        /// incoming text with ColorTranslator.FromHtml. A null string is ignored, so assigning null
        /// keeps the previous colour rather than clearing it.
        /// </summary>
        string ISeDisplayItemInformation.BackColorArgb { get { return "#" + (BackColorArgb ?? Color.Black.ToArgb()).ToString("X8"); } set { if (value != null) BackColorArgb = ColorTranslator.FromHtml(value).ToArgb(); } }

        /// <summary>
        /// This works the same way as the back colour, except an unset fore colour reads as white.
        /// The getter's output is "#AARRGGBB" text, which the setter reads back as HTML colour text
        /// on a round trip.
        /// </summary>
        string ISeDisplayItemInformation.ForeColorArgb { get { return "#" + (ForeColorArgb ?? Color.White.ToArgb()).ToString("X8"); } set { if (value != null) ForeColorArgb = ColorTranslator.FromHtml(value).ToArgb(); } }

        /// <summary>
        /// An unset font size reads as 0.0 here and is not rejected; the same nullable-to-default
        /// rule applies as for the integer members.
        /// </summary>
        double ISeDisplayItemInformation.FontSize { get { return FontSize.GetValueOrDefault(); } set { FontSize = value; } }

        /// <summary>
        /// The style converts between the two enum types through ConvertEnum in both directions, so
        /// the two enums must be kept aligned whenever a member is added to either one.
        /// </summary>
        ISeFontStyleEnum ISeDisplayItemInformation.FontStyle { get { return FontStyle.ConvertEnum<ISeFontStyleEnum>(); } set { FontStyle = value.ConvertEnum<FontStyleEnum>(); } }

        /// <summary>
        /// Stretch uses ConvertEnum in both directions just like style, so both enums have to be
        /// extended together.
        /// </summary>
        ISeFontStretchEnum ISeDisplayItemInformation.FontStretch { get { return FontStretch.ConvertEnum<ISeFontStretchEnum>(); } set { FontStretch = value.ConvertEnum<FontStretchEnum>(); } }

        /// <summary>
        /// Weight converts through ConvertEnum too, so FontWeightEnum and ISeFontWeightEnum must
        /// change in step.
        /// </summary>
        ISeFontWeightEnum ISeDisplayItemInformation.FontWeight { get { return FontWeight.ConvertEnum<ISeFontWeightEnum>(); } set { FontWeight = value.ConvertEnum<FontWeightEnum>(); } }

        /// <summary>
        /// An unset stacking order reads as 0 here, just as it does for the position members.
        /// </summary>
        int ISeDisplayItemInformation.ZOrder { get { return ZOrder.GetValueOrDefault(); } set { ZOrder = value; } }

        /// <summary>
        /// An unset tab order reads as 0 here, so several unset items will all report the same tab
        /// position.
        /// </summary>
        int ISeDisplayItemInformation.TabOrder { get { return TabOrder.GetValueOrDefault(); } set { TabOrder = value; } }

#pragma warning restore S107
#pragma warning restore IDE1006
        #endregion
    }
}
