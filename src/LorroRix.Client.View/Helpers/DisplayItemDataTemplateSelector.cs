/*
 * Picks a DataTemplate for display items by a naming rule: the item's runtime type name plus
 * "_Template" is looked up as a resource from the container.
 */
using LorroRix.Client.ObjectData.ViewModel.DisplayItem;
using System.Windows;
using System.Windows.Controls;

namespace LorroRix.Client.View.Helpers
{
    public class DisplayItemDataTemplateSelector : DataTemplateSelector
    {
        public DisplayItemDataTemplateSelector()
        {
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var itemContainer = container as FrameworkElement;

            if (!(item is DisplayItemBase tmpItem))
                return null;

            var templateName = tmpItem.GetType().Name + "_Template";

            // Example: an item of type TextItem resolves the key TextItem_Template. FindResource
            // throws if no resource with that key can be found.
            return itemContainer.FindResource(templateName) as DataTemplate;
        }
    }
}
