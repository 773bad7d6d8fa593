using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

using LorroRix.StrategyEngine.ISe;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApiProxy.Model
{ 
    /// <summary>
    /// This data contract is used both for the web service payload and as the engine's display item
    /// through explicit interface members. The public nullable properties mirror the wire format.
    /// The explicit ISe members give the engine non-null values with defaults.
    /// </summary>
    [DataContract]
    public class DisplayFieldInformation : IEquatable<DisplayFieldInformation>, IValidatableObject, ISeDisplayFieldInformation, ISeDisplayItemInformation
    {
        /// <summary>
        /// Font Style for a common text element.
        /// </summary>
        /// <value>Font Style for a common text element.</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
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
            UltraExpanded = 9        }

        /// <summary>
        /// Gets or Sets FontStretch
        /// </summary>
        [DataMember(Name = "FontStretch", EmitDefaultValue = false)]
        public FontStretchEnum? FontStretch { get; set; }
        /// <summary>
        /// Font Style for a common text element.
        /// </summary>
        /// <value>Font Style for a common text element.</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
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
            Oblique = 3        }

        /// <summary>
        /// Gets or Sets FontStyle
        /// </summary>
        [DataMember(Name = "FontStyle", EmitDefaultValue = false)]
        public FontStyleEnum? FontStyle { get; set; }
        /// <summary>
        /// Font Style for a common text element.
        /// </summary>
        /// <value>Font Style for a common text element.</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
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
            Black = 9        }

        /// <summary>
        /// Gets or Sets FontWeight
        /// </summary>
        [DataMember(Name = "FontWeight", EmitDefaultValue = false)]
        public FontWeightEnum? FontWeight { get; set; }
        /// <summary>
        /// Determines how the custom field should be displayed and allows the user and the system to enter the corresponding values for it.
        /// </summary>
        /// <value>Determines how the custom field should be displayed and allows the user and the system to enter the corresponding values for it.</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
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
            CircularModel = 6,
            /// <summary>
            /// Enum ComboboxEnum for Combobox
            /// </summary>
            [EnumMember(Value = "Combobox")]
            Combobox = 7        }

        /// <summary>
        /// Gets or Sets ViewItemType
        /// </summary>
        [DataMember(Name = "ViewItemType", EmitDefaultValue = false)]
        public ViewItemTypeEnum? ViewItemType { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayFieldInformation" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected DisplayFieldInformation() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayFieldInformation" /> class.
        /// </summary>
        /// <param name="id">Inner Guid of the view item. (required).</param>
        /// <param name="locationX">X coordinate of the view item location. (required).</param>
        /// <param name="locationY">Y coordinate of the view item location. (required).</param>
        /// <param name="width">Horizontal extension of the view item. (required).</param>
        /// <param name="height">Vertical extension of the view item. (required).</param>
        /// <param name="backColorArgb">Hexadecimal ARGB-color of the view items
        /// background.
        /// Examples:
        /// &gt; #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// &gt; #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// &gt; #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;) (required).</param>
        /// <param name="foreColorArgb">Hexadecimal ARGB-color of the view items
        /// foreground.
        /// Examples:
        /// &gt; #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// &gt; #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// &gt; #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;) (required).</param>
        /// <param name="fontFamilyName">Font family name of the font which is used to display text in the view item. (required).</param>
        /// <param name="fontSize">Font size in pixel on which the fonts of the view item is rendered. (required).</param>
        /// <param name="fontStyle">fontStyle (required).</param>
        /// <param name="fontStretch">fontStretch (required).</param>
        /// <param name="fontWeight">fontWeight (required).</param>
        /// <param name="zOrder">Z-axial sorting of the view item. (required).</param>
        /// <param name="tabOrder">Tab sorting of the view item. (required).</param>
        /// <param name="customFieldId">Unique identifier of the linked custom field. If not settable missing or set to -1 no custom field is linked to this view item. (required).</param>
        /// <param name="viewItemType">viewItemType (required).</param>
        /// <param name="minValue">If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the minValue is the minimal displayed value. (required).</param>
        /// <param name="maxValue">If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the maxValue is the maximal displayed value. (required).</param>
        public DisplayFieldInformation(Guid? id = default(Guid?), int? locationX = default(int?), int? locationY = default(int?), int? width = default(int?), int? height = default(int?), string backColorArgb = default(string), string foreColorArgb = default(string), string fontFamilyName = default(string), double? fontSize = default(double?), FontStyleEnum? fontStyle = default(FontStyleEnum?), FontStretchEnum? fontStretch = default(FontStretchEnum?), FontWeightEnum? fontWeight = default(FontWeightEnum?), int? zOrder = default(int?), int? tabOrder = default(int?), long? customFieldId = default(long?), ViewItemTypeEnum? viewItemType = default(ViewItemTypeEnum?), double? minValue = default(double?), double? maxValue = default(double?))
        {
            // to ensure "customFieldId" is required (not null)
            if (customFieldId == null)
            {
                // CustomFieldId is the only argument the constructor rejects when null. Every
                // other argument may be null and is stored as is, even though its documentation
                // calls it required.
                throw new InvalidDataException("customFieldId is a required property for DisplayFieldInformation and cannot be null");
            }
            else
            {
                // The check runs before any other assignment, so a failed construction never
                // yields a half-filled object.
                this.CustomFieldId = customFieldId;
            }
            // Id and every property below are stored without checks. Nulls stay nulls and are
            // omitted when the object is serialized.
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
            // The enum arguments keep their numbering from 1, so the default value 0 matches no
            // member. An unset enum is therefore only represented by null, never by a zero member.
            this.ViewItemType = viewItemType;
            // MinValue and MaxValue are stored independently. Nothing here requires MinValue to be
            // below MaxValue, or either to be set for the LinearModel and CircularModel types that
            // use them.
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }
        
        /// <summary>
        /// Inner Guid of the view item.
        /// </summary>
        /// <value>Inner Guid of the view item.</value>
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        /// <summary>
        /// X coordinate of the view item location.
        /// </summary>
        /// <value>X coordinate of the view item location.</value>
        [DataMember(Name = "LocationX", EmitDefaultValue = false)]
        public int? LocationX { get; set; }

        /// <summary>
        /// Y coordinate of the view item location.
        /// </summary>
        /// <value>Y coordinate of the view item location.</value>
        [DataMember(Name = "LocationY", EmitDefaultValue = false)]
        public int? LocationY { get; set; }

        /// <summary>
        /// Horizontal extension of the view item.
        /// </summary>
        /// <value>Horizontal extension of the view item.</value>
        [DataMember(Name = "Width", EmitDefaultValue = false)]
        public int? Width { get; set; }

        /// <summary>
        /// Vertical extension of the view item.
        /// </summary>
        /// <value>Vertical extension of the view item.</value>
        [DataMember(Name = "Height", EmitDefaultValue = false)]
        public int? Height { get; set; }

        /// <summary>
        /// Hexadecimal ARGB-color of the view items
        /// background.
        /// Examples:
        /// > #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;).
        /// </summary>
        /// <value>Hexadecimal ARGB-color of the view items
        /// background.
        /// Examples:
        /// > #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;).</value>
        [DataMember(Name = "BackColorArgb", EmitDefaultValue = false)]
        public string BackColorArgb { get; set; }

        /// <summary>
        /// Hexadecimal ARGB-color of the view items
        /// foreground.
        /// Examples:
        /// > #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;).
        /// </summary>
        /// <value>Hexadecimal ARGB-color of the view items
        /// foreground.
        /// Examples:
        /// > #ffFF0000 (Alpha&#x3D;FF (255); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #33FF0000 (Alpha&#x3D;33 (51); Red&#x3D;FF (255); Green&#x3D;00 (0); Blue&#x3D;00 (0))
        /// > #FF0000 (not allowed, has to be provided in standard ARGB Hex format with an alpha value of &#x60;00&#x60; up to &#x60;FF&#x60;).</value>
        [DataMember(Name = "ForeColorArgb", EmitDefaultValue = false)]
        public string ForeColorArgb { get; set; }

        /// <summary>
        /// Font family name of the font which is used to display text in the view item.
        /// </summary>
        /// <value>Font family name of the font which is used to display text in the view item.</value>
        [DataMember(Name = "FontFamilyName", EmitDefaultValue = false)]
        public string FontFamilyName { get; set; }

        /// <summary>
        /// Font size in pixel on which the fonts of the view item is rendered.
        /// </summary>
        /// <value>Font size in pixel on which the fonts of the view item is rendered.</value>
        [DataMember(Name = "FontSize", EmitDefaultValue = false)]
        public double? FontSize { get; set; }

        /// <summary>
        /// Z-axial sorting of the view item.
        /// </summary>
        /// <value>Z-axial sorting of the view item.</value>
        [DataMember(Name = "ZOrder", EmitDefaultValue = false)]
        public int? ZOrder { get; set; }

        /// <summary>
        /// Tab sorting of the view item.
        /// </summary>
        /// <value>Tab sorting of the view item.</value>
        [DataMember(Name = "TabOrder", EmitDefaultValue = false)]
        public int? TabOrder { get; set; }

        /// <summary>
        /// Unique identifier of the linked custom field. If not settable missing or set to -1 no custom field is linked to this view item.
        /// </summary>
        /// <value>Unique identifier of the linked custom field. If not settable missing or set to -1 no custom field is linked to this view item.</value>
        [DataMember(Name = "CustomFieldId", EmitDefaultValue = false)]
        public long? CustomFieldId { get; set; }

        /// <summary>
        /// If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the minValue is the minimal displayed value.
        /// </summary>
        /// <value>If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the minValue is the minimal displayed value.</value>
        [DataMember(Name = "MinValue", EmitDefaultValue = false)]
        public double? MinValue { get; set; }

        /// <summary>
        /// If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the maxValue is the maximal displayed value.
        /// </summary>
        /// <value>If the viewItemType is set to one of &#39;&#39;LinearModel&#39;&#39; or &#39;&#39;CircularModel&#39;&#39; the maxValue is the maximal displayed value.</value>
        [DataMember(Name = "MaxValue", EmitDefaultValue = false)]
        public double? MaxValue { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // The text form is for logging only. A null property prints as an empty value after
            // its label, and doubles print in the current culture, so the output is not meant to
            // be parsed back.
            StringBuilder sb = new StringBuilder();
            sb.Append("class DisplayFieldInformation {\n");
            // The field order follows the declaration order of the properties, which is the same
            // order used by Equals and GetHashCode.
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
            sb.Append("  CustomFieldId: ").Append(CustomFieldId).Append("\n");
            sb.Append("  ViewItemType: ").Append(ViewItemType).Append("\n");
            sb.Append("  MinValue: ").Append(MinValue).Append("\n");
            sb.Append("  MaxValue: ").Append(MaxValue).Append("\n");
            // The trailing newline after the closing brace is part of the format, so concatenated
            // dumps of several objects stay on separate lines.
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft honours the DataMember names and EmitDefaultValue = false, so null
            // properties are left out of the JSON instead of being written as null. The enums are
            // written as their EnumMember names through StringEnumConverter.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any object that is not a DisplayFieldInformation becomes null through the as-cast
            // and so compares unequal. A derived type is accepted and compared on these properties
            // only.
            return this.Equals(input as DisplayFieldInformation);
        }

        /// <summary>
        /// Returns true if DisplayFieldInformation instances are equal
        /// </summary>
        /// <param name="input">Instance of DisplayFieldInformation to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(DisplayFieldInformation input)
        {
            // A null argument is never equal. A reference to this same instance still goes through
            // every property comparison.
            if (input == null)
                return false;

            // Each clause is true when both values are null or both are equal. For the nullable
            // value types, == already covers both cases, and the Equals fallback only matters for
            // the strings. String comparison is ordinal and case-sensitive, so "#FFFF0000" and
            // "#ffFF0000" count as different colours.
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
                    this.CustomFieldId == input.CustomFieldId ||
                    (this.CustomFieldId != null &&
                    this.CustomFieldId.Equals(input.CustomFieldId))
                ) && 
                (
                    this.ViewItemType == input.ViewItemType ||
                    (this.ViewItemType != null &&
                    this.ViewItemType.Equals(input.ViewItemType))
                ) && 
                (
                    this.MinValue == input.MinValue ||
                    (this.MinValue != null &&
                    this.MinValue.Equals(input.MinValue))
                ) && 
                (
                    this.MaxValue == input.MaxValue ||
                    (this.MaxValue != null &&
                    this.MaxValue.Equals(input.MaxValue))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Multiplying by 59 over eighteen fields quickly exceeds int range. The unchecked
            // block lets it wrap instead of throwing, even when the project enables overflow
            // checking.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41 and folds in each non-null property as hashCode * 59 +
                // fieldHash, in declaration order. Null properties are skipped entirely, which is
                // why objects that differ only in which field is set can share a hash. For
                // example, only LocationX = 5 gives 41 * 59 + 5 = 2424, and only LocationY = 5
                // gives 2424 as well. This is allowed, because Equals still tells them apart.
                int hashCode = 41;
                // Nullable value types are hashed through their underlying value once they are
                // known to be non-null, so an int? of 5 contributes 5.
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
                // String hashes are randomised per process in .NET, so this hash code must not be
                // stored or sent to another process.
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
                if (this.CustomFieldId != null)
                    hashCode = hashCode * 59 + this.CustomFieldId.GetHashCode();
                if (this.ViewItemType != null)
                    hashCode = hashCode * 59 + this.ViewItemType.GetHashCode();
                if (this.MinValue != null)
                    hashCode = hashCode * 59 + this.MinValue.GetHashCode();
                if (this.MaxValue != null)
                    hashCode = hashCode * 59 + this.MaxValue.GetHashCode();
                // Every property compared in Equals is also hashed here. Adding a property to one
                // method without the other breaks the rule that equal objects must have equal
                // hashes, and lookups in dictionaries and hash sets go wrong.
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are checked, so DataAnnotations validation always reports this object as
            // valid, whatever its colour strings or value range hold.
            yield break;
        }

        /// <summary>
        /// Unique identifier of the linked custom field. If not settable missing or set to -1 no custom field is linked to this view item.
        /// </summary>
        /// <value>Unique identifier of the linked custom field. If not settable missing or set to -1 no custom field is linked to this view item.</value>
        long ISeDisplayFieldInformation.CustomFieldId 
        { 
            // A missing CustomFieldId reads as -1, which the property documentation treats as "no
            // custom field linked". Objects built through the protected JSON constructor never
            // pass the constructor's null check, so this fallback is what callers see when the
            // service omits the field.
            get => CustomFieldId ?? -1;
            // The engine side always hands over a concrete long. Writing -1 here stores -1 rather
            // than null, so the value is still emitted in JSON and still takes part in Equals and
            // GetHashCode.
            set => CustomFieldId = value; 
        }

        /// <summary>
        /// Determines how the custom field should be displayed and allows the user and the system to enter the corresponding values for it.
        /// </summary>
        /// <value>Determines how the custom field should be displayed and allows the user and the system to enter the corresponding values for it.</value>
        ISeViewItemTypeEnum ISeDisplayFieldInformation.ViewItemType 
        { 
            // The nullable client enum and the engine enum are bridged by ConvertEnum in both
            // directions. Whatever ConvertEnum returns for a null ViewItemType is what the engine
            // receives.
            get => this.ViewItemType.ConvertEnum<ISeViewItemTypeEnum>();
            // Setting through the engine interface overwrites the nullable property, so a value
            // read back from it may differ from what the service originally sent.
            set => this.ViewItemType = value.ConvertEnum<ViewItemTypeEnum>(); 
        }

        /// <summary>
        /// A missing Id surfaces to the engine as Guid.Empty. Engine code cannot tell "no Id" apart
        /// from an all-zero Guid that was actually sent.
        /// </summary>
        Guid ISeDisplayItemInformation.Id { get => Id ?? Guid.Empty; set => Id = value; }
        /// <summary>
        /// Missing coordinates, sizes, ordering and font size become 0 for the engine, here and in
        /// the getters below. Writing back through the interface stores that 0, so the property is
        /// no longer null afterwards.
        /// </summary>
        int ISeDisplayItemInformation.LocationX { get => LocationX ?? 0; set => LocationX = value; }
        int ISeDisplayItemInformation.LocationY { get => LocationY ?? 0; set => LocationY = value; }
        int ISeDisplayItemInformation.Width { get => Width ?? 0; set => Width = value; }
        int ISeDisplayItemInformation.Height { get => Height ?? 0; set => Height = value; }
        /// <summary>
        /// The colour strings pass through unchanged in both directions, null included. No ARGB
        /// format check happens here or in Validate.
        /// </summary>
        string ISeDisplayItemInformation.BackColorArgb { get => BackColorArgb; set => BackColorArgb = value; }
        string ISeDisplayItemInformation.ForeColorArgb { get => ForeColorArgb; set => ForeColorArgb = value; }
        /// <summary>
        /// FontSize is in pixels according to its documentation. A 0 from this getter means the
        /// value was missing, not that a zero size was requested.
        /// </summary>
        double ISeDisplayItemInformation.FontSize { get => FontSize ?? 0; set => FontSize = value; }
        /// <summary>
        /// The font enums use the same ConvertEnum bridge as ViewItemType. Keep each client enum in
        /// step with its engine counterpart when members are added.
        /// </summary>
        ISeFontStyleEnum ISeDisplayItemInformation.FontStyle { get => this.FontStyle.ConvertEnum<ISeFontStyleEnum>(); set => this.FontStyle = value.ConvertEnum<FontStyleEnum>(); }
        ISeFontStretchEnum ISeDisplayItemInformation.FontStretch { get => this.FontStretch.ConvertEnum<ISeFontStretchEnum>(); set => this.FontStretch = value.ConvertEnum<FontStretchEnum>(); }
        ISeFontWeightEnum ISeDisplayItemInformation.FontWeight { get => this.FontWeight.ConvertEnum<ISeFontWeightEnum>(); set => this.FontWeight = value.ConvertEnum<FontWeightEnum>(); }
        /// <summary>
        /// ZOrder and TabOrder default to 0, which sorts an unset item alongside any item
        /// explicitly given 0.
        /// </summary>
        int ISeDisplayItemInformation.ZOrder { get => ZOrder ?? 0; set => ZOrder = value; }
        int ISeDisplayItemInformation.TabOrder { get => TabOrder ?? 0; set => TabOrder = value; }

    }
}
