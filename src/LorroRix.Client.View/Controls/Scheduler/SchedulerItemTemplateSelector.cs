/*
 * Chooses the display template for a scheduler item from the item's runtime type, using seven
 * settable template properties.
 */
using System.Windows;
using System.Windows.Controls;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;

namespace LorroRix.Client.View.Controls.Scheduler
{
    public sealed class SchedulerItemTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate DriverDataTemplate { get; set; }
        public DataTemplate TyreDataTemplate { get; set; }
        public DataTemplate StintDataTemplate { get; set; }
        public DataTemplate CurrentStintDataTemplate { get; set; }
        public DataTemplate LapDataTemplate { get; set; }
        public DataTemplate PitStopDataTemplate { get; set; }
        public DataTemplate BlankDataTemplate { get; set; }
        
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns the template whose item type matches, and that template may itself be null if
        /// its property was never set. Any other object, including null, gets no template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item switch
            {
                DriverItem => DriverDataTemplate,
                TyreItem => TyreDataTemplate,
                StintItem => StintDataTemplate,
                CurrentStintItem => CurrentStintDataTemplate,
                LapItem => LapDataTemplate,
                PitStopItem => PitStopDataTemplate,
                BlankItem => BlankDataTemplate,
                _ => null
            };
        }
        #endregion Public Methods
    }
}
