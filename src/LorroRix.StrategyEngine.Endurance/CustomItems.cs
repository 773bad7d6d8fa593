namespace LorroRix.StrategyEngine.Endurance;

using Core;
using ISe.Model;
using ISe.Proxy;

/// <summary>
/// Provides methods to create custom fields and special views for the strategy engine endurance model.
/// </summary>
internal static class CustomItems
{
    /// <summary>
    /// Creates and returns a collection of custom fields used by the strategy engine endurance model.
    /// </summary>
    /// <param name="eventId">The event ID used as the parent for all created custom fields.</param>
    /// <param name="customFieldsProxy">The proxy object used to initialize custom fields.</param>
    /// <returns>
    /// An enumerable collection of the created custom fields.
    /// </returns>
    public static IEnumerable<ISeCustomField> CreateCustomFields(long eventId, ISeCustomFieldsProxy customFieldsProxy)
    {
        // The result is always a list, so callers can enumerate it even when no fields are
        // created.
        List<ISeCustomField> customFields = [];

        // A null proxy gives an empty collection instead of an exception, and nothing is
        // registered.
        if (customFieldsProxy != null)
        {

            // One variable is reused, but each CreateObject call below supplies the object that is
            // filled and added, so the five entries are separate fields.
            ISeCustomField item = null;

            item = customFieldsProxy.CreateObject();
            item.EventId = eventId;
            // This is the only field with a Global parent, so it holds one value for the whole
            // event. The other four have a Car parent and hold one value per car.
            item.Name = CustomFieldNames.CommonParametersInfo;
            item.ValueType = ISeCustomFieldValueTypeEnum.String;
            item.ParentType = ISeCustomFieldParentTypeEnum.Event;
            // This text is the default string value of the field. The same default is used for all
            // five fields.
            item.DefaultStringValue = "Parameters not defined";
            customFields.Add(item);

            item = customFieldsProxy.CreateObject();
            item.EventId = eventId;
            item.Name = CustomFieldNames.CarParametersInfo;
            item.ValueType = ISeCustomFieldValueTypeEnum.String;
            item.ParentType = ISeCustomFieldParentTypeEnum.Car;
            item.DefaultStringValue = "Parameters not defined";
            customFields.Add(item);

            item = customFieldsProxy.CreateObject();
            item.EventId = eventId;
            item.Name = CustomFieldNames.CarVariablesInfo;
            item.ValueType = ISeCustomFieldValueTypeEnum.String;
            item.ParentType = ISeCustomFieldParentTypeEnum.Car;
            item.DefaultStringValue = "Parameters not defined";
            customFields.Add(item);

            item = customFieldsProxy.CreateObject();
            item.EventId = eventId;
            item.Name = CustomFieldNames.CarStintAnalysis;
            item.ValueType = ISeCustomFieldValueTypeEnum.String;
            item.ParentType = ISeCustomFieldParentTypeEnum.Car;
            item.DefaultStringValue = "Parameters not defined";
            customFields.Add(item);

            item = customFieldsProxy.CreateObject();
            item.EventId = eventId;
            item.Name = CustomFieldNames.CarRaceSummary;
            item.ValueType = ISeCustomFieldValueTypeEnum.String;
            item.ParentType = ISeCustomFieldParentTypeEnum.Car;
            item.DefaultStringValue = "Parameters not defined";
            customFields.Add(item);
        }

        return customFields;
    }

    /// <summary>
    /// Custom field names.
    /// </summary>
    public static class CustomFieldNames
    {
        /// <summary>
        /// The views look up field ids by these exact strings through
        /// ManagerCustomFields.GetCustomFieldId. Renaming a constant changes which field a view
        /// resolves to.
        /// </summary>
        public const string CommonParametersInfo = "CommonParametersInfo";

        public const string CarParametersInfo = "CarParametersInfo";

        public const string CarVariablesInfo = "CarVariablesInfo";

        public const string CarStintAnalysis = "CarStintAnalysis";

        public const string CarRaceSummary = "CarRaceSummary";
    }

    /// <summary>
    /// Custom views names.
    /// </summary>
    public static class CustomViewNames
    {
        /// <summary>
        /// These strings become the names of the created views. They are separate from the custom
        /// field names above.
        /// </summary>
        public const string CarParameters = "Car parameters";

        public const string CarVariables = "Car variables";

        public const string Global = "Global";

        public const string StintAnalysis = "Stint analysis";

        public const string RaceSummary = "Race summary";
    }

