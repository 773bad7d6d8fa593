/*
 * Keeps a scheduler view's saved state in auto-properties: the selector and cursor switches,
 * result ordering, scheduler options, time scale and width, and two car lists. All booleans start
 * false and all reference properties start null. Clone copies the value settings directly, copies
 * the options object through that object's own Clone, and gives the clone new arrays for both car
 * lists.
 */
using Atom.Core.Persistence;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewSchedulerPersistenceData : AtomPersistenceData
    {
        public ViewSchedulerPersistenceData() { }


        public bool ShowCarSelector { get; set; }

        public bool UseGlobalCarSelection { get; set; }

        public bool DisplayCurrentRacetimeCursor { get; set; }

        public bool OrderByRaceResultEnabled { get; set; }

        public SchedulerOptions SchedulerOptions { get; set; }

        public TimeScale TimeScale { get; set; }

        public double TimeScaleWidth { get; set; }

        public string[] SelectedLocalCars { get; set; }

        public string[] SelectedGlobalCarsOrder { get; set; }


        public override object Clone()
        {
            // The as cast gives null when SchedulerOptions is null, and also when its Clone
            // returns an object that is not a SchedulerOptions.
            ViewSchedulerPersistenceData d = new ViewSchedulerPersistenceData()
            {
                ShowCarSelector = ShowCarSelector,
                UseGlobalCarSelection = UseGlobalCarSelection,
                OrderByRaceResultEnabled = OrderByRaceResultEnabled,
                DisplayCurrentRacetimeCursor = DisplayCurrentRacetimeCursor,
                SchedulerOptions = SchedulerOptions?.Clone() as SchedulerOptions,
                TimeScale = TimeScale,
                TimeScaleWidth = TimeScaleWidth,
            };

            // CopyTo fills a same-length array with the same string references. The clone's array
            // can then be reordered or replaced without touching the original.
            if (SelectedLocalCars != null)
            {
                d.SelectedLocalCars = new string[SelectedLocalCars.Length];
                SelectedLocalCars.CopyTo(d.SelectedLocalCars, 0);
            }
            else
            {
                d.SelectedLocalCars = null;
            }

            // The global order list is copied the same way, and CopyTo from index 0 keeps its
            // element order exactly.
            if (SelectedGlobalCarsOrder != null)
            {
                d.SelectedGlobalCarsOrder = new string[SelectedGlobalCarsOrder.Length];
                SelectedGlobalCarsOrder.CopyTo(d.SelectedGlobalCarsOrder, 0);
            }
            else
            {
                d.SelectedGlobalCarsOrder = null;
            }

            return d;
        }
    }
}
