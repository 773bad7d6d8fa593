


namespace LorroRix.Client.WebApiProxy
{
    using LorroRix.StrategyEngine.ISe;
    using LorroRix.StrategyEngine.ISe.Model;
    using global::System.Linq;

    #pragma warning disable // Disable all warnings





    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CustomValue : ISeCustomValue
    {
        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Always)]
        public long Id { get; set; }

        [Newtonsoft.Json.JsonProperty("CustomFieldId", Required = Newtonsoft.Json.Required.Always)]
        public long CustomFieldId { get; set; }

        [Newtonsoft.Json.JsonProperty("EventId", Required = Newtonsoft.Json.Required.Always)]
        public long EventId { get; set; }

        [Newtonsoft.Json.JsonProperty("CarId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? CarId { get; set; }

        [Newtonsoft.Json.JsonProperty("SessionId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? SessionId { get; set; }

        [Newtonsoft.Json.JsonProperty("LapNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LapNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("StringValue", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? StringValue { get; set; }

        [Newtonsoft.Json.JsonProperty("NumberValue", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? NumberValue { get; set; }

        [Newtonsoft.Json.JsonProperty("TimespanValue", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? TimespanValue { get; set; }
        [Newtonsoft.Json.JsonProperty("LastUpdateDateUtc", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTime? LastUpdateDateUtc { get; set; }
        

        public CustomValue(long id, long customFieldId, long eventId, long? carId = default, long? sessionId = default, int? lapNumber = default, string? stringValue = default, double? numberValue = default, double? timespanValue = default, System.DateTime? lastUpdateDateUtc = default)
        {
            Id = id;
            CustomFieldId = customFieldId;
            EventId = eventId;
            CarId = carId;
            SessionId = sessionId;
            LapNumber = lapNumber;
            StringValue = stringValue;
            NumberValue = numberValue;
            TimespanValue = timespanValue;
            LastUpdateDateUtc = lastUpdateDateUtc;
        }

        long ISeCustomValue.Id
        {
            get => Id;
            set => Id = value;
        }

        long ISeCustomValue.CustomFieldId
        {
            get => CustomFieldId;
            set => CustomFieldId = value;
        }

        long ISeCustomValue.EventId
        {
            get => EventId;
            set => EventId = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CustomView : ISeCustomView
    {
        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Always)]
        public long Id { get; set; }

        [Newtonsoft.Json.JsonProperty("EventId", Required = Newtonsoft.Json.Required.Always)]
        public long EventId { get; set; }

        [Newtonsoft.Json.JsonProperty("Name", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("Items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DisplayItemCollection? Items { get; set; }

        public CustomView(long id, long eventId, string name = default, DisplayItemCollection? items = default)
        {
            Id = id;
            EventId = eventId;
            Name = name;
            Items = items;
        }

        long ISeCustomView.Id
        {
            get => Id;
            set => Id = value;
        }

        long ISeCustomView.EventId
        {
            get => EventId;
            set => EventId = value;
        }

        ISeDisplayItemCollection? ISeCustomView.Items
        {
            get => Items;
            set => Items = (DisplayItemCollection)value;
        }

        void ISeCustomView.AddDisplayFieldInformation(ISeDisplayFieldInformation displayField)
        {
            AddDisplayFieldInformation(displayField);
        }

        protected void AddDisplayFieldInformation(ISeDisplayFieldInformation displayField)
        {
            Items ??= new DisplayItemCollection();
            Items.CustomFields ??= new System.Collections.Generic.List<DisplayFieldInformation>();
            Items.CustomFields.Add((DisplayFieldInformation)displayField);
        }

        void ISeCustomView.AddDisplayImageInformation(ISeDisplayImageInformation displayImage)
        {
            AddDisplayImageInformation(displayImage);
        }

        protected void AddDisplayImageInformation(ISeDisplayImageInformation displayImage)
        {
            Items ??= new DisplayItemCollection();
            Items.Images ??= new System.Collections.Generic.List<DisplayImageInformation>();
            Items.Images.Add((DisplayImageInformation)displayImage);
        }

        void ISeCustomView.AddDisplayLabelInformation(ISeDisplayLabelInformation displayLabel)
        {
            AddDisplayLabelInformation(displayLabel);
        }

        protected void AddDisplayLabelInformation(ISeDisplayLabelInformation displayLabel)
        {
            Items ??= new DisplayItemCollection();
            Items.Labels ??= new System.Collections.Generic.List<DisplayLabelInformation>();
            Items.Labels.Add((DisplayLabelInformation)displayLabel);
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DisplayFieldInformation : ISeDisplayFieldInformation, ISeDisplayItemInformation
    {
        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid? Id { get; set; }

        [Newtonsoft.Json.JsonProperty("LocationX", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationX { get; set; }

        [Newtonsoft.Json.JsonProperty("LocationY", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationY { get; set; }

        [Newtonsoft.Json.JsonProperty("Width", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Width { get; set; }

        [Newtonsoft.Json.JsonProperty("Height", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Height { get; set; }

        [Newtonsoft.Json.JsonProperty("BackColorArgb", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? BackColorArgb { get; set; }

        [Newtonsoft.Json.JsonProperty("ForeColorArgb", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? ForeColorArgb { get; set; }

        [Newtonsoft.Json.JsonProperty("FontFamilyName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? FontFamilyName { get; set; }

        [Newtonsoft.Json.JsonProperty("FontSize", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? FontSize { get; set; }

        [Newtonsoft.Json.JsonProperty("FontStyle", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayFieldInformationFontStyle? FontStyle { get; set; }

        [Newtonsoft.Json.JsonProperty("FontStretch", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayFieldInformationFontStretch? FontStretch { get; set; }

        [Newtonsoft.Json.JsonProperty("FontWeight", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayFieldInformationFontWeight? FontWeight { get; set; }

        [Newtonsoft.Json.JsonProperty("ZOrder", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? ZOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("TabOrder", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TabOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("CustomFieldId", Required = Newtonsoft.Json.Required.Always)]
        public long CustomFieldId { get; set; }

        [Newtonsoft.Json.JsonProperty("ViewItemType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayFieldInformationViewItemType? ViewItemType { get; set; }

        [Newtonsoft.Json.JsonProperty("MinValue", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? MinValue { get; set; }

        [Newtonsoft.Json.JsonProperty("MaxValue", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? MaxValue { get; set; }

        public DisplayFieldInformation(System.Guid? id, int? locationX = default, int? locationY = default, int? width = default, int? height = default, string? backColorArgb = default, string? foreColorArgb = default, string? fontFamilyName = default, double? fontSize = default, DisplayFieldInformationFontStyle? fontStyle = default, DisplayFieldInformationFontStretch? fontStretch = default, DisplayFieldInformationFontWeight? fontWeight = default, int? zOrder = default, int? tabOrder = default, long customFieldId = 0L, DisplayFieldInformationViewItemType? viewItemType = default, double? minValue = default, double? maxValue = default)
        {
            Id = id;
            LocationX = locationX;
            LocationY = locationY;
            Width = width;
            Height = height;
            BackColorArgb = backColorArgb;
            ForeColorArgb = foreColorArgb;
            FontFamilyName = fontFamilyName;
            FontSize = fontSize;
            FontStyle = fontStyle;
            FontStretch = fontStretch;
            FontWeight = fontWeight;
            ZOrder = zOrder;
            TabOrder = tabOrder;
            CustomFieldId = customFieldId;
            ViewItemType = viewItemType;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        long ISeDisplayFieldInformation.CustomFieldId
        {
            get => CustomFieldId;
            set => CustomFieldId = value;
        }

        ISeViewItemTypeEnum ISeDisplayFieldInformation.ViewItemType
        {
            get => ((System.Enum)ViewItemType).ConvertEnum<ISeViewItemTypeEnum>();
            set => ViewItemType = ((System.Enum)value).ConvertEnum<DisplayFieldInformationViewItemType>();
        }

        System.Guid ISeDisplayItemInformation.Id
        {
            get => Id ?? System.Guid.Empty;
            set => Id = value;
        }

        int ISeDisplayItemInformation.LocationX
        {
            get => LocationX ?? default;
            set => LocationX = value;
        }

        int ISeDisplayItemInformation.LocationY
        {
            get => LocationY ?? default;
            set => LocationY = value;
        }

        int ISeDisplayItemInformation.Width
        {
            get => Width ?? default;
            set => Width = value;
        }

        int ISeDisplayItemInformation.Height
        {
            get => Height ?? default;
            set => Height = value;
        }

        string ISeDisplayItemInformation.BackColorArgb
        {
            get => BackColorArgb;
            set => BackColorArgb = value;
        }

        string ISeDisplayItemInformation.ForeColorArgb
        {
            get => ForeColorArgb;
            set => ForeColorArgb = value;
        }

        double ISeDisplayItemInformation.FontSize
        {
            get => FontSize ?? default;
            set => FontSize = value;
        }

        ISeFontStyleEnum ISeDisplayItemInformation.FontStyle
        {
            get => ((System.Enum)FontStyle).ConvertEnum<ISeFontStyleEnum>();
            set => FontStyle = ((System.Enum)value).ConvertEnum<DisplayFieldInformationFontStyle>();
        }

        ISeFontStretchEnum ISeDisplayItemInformation.FontStretch
        {
            get => ((System.Enum)FontStretch).ConvertEnum<ISeFontStretchEnum>();
            set => FontStretch = ((System.Enum)value).ConvertEnum<DisplayFieldInformationFontStretch>();
        }

        ISeFontWeightEnum ISeDisplayItemInformation.FontWeight
        {
            get => ((System.Enum)FontWeight).ConvertEnum<ISeFontWeightEnum>();
            set => FontWeight = ((System.Enum)value).ConvertEnum<DisplayFieldInformationFontWeight>();
        }

        int ISeDisplayItemInformation.ZOrder
        {
            get => ZOrder ?? default;
            set => ZOrder = value;
        }

        int ISeDisplayItemInformation.TabOrder
        {
            get => TabOrder ?? default;
            set => TabOrder = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DisplayImageInformation : ISeDisplayImageInformation, ISeDisplayItemInformation
    {
        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid? Id { get; set; }

        [Newtonsoft.Json.JsonProperty("LocationX", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationX { get; set; }

        [Newtonsoft.Json.JsonProperty("LocationY", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationY { get; set; }

        [Newtonsoft.Json.JsonProperty("Width", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Width { get; set; }

        [Newtonsoft.Json.JsonProperty("Height", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Height { get; set; }

        [Newtonsoft.Json.JsonProperty("BackColorArgb", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? BackColorArgb { get; set; }

        [Newtonsoft.Json.JsonProperty("ForeColorArgb", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? ForeColorArgb { get; set; }

        [Newtonsoft.Json.JsonProperty("FontFamilyName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? FontFamilyName { get; set; }

        [Newtonsoft.Json.JsonProperty("FontSize", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? FontSize { get; set; }

        [Newtonsoft.Json.JsonProperty("FontStyle", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayImageInformationFontStyle? FontStyle { get; set; }

        [Newtonsoft.Json.JsonProperty("FontStretch", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayImageInformationFontStretch? FontStretch { get; set; }

        [Newtonsoft.Json.JsonProperty("FontWeight", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DisplayImageInformationFontWeight? FontWeight { get; set; }

        [Newtonsoft.Json.JsonProperty("ZOrder", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? ZOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("TabOrder", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TabOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("Image", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public byte[] Image { get; set; }

        public DisplayImageInformation(System.Guid? id, int? locationX = default, int? locationY = default, int? width = default, int? height = default, string? backColorArgb = default, string? foreColorArgb = default, string? fontFamilyName = default, double? fontSize = default, DisplayImageInformationFontStyle? fontStyle = default, DisplayImageInformationFontStretch? fontStretch = default, DisplayImageInformationFontWeight? fontWeight = default, int? zOrder = default, int? tabOrder = default, byte[] image = default)
        {
            Id = id;
            LocationX = locationX;
            LocationY = locationY;
            Width = width;
            Height = height;
            BackColorArgb = backColorArgb;
            ForeColorArgb = foreColorArgb;
            FontFamilyName = fontFamilyName;
            FontSize = fontSize;
            FontStyle = fontStyle;
            FontStretch = fontStretch;
            FontWeight = fontWeight;
            ZOrder = zOrder;
            TabOrder = tabOrder;
            Image = image;
        }

        System.Guid ISeDisplayItemInformation.Id
        {
            get => Id ?? System.Guid.Empty;
            set => Id = value;
        }

        int ISeDisplayItemInformation.LocationX
        {
            get => LocationX ?? default;
            set => LocationX = value;
        }

        int ISeDisplayItemInformation.LocationY
        {
            get => LocationY ?? default;
            set => LocationY = value;
        }

        int ISeDisplayItemInformation.Width
        {
            get => Width ?? default;
            set => Width = value;
        }

        int ISeDisplayItemInformation.Height
        {
            get => Height ?? default;
            set => Height = value;
        }

        string ISeDisplayItemInformation.BackColorArgb
        {
            get => BackColorArgb;
            set => BackColorArgb = value;
        }

        string ISeDisplayItemInformation.ForeColorArgb
        {
            get => ForeColorArgb;
            set => ForeColorArgb = value;
        }

        double ISeDisplayItemInformation.FontSize
        {
            get => FontSize ?? default;
            set => FontSize = value;
        }

        ISeFontStyleEnum ISeDisplayItemInformation.FontStyle
        {
            get => ((System.Enum)FontStyle).ConvertEnum<ISeFontStyleEnum>();
            set => FontStyle = ((System.Enum)value).ConvertEnum<DisplayImageInformationFontStyle>();
        }

        ISeFontStretchEnum ISeDisplayItemInformation.FontStretch
        {
            get => ((System.Enum)FontStretch).ConvertEnum<ISeFontStretchEnum>();
            set => FontStretch = ((System.Enum)value).ConvertEnum<DisplayImageInformationFontStretch>();
        }

        ISeFontWeightEnum ISeDisplayItemInformation.FontWeight
        {
            get => ((System.Enum)FontWeight).ConvertEnum<ISeFontWeightEnum>();
            set => FontWeight = ((System.Enum)value).ConvertEnum<DisplayImageInformationFontWeight>();
        }

        int ISeDisplayItemInformation.ZOrder
        {
            get => ZOrder ?? default;
            set => ZOrder = value;
        }

        int ISeDisplayItemInformation.TabOrder
        {
            get => TabOrder ?? default;
            set => TabOrder = value;
        }
    }
}

#pragma warning restore // Restore all warnings