    /// <summary>
    /// Creates a custom view displaying global parameters information.
    /// </summary>
    /// <param name="eventId">The event identifier associated with the custom view.</param>
    /// <param name="customViewsProxy">The proxy used to create and configure custom views and display field information.</param>
    /// <returns>
    /// An <see cref="ISe.Model.ISeCustomView"/> instance representing the global parameters view, including the
    /// appropriate display field information.
    /// </returns>
    public static ISeCustomView CreateViewGlobal(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        ISeCustomView item = customViewsProxy.CreateObject();
        item.EventId = eventId;
        item.Name = CustomViewNames.Global;

        // The id is resolved by field name, so the field named CommonParametersInfo is expected to
        // be known to ManagerCustomFields before this view is built.
        long customFieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.CommonParametersInfo);
        ISeDisplayFieldInformation displayFieldInfo = customViewsProxy.CreateDisplayFieldInformation();
        // The single display item fills the view from its top-left corner. Only the width and
        // height change between the views.
        displayFieldInfo.LocationX = 0;
        displayFieldInfo.LocationY = 0;
        displayFieldInfo.Width = 400;
        displayFieldInfo.Height = 240;
        // The colours are ARGB hex strings with alpha FF, so both are fully opaque: a near-black
        // background and white text.
        displayFieldInfo.BackColorArgb = "#FF161616";
        displayFieldInfo.ForeColorArgb = "#FFFFFFFF";
        // Consolas is a monospaced font, so characters line up in columns across lines of the
        // shown text.
        displayFieldInfo.FontFamilyName = "Consolas";
        displayFieldInfo.FontSize = 12;
        displayFieldInfo.FontStyle = ISeFontStyleEnum.Normal;
        displayFieldInfo.FontStretch = ISeFontStretchEnum.Normal;
        displayFieldInfo.FontWeight = ISeFontWeightEnum.Normal;
        displayFieldInfo.ZOrder = 1;
        displayFieldInfo.TabOrder = 1;
        displayFieldInfo.CustomFieldId = customFieldId;
        // The field value is displayed as HTML rather than as plain text.
        displayFieldInfo.ViewItemType = ISeViewItemTypeEnum.StringMulti;
        item.AddDisplayFieldInformation(displayFieldInfo);

