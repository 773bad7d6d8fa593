/*
 * Holds custom field records in a hierarchical read-only dictionary base, with field ids as keys
 * and event ids as parents, and turns fields into grid column view models. Lookups, adds and
 * deletes pass straight to base methods. GetCustomColumns works only on the fields handed to it,
 * not on the stored ones.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.DataManager
{
    /// <summary>
    /// Custom fields stored by id under their event id.
    /// </summary>
    public sealed class CustomFieldManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, CustomField>,
                                        ICustomFieldManager
    {
        public CustomFieldManager()
        {
        }

        /// <summary>
        /// Returns the fields that the base holds under this event id as parent.
        /// </summary>
        public IList<CustomField> GetAllCustomFields(long eventId)
        {
            return base.GetValueByParent(eventId);
        }
        public CustomField GetCustomField(long fieldId)
        {
            return base.GetValue(fieldId);
        }
        /// <summary>
        /// Builds one grid column per field, keyed and sorted by field id. A duplicate field id
        /// makes SortedList.Add throw.
        /// </summary>
        public SortedList<long, ICustomColumn> GetCustomColumns(IEnumerable<CustomField> fields)
        {
            // Null input yields an empty list instead of an exception, and an empty sequence
            // yields one through the loop.
            if (fields == null)
            {
                return new SortedList<long, ICustomColumn>();
            }

            SortedList<long, ICustomColumn> customColumns = new();
            // Sorting first means each SortedList.Add appends at the end rather than inserting in
            // the middle.
            foreach (var field in fields.OrderBy(f => f.Id))
            {
                // Id, name and display format are copied straight from the field, and the data
                // type is chosen below.
                var customCol = new CustomColumnViewModel
                {
                    ColumnId = field.Id,
                    ColumnName = field.Name,
                    DisplayFormat = field.DisplayFormat
                };

                // Value types other than decimal and integer are shown as string columns.
                switch (field.ValueType)
                {
                    case CustomFieldValueType.Number:
                        customCol.ColumnDataType = CustomColumnDataType.Decimal;
                        break;
                    case CustomFieldValueType.INTEGER:
                        customCol.ColumnDataType = CustomColumnDataType.Int;
                        break;
                    default:
                        customCol.ColumnDataType = CustomColumnDataType.String;
                        break;
                }

                // The key is the field id, so fields with ids 7 and 3 come out as keys 3 and 7.
                customColumns.Add(customCol.ColumnId, customCol);
            }

            return customColumns;
        }

        public void SetCustomField(CustomField cf)
        {
            // A null field is ignored silently, so the caller gets no sign that nothing was
            // stored.
            if (cf == null)
                return;

            // The key is the field's own id, the same key that GetCustomField and
            // DeleteCustomField take.
            this.AddValue(cf.Id, cf);
        }
        public void DeleteCustomField(long id)
        {
            this.DeleteValue(id);
        }

        /// <summary>
        /// Removes the fields by their parent event id, unlike DeleteCustomField, which removes a
        /// single field by its id.
        /// </summary>
        public void DeleteAllCustomFieldByEvent(long eventId)
        {
            this.DeleteByParent(eventId);
        }
    }
}
