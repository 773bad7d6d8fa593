namespace LorroRix.Client.WebApiProxy {
    using System = global::System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DisplayItemCollection : global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemCollection {
        
        [Newtonsoft.Json.JsonPropertyAttribute("CustomFields", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<DisplayFieldInformation> CustomFields { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Images", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<DisplayImageInformation> Images { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Labels", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<DisplayLabelInformation> Labels { get; set; }
        
        System.Collections.Generic.IEnumerable<global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayFieldInformation> global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemCollection.CustomFields
        {
            get
            {
                return this.CustomFields;
            }
        }
        
        System.Collections.Generic.IEnumerable<global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayImageInformation> global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemCollection.Images
        {
            get
            {
                return this.Images;
            }
        }
        
        System.Collections.Generic.IEnumerable<global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayLabelInformation> global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemCollection.Labels
        {
            get
            {
                return this.Labels;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DisplayLabelInformation : global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayLabelInformation, global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation {
        public DisplayLabelInformation(global::System.Nullable<global::System.Guid> id, global::System.Nullable<int> locationX = default(global::System.Nullable<int>), global::System.Nullable<int> locationY = default(global::System.Nullable<int>), global::System.Nullable<int> width = default(global::System.Nullable<int>), global::System.Nullable<int> height = default(global::System.Nullable<int>), string backColorArgb = default(string), string foreColorArgb = default(string), string fontFamilyName = default(string), global::System.Nullable<double> fontSize = default(global::System.Nullable<double>), global::System.Nullable<DisplayLabelInformationFontStyle> fontStyle = default(global::System.Nullable<DisplayLabelInformationFontStyle>), global::System.Nullable<DisplayLabelInformationFontStretch> fontStretch = default(global::System.Nullable<DisplayLabelInformationFontStretch>), global::System.Nullable<DisplayLabelInformationFontWeight> fontWeight = default(global::System.Nullable<DisplayLabelInformationFontWeight>), global::System.Nullable<int> zOrder = default(global::System.Nullable<int>), global::System.Nullable<int> tabOrder = default(global::System.Nullable<int>), string labelText = default(string)) {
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
            this.LabelText = labelText;
        }
        
        
        [Newtonsoft.Json.JsonPropertyAttribute("Id", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<global::System.Guid> Id { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("LocationX", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> LocationX { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("LocationY", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> LocationY { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Width", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> Width { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Height", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> Height { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("BackColorArgb", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string BackColorArgb { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("ForeColorArgb", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ForeColorArgb { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("FontFamilyName", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FontFamilyName { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("FontSize", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<double> FontSize { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("FontStyle", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public global::System.Nullable<DisplayLabelInformationFontStyle> FontStyle { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("FontStretch", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public global::System.Nullable<DisplayLabelInformationFontStretch> FontStretch { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("FontWeight", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public global::System.Nullable<DisplayLabelInformationFontWeight> FontWeight { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("ZOrder", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> ZOrder { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("TabOrder", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<int> TabOrder { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("LabelText", Required=Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string LabelText { get; set; }
        
        global::System.Guid global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.Id
        {
            get
            {
                return this.Id ?? global::System.Guid.Empty;
            }
            set
            {
                this.Id = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.LocationX
        {
            get
            {
                return this.LocationX ?? default(int);
            }
            set
            {
                this.LocationX = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.LocationY
        {
            get
            {
                return this.LocationY ?? default(int);
            }
            set
            {
                this.LocationY = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.Width
        {
            get
            {
                return this.Width ?? default(int);
            }
            set
            {
                this.Width = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.Height
        {
            get
            {
                return this.Height ?? default(int);
            }
            set
            {
                this.Height = value;
            }
        }
        
        string global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.BackColorArgb
        {
            get
            {
                return this.BackColorArgb;
            }
            set
            {
                this.BackColorArgb = value;
            }
        }
        
        string global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.ForeColorArgb
        {
            get
            {
                return this.ForeColorArgb;
            }
            set
            {
                this.ForeColorArgb = value;
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.FontSize
        {
            get
            {
                return this.FontSize ?? default(double);
            }
            set
            {
                this.FontSize = value;
            }
        }
        
        global::LorroRix.StrategyEngine.ISe.Model.ISeFontStyleEnum global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.FontStyle
        {
            get
            {
                return global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<global::LorroRix.StrategyEngine.ISe.Model.ISeFontStyleEnum>(this.FontStyle);
            }
            set
            {
                this.FontStyle = global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<LorroRix.Client.WebApiProxy.DisplayLabelInformationFontStyle>(value);
            }
        }
        
        global::LorroRix.StrategyEngine.ISe.Model.ISeFontStretchEnum global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.FontStretch
        {
            get
            {
                return global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<global::LorroRix.StrategyEngine.ISe.Model.ISeFontStretchEnum>(this.FontStretch);
            }
            set
            {
                this.FontStretch = global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<LorroRix.Client.WebApiProxy.DisplayLabelInformationFontStretch>(value);
            }
        }
        
        global::LorroRix.StrategyEngine.ISe.Model.ISeFontWeightEnum global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.FontWeight
        {
            get
            {
                return global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<global::LorroRix.StrategyEngine.ISe.Model.ISeFontWeightEnum>(this.FontWeight);
            }
            set
            {
                this.FontWeight = global::LorroRix.StrategyEngine.ISe.Extensions.ConvertEnum<LorroRix.Client.WebApiProxy.DisplayLabelInformationFontWeight>(value);
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.ZOrder
        {
            get
            {
                return this.ZOrder ?? default(int);
            }
            set
            {
                this.ZOrder = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDisplayItemInformation.TabOrder
        {
            get
            {
                return this.TabOrder ?? default(int);
            }
            set
            {
                this.TabOrder = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Driver : global::LorroRix.StrategyEngine.ISe.Model.ISeDriver {
        
        [Newtonsoft.Json.JsonPropertyAttribute("Id", Required=Newtonsoft.Json.Required.Always)]
        public long Id { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("CarId", Required=Newtonsoft.Json.Required.Always)]
        public long CarId { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Name", Required=Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Class", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Class { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Order", Required=Newtonsoft.Json.Required.Always)]
        public int Order { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("IsUsed", Required=Newtonsoft.Json.Required.Always)]
        public bool IsUsed { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("ProviderId", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ProviderId { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("ShortName", Required=Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string ShortName { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("DriverParameters", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public DriverParameters DriverParameters { get; set; }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.Id
        {
            get
            {
                return this.Id;
            }
            set
            {
                this.Id = value;
            }
        }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.CarId
        {
            get
            {
                return this.CarId;
            }
            set
            {
                this.CarId = value;
            }
        }
        
        string global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.Class
        {
            get
            {
                return this.Class;
            }
            set
            {
                this.Class = value;
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.Order
        {
            get
            {
                return this.Order;
            }
            set
            {
                this.Order = value;
            }
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.IsUsed
        {
            get
            {
                return this.IsUsed;
            }
            set
            {
                this.IsUsed = value;
            }
        }
        
        string global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.ShortName
        {
            get
            {
                return this.ShortName;
            }
            set
            {
                this.ShortName = value;
            }
        }
        
        global::LorroRix.StrategyEngine.ISe.Model.ISeDriverParameters global::LorroRix.StrategyEngine.ISe.Model.ISeDriver.DriverParameters
        {
            get
            {
                return this.DriverParameters as global::LorroRix.StrategyEngine.ISe.Model.ISeDriverParameters;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Event : global::LorroRix.StrategyEngine.ISe.Model.ISeEvent {
        
        [Newtonsoft.Json.JsonPropertyAttribute("Id", Required=Newtonsoft.Json.Required.Always)]
        public long Id { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("DateEvent", Required=Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public System.DateTime DateEvent { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Name", Required=Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Description", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Description { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("LocalTimeOffset", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Nullable<double> LocalTimeOffset { get; set; }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeEvent.Id
        {
            get
            {
                return this.Id;
            }
        }
        
        System.DateTime global::LorroRix.StrategyEngine.ISe.Model.ISeEvent.DateEvent
        {
            get
            {
                return this.DateEvent;
            }
        }
    }
}