        return item;
    }

    /// <summary>
    /// Creates a custom view displaying car parameters information.
    /// </summary>
    /// <param name="eventId">The event identifier associated with the custom view.</param>
    /// <param name="customViewsProxy">The proxy used to create and configure custom views and display field information.</param>
    /// <returns>
    /// An <see cref="ISe.Model.ISeCustomView"/> instance representing the car parameters view, including the
    /// appropriate display field information.
    /// </returns>
    public static ISeCustomView CreateViewCarParameters(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        ISeCustomView item = customViewsProxy.CreateObject();
        item.EventId = eventId;
        item.Name = CustomViewNames.CarParameters;

        // The id is resolved through the CarParametersInfo name. This view's height is 120,
        // against 240 for the global view.
        long customFieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.CarParametersInfo);
        ISeDisplayFieldInformation displayFieldInfo = customViewsProxy.CreateDisplayFieldInformation();
        displayFieldInfo.LocationX = 0;
        displayFieldInfo.LocationY = 0;
        displayFieldInfo.Width = 400;
        displayFieldInfo.Height = 120;
        displayFieldInfo.BackColorArgb = "#FF161616";
        displayFieldInfo.ForeColorArgb = "#FFFFFFFF";
        displayFieldInfo.FontFamilyName = "Consolas";
        displayFieldInfo.FontSize = 12;
        displayFieldInfo.FontStyle = ISeFontStyleEnum.Normal;
        displayFieldInfo.FontStretch = ISeFontStretchEnum.Normal;
        displayFieldInfo.FontWeight = ISeFontWeightEnum.Normal;
        displayFieldInfo.ZOrder = 1;
        displayFieldInfo.TabOrder = 1;
        displayFieldInfo.CustomFieldId = customFieldId;
        displayFieldInfo.ViewItemType = ISeViewItemTypeEnum.StringMulti;
        item.AddDisplayFieldInformation(displayFieldInfo);

        return item;
    }

    /// <summary>
    /// Creates a custom view displaying car variables information.
    /// </summary>
    /// <param name="eventId">The event identifier associated with the custom view.</param>
    /// <param name="customViewsProxy">The proxy used to create and configure custom views and display field information.</param>
    /// <returns>
    /// An <see cref="ISe.Model.ISeCustomView"/> instance representing the car variables view, including the
    /// appropriate display field information.
    /// </returns>
    public static ISeCustomView CreateViewCarVariables(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        ISeCustomView item = customViewsProxy.CreateObject();
        item.EventId = eventId;
        item.Name = CustomViewNames.CarVariables;

        // This is the tallest view, at 520. It shows the per-car CarVariablesInfo field.
        long customFieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.CarVariablesInfo);
        ISeDisplayFieldInformation displayFieldInfo = customViewsProxy.CreateDisplayFieldInformation();
        displayFieldInfo.LocationX = 0;
        displayFieldInfo.LocationY = 0;
        displayFieldInfo.Width = 400;
        displayFieldInfo.Height = 520;
        displayFieldInfo.BackColorArgb = "#FF161616";
        displayFieldInfo.ForeColorArgb = "#FFFFFFFF";
        displayFieldInfo.FontFamilyName = "Consolas";
        displayFieldInfo.FontSize = 12;
        displayFieldInfo.FontStyle = ISeFontStyleEnum.Normal;
        displayFieldInfo.FontStretch = ISeFontStretchEnum.Normal;
        displayFieldInfo.FontWeight = ISeFontWeightEnum.Normal;
        displayFieldInfo.ZOrder = 1;
        displayFieldInfo.TabOrder = 1;
        displayFieldInfo.CustomFieldId = customFieldId;
        displayFieldInfo.ViewItemType = ISeViewItemTypeEnum.StringMulti;
        item.AddDisplayFieldInformation(displayFieldInfo);

        return item;
    }

    /// <summary>
    /// Creates a custom view that visualizes stint analysis information for a race event.
    /// </summary>
    /// <remarks>The created view includes field information necessary for displaying stint analysis for each car. The view uses specific styling and layout values to ensure consistent presentation.</remarks>
    /// <param name="eventId">The unique identifier of the race event for which to create the custom view.</param>
    /// <param name="customViewsProxy">The proxy used to register and configure the custom view within the data system.</param>
    /// <returns>An <see cref="ISe.Model.ISeCustomView"/> instance representing the newly created stint analysis view, including all required field display information.</returns>
    public static ISeCustomView CreateViewStintAnalysis(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        ISeCustomView item = customViewsProxy.CreateObject();
        item.EventId = eventId;
        item.Name = CustomViewNames.StintAnalysis;

        // This is the narrowest view, 270 wide, bound to the per-car CarStintAnalysis field.
        long customFieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.CarStintAnalysis);
        ISeDisplayFieldInformation displayFieldInfo = customViewsProxy.CreateDisplayFieldInformation();
        displayFieldInfo.LocationX = 0;
        displayFieldInfo.LocationY = 0;
        displayFieldInfo.Width = 270;
        displayFieldInfo.Height = 200;
        displayFieldInfo.BackColorArgb = "#FF161616";
        displayFieldInfo.ForeColorArgb = "#FFFFFFFF";
        displayFieldInfo.FontFamilyName = "Consolas";
        displayFieldInfo.FontSize = 12;
        displayFieldInfo.FontStyle = ISeFontStyleEnum.Normal;
        displayFieldInfo.FontStretch = ISeFontStretchEnum.Normal;
        displayFieldInfo.FontWeight = ISeFontWeightEnum.Normal;
        displayFieldInfo.ZOrder = 1;
        displayFieldInfo.TabOrder = 1;
        displayFieldInfo.CustomFieldId = customFieldId;
        displayFieldInfo.ViewItemType = ISeViewItemTypeEnum.StringMulti;
        item.AddDisplayFieldInformation(displayFieldInfo);

        return item;
    }

    /// <summary>
    /// Creates a custom view used to display the race summary information.
    /// </summary>
    /// <remarks>The method initializes the view with predefined layout, style, and field display settings
    /// appropriate for displaying race summary data. The returned view can be added to an event's custom UI
    /// configuration.</remarks>
    /// <param name="eventId">The identifier of the event for which the custom view is created.</param>
    /// <param name="customViewsProxy">The proxy used to create the custom view and configure its display field information.</param>
    /// <returns>An <see cref="ISe.Model.ISeCustomView"/> instance representing the initialized race summary view, including
    /// its display field information.</returns>
    public static ISeCustomView CreateViewRaceSummary(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        ISeCustomView item = customViewsProxy.CreateObject();
        item.EventId = eventId;
        item.Name = CustomViewNames.RaceSummary;

        // This view is bound to the per-car CarRaceSummary field and is 300 by 150.
        long customFieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.CarRaceSummary);
        ISeDisplayFieldInformation displayFieldInfo = customViewsProxy.CreateDisplayFieldInformation();
        displayFieldInfo.LocationX = 0;
        displayFieldInfo.LocationY = 0;
        displayFieldInfo.Width = 300;
        displayFieldInfo.Height = 150;
        displayFieldInfo.BackColorArgb = "#FF161616";
        displayFieldInfo.ForeColorArgb = "#FFFFFFFF";
        displayFieldInfo.FontFamilyName = "Consolas";
        displayFieldInfo.FontSize = 12;
        displayFieldInfo.FontStyle = ISeFontStyleEnum.Normal;
        displayFieldInfo.FontStretch = ISeFontStretchEnum.Normal;
        displayFieldInfo.FontWeight = ISeFontWeightEnum.Normal;
        displayFieldInfo.ZOrder = 1;
        displayFieldInfo.TabOrder = 1;
        displayFieldInfo.CustomFieldId = customFieldId;
        displayFieldInfo.ViewItemType = ISeViewItemTypeEnum.StringMulti;
        item.AddDisplayFieldInformation(displayFieldInfo);

        return item;
    }
}
