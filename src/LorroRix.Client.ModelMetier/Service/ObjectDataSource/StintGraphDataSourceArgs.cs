/*
 * Carries the stint graph settings to StintGraphDataSource.SetDataSourceArgs. The base is always
 * given a race-time X axis with its remaining options fixed to false or null, and the value type
 * stays a string that is parsed later.
 */
using System.Collections.Generic;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
   public class StintGraphDataSourceArgs : CarGraphDataSourceBaseArgs
   {
      public StintGraphDataSourceArgs(bool showGlobalSelection, bool rangeManualEnabled, bool showWatchedOnly, List<string> selectedCars, string selectedValueType, double? xLastScaleTime) :
         base(AxisType.RaceTime, showGlobalSelection, rangeManualEnabled, showWatchedOnly, false, selectedCars, null, xLastScaleTime, false)
      {
         SelectedValueType = selectedValueType;
      }

      public string SelectedValueType { get; protected set; }
   }
}
