/*
 * Describes a custom field as a data contract: its id, owning event, name, description, value
 * type, parent type, typed defaults, display format and allowed enumeration values, serialized in
 * member order 1 to 11. The class also implements ISeCustomField. Its explicit interface members
 * translate between the contract's own enums and the engine's enums, and copy any string sequence
 * into a list, so one object serves both engine code and serialized data.
 */
#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeCustomField" />
    [DataContract]
    public class CustomField : ISeCustomField
    {
        #region Properties

        /// <inheritdoc cref="ISeCustomField.Id" />
        [DataMember(Order = 1), Required]
        public long Id { get; set; }

        /// <inheritdoc cref="ISeCustomField.EventId" />
        [DataMember(Order = 2), Required]
        public long EventId { get; set; }

        /// <inheritdoc cref="ISeCustomField.Name" />
        [DataMember(Order = 3), Required]
        public string Name { get; set; } = null!;

        /// <inheritdoc cref="ISeCustomField.Description" />
        [DataMember(Order = 4)]
        public string? Description { get; set; } = null!;

        /// <inheritdoc cref="ISeCustomField.ValueType" />
        [DataMember(Order = 5), Required]
        public CustomFieldValueType ValueType { get; set; }

        /// <inheritdoc cref="ISeCustomField.ParentType" />
        [DataMember(Order = 6), Required]
        public CustomFieldParentType ParentType { get; set; }

        /// <inheritdoc cref="ISeCustomField.DefaultStringValue" />
        [DataMember(Order = 7)]
        public string? DefaultStringValue { get; set; } = null!;

        /// <inheritdoc cref="ISeCustomField.DefaultNumberValue" />
        [DataMember(Order = 8)]
        public double? DefaultNumberValue { get; set; }

        /// <inheritdoc cref="ISeCustomField.DefaultTimespanValue" />
        [DataMember(Order = 9)]
        public double? DefaultTimespanValue { get; set; }

        /// <inheritdoc cref="ISeCustomField.DisplayFormat" />
        [DataMember(Order = 10)]
        public string? DisplayFormat { get; set; } = null!;

        /// <inheritdoc cref="ISeCustomField.EnumValues" />
        [DataMember(Order = 11)]
        public List<string>? EnumValues { get; set; }

        #endregion

        #region ISeCustomField Members

        /// <summary>
        /// Values are matched arm by arm on member names rather than cast as numbers, so the
        /// mapping does not depend on both enums using the same numbering.
        /// </summary>
        ISeCustomFieldValueTypeEnum ISeCustomField.ValueType
        {
            // Enumeration, Number and Timespan map directly; every other value, String included,
            // falls to the discard arm and reads as String, so an undefined value such as
            // (CustomFieldValueType)99 comes back as String.
            get => ValueType switch
            {
                CustomFieldValueType.Enumeration => ISeCustomFieldValueTypeEnum.Enumeration,
                CustomFieldValueType.Number => ISeCustomFieldValueTypeEnum.Number,
                CustomFieldValueType.Timespan => ISeCustomFieldValueTypeEnum.Timespan,
                _ => ISeCustomFieldValueTypeEnum.String,
            };
            // The setter mirrors the getter: any engine value outside the three named arms is
            // stored as String, so a type added to either enum without a matching arm here is
            // stored as String.
            set => ValueType = value switch
            {
                ISeCustomFieldValueTypeEnum.Enumeration => CustomFieldValueType.Enumeration,
                ISeCustomFieldValueTypeEnum.Number => CustomFieldValueType.Number,
                ISeCustomFieldValueTypeEnum.Timespan => CustomFieldValueType.Timespan,
                _ => CustomFieldValueType.String,
            };
        }

        /// <summary>
        /// Four members are mapped by name, and Lap is reached only through the discard arm.
        /// </summary>
        ISeCustomFieldParentTypeEnum ISeCustomField.ParentType
        {
            // Any value other than Event, Car, Session or CarSession reads as Lap, including an
            // undefined number.
            get => ParentType switch
            {
                CustomFieldParentType.Event => ISeCustomFieldParentTypeEnum.Event,
                CustomFieldParentType.Car => ISeCustomFieldParentTypeEnum.Car,
                CustomFieldParentType.Session => ISeCustomFieldParentTypeEnum.Session,
                CustomFieldParentType.CarSession => ISeCustomFieldParentTypeEnum.CarSession,
                _ => ISeCustomFieldParentTypeEnum.Lap,
            };
            // Writes use the same fallback: an engine value outside the four named arms is stored
            // as Lap, so both directions need a new arm whenever either enum gains a member.
            set => ParentType = value switch
            {
                ISeCustomFieldParentTypeEnum.Event => CustomFieldParentType.Event,
                ISeCustomFieldParentTypeEnum.Car => CustomFieldParentType.Car,
                ISeCustomFieldParentTypeEnum.Session => CustomFieldParentType.Session,
                ISeCustomFieldParentTypeEnum.CarSession => CustomFieldParentType.CarSession,
                _ => CustomFieldParentType.Lap,
            };
        }

        /// <summary>
        /// Assigning null through the interface stores null; a non-null sequence is copied into a
        /// new list.
        /// </summary>
        IEnumerable<string>? ISeCustomField.EnumValues { get => this.EnumValues; set => this.EnumValues = value?.ToList(); }

        #endregion
    }
}
