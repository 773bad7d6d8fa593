/*
 * Reorders DevExpress property grid rows by the PropertyOrderAttribute on the selected object's
 * properties, for use from the grid's sorting event. It uses reflection to build a map from order
 * number to property name. It then walks that map in ascending order and picks each matching row
 * by FullName. The event is marked handled so the grid shows that list.
 */
using Atom.Core.Editors;
using DevExpress.Xpf.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace LorroRix.Client.View.Helpers
{
    public static class PropertyGridExMethods
    {
        /// <summary>
        /// Sort items in property grid by PropertyOrderAttribute.
        /// </summary>
        /// <param name="propGrid">Selected grid</param>
        /// <param name="args">property grid on sorting arguments.</param>
        public static void SortByOrderAttribute(this PropertyGridControl propGrid, PropertyGridSortingEventArgs args)
        {
            try
            {
                if (propGrid.SelectedObject == null || args.SourceCollection == null)
                    return;

                // Collections made only of category rows are left to the grid's default sorting.
                if (args.SourceCollection.All(rowInfo => rowInfo is CategoryRowInfo))
                    return;

                // Get customattributes where an orderAttribute exists and load the order number and the property name into the sorted list
                SortedList<int, string> orderedProperties = new SortedList<int, string>();

                // The SortedList keys are the order numbers, so two properties with the same order
                // make Add throw. The catch then leaves the grid's own sorting in place.
                foreach (PropertyInfo pInfo in propGrid.SelectedObject.GetType().GetProperties())
                {
                    object attr = pInfo.GetCustomAttributes(false).FirstOrDefault(a => a is PropertyOrderAttribute);

                    if (attr != null)
                    {
                        PropertyOrderAttribute orderAttr = attr as PropertyOrderAttribute;
                        if (orderAttr != null)
                            orderedProperties.Add(orderAttr.Order, pInfo.Name);
                    }
                }

                // Sort properties
                IEnumerable<RowInfo> itemSource = args.SourceCollection.ToList();
                var rowsOrdered = new List<RowInfo>();

                foreach (KeyValuePair<int, string> pairs in orderedProperties)
                {
                    // Rows whose property has no order attribute never get added, so they drop out
                    // of the result.
                    RowInfo row = itemSource.FirstOrDefault(r => r.FullName == pairs.Value);
                    if (row != null)
                        rowsOrdered.Add((row));
                }

                args.ResultCollection = rowsOrdered;
                args.Handled = true;
            }
            catch (Exception)
            {
                args.Handled = false;
            }
        }
    }
}
