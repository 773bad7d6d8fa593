/*
 * Builds per-car DataTables that plot stint statistics against race time for a graph. SetData
 * walks the results of the calculation service, turns each stint to show into a StintViewModel
 * through CreateStintViewModel, and hands it to AddData, which writes one row per point through
 * _AddValue into the table registered for that car. Every table uses the column layout from
 * CreateDataTable and shares the lock _lockSyncDatatable, and FilterData then narrows the shared
 * view to the latest X window. InitServices must run before SetData, and the selected value type
 * decides both which statistic is plotted and the type of the Y column.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using Atom.Core;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
   public class StintGraphDataSource : CarGraphDataSourceBase
   {
      /// <summary>
      /// Run index of the stint's end point. The trailing break point uses this plus one, which
      /// reaches int.MaxValue without overflowing, and both stay above any per-lap index.
      /// </summary>
      private const int NUM_STINT_RESULT_LAST_POINT = int.MaxValue - 1;

      private static readonly string _columnTimeX = TextLookup.jm(1470140047);
      private static readonly string _columnTimeY = TextLookup.jm(1470140062);
      private static readonly string _columnStint = TextLookup.jm(1470139768);
      private static readonly string _columnStintViewModel = TextLookup.jm(1470139542);
      private static readonly string _columnStintCountTable = TextLookup.jm(1470139549);

      private IServiceCalculation _srvCalcul;
      private StintValueType _selectedValueType;

      public StintGraphDataSource() : base()
      {
      }


      public ObservableCollection<Tuple<StintValueType, string>> ValueTypes { get; } = new ObservableCollection<Tuple<StintValueType, string>>();

      /// <summary>
      /// The setter only stores the value; tables already built keep their Y column type and their
      /// rows.
      /// </summary>
      public StintValueType SelectedValueType
      {
         get { return _selectedValueType; }
         set
         {
            if (!Equals(_selectedValueType, value))
            {
               _selectedValueType = value;
            }
         }
      }

      /// <summary>
      /// Passes the shared services to the base, keeps the calculation service that SetData reads,
      /// and resets the value type to Average on each call.
      /// </summary>
      public void InitServices(IServiceContextSelector srvCtx, IServiceTimes srvTimes,
                               IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection,
                               IServiceCalculation srvCalcul)
      {
         this.InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection);
         _srvCalcul = srvCalcul;

         _selectedValueType = StintValueType.Average;
      }

      /// <summary>
      /// A null args is ignored entirely. If args is of another type, or its string does not parse
      /// as a StintValueType, the previous selection stays.
      /// </summary>
      public override void SetDataSourceArgs(CarGraphDataSourceBaseArgs args)
      {
         if (args != null)
         {
            base.SetDataSourceArgs(args);

            if (args is StintGraphDataSourceArgs lapArgs && Enum.TryParse<StintValueType>(lapArgs.SelectedValueType, out var svt))
            {
               _selectedValueType = svt;
            }
         }
      }

      public override string GetGraphName()
      {
         try
         {
            // Looks up the label paired with the current value type. With no match or an empty
            // label, the plain name "Stint" is returned.
            var selValue = ValueTypes.FirstOrDefault(x => _SelectedValueTypeEquality(x));
            if (!string.IsNullOrEmpty(selValue?.Item2))
               return $"Stint {selValue.Item2}";
         }
         catch (Exception ex)
         {
            Logger.Warn($"{GetType().Name}: Can't get ValueType name [{ex.Message}");
         }

         return "Stint";
      }

      public override DataTable CreateDataTable(string name)
      {
         // The Y column type is fixed here: double only for standard deviation and DateTime for
         // every other value type, so _AddValue must produce an object of the matching type.
         var dt = new DataTable(name)
         {
            Columns =
                   {
                      { _columnTimeX, typeof(double) },
                      { _columnTimeY, IsSelectedValueTypeNumeric() ? typeof(double) : typeof(DateTime) },
                      { _columnStint, typeof(int) },
                      { _columnStintViewModel, typeof(StintViewModel) },
                      { _columnStintCountTable, typeof(int) },
                   },
         };

         return dt;
      }

      /// <summary>
      /// Rows are always appended because forceNew is true, so no existing row is reused.
      /// Exceptions are logged as warnings and swallowed.
      /// </summary>
      public override void SetData()
      {
         try
         {
            // On parcourt les stint uniquement sur les cars qu'on affiche
            var calcul = _srvCalcul.CalculResultByCarManager.GetAllCalculationResultNotNull();
            if (!calcul.IsNullOrEmpty())
            {
               foreach (CalculationResult calcRes in calcul)
               {
                  if (!calcRes.StintResults.IsNullOrEmpty())
                  {
                     // With ShowWatchedOnly set, only cars present in _carsOrDrivers are plotted,
                     // and extrapolated stints appear only when _showExtrapolated is set.
                     if (!ShowWatchedOnly || _carsOrDrivers.Any(x => x.CarId == calcRes.CarId))
                     {
                        foreach (var stint in calcRes.StintResults)
                        {
                           if (_showExtrapolated || !stint.IsExtrapolatedStint)
                           {
                              var vm = CreateStintViewModel(calcRes.CarId, stint);
                              if (vm != null)
                               AddData(vm, true);
                           }
                        }
                     }
                  }
               }
            }

            // Peu importe le nombre de valeurs à afficher, on force la mise à jour des données (visuellement) en
            // changeant le filtre de recherche
            FilterData();
         }
         catch (Exception ex)
         {
            Logger.Warn($"{GetType().Name}: Can't update data [{ex.Message}");
         }
      }

      /// <summary>
      /// Without manual range or a last scale, the filter stays null and the view shows all rows.
      /// </summary>
      public override void FilterData()
      {
         string filtre = null;
         if (RangeManualEnabled && XAxisLastScale.HasValue)
         {
            // On recherche le temps le plus Grand sur tout les "Rows" dans toute les tables
            var valMax = double.MinValue;
            lock (_lockSyncDatatable)
            {
               foreach (DataTable dataTable in _dataTables.Values)
               {
                  if (dataTable.Rows.Count > 0)
                  {
                     var tmp = dataTable.AsEnumerable().Max(row => row.Field<double>(_columnTimeX));
                     if (tmp > valMax)
                        valMax = tmp;
                  }
               }
            }

            // Au temps max on retire le scale en X
            var scale = XAxisLastScale.Value;
            if (valMax > double.MinValue)
            {
               // Example: with a largest X of 5,000,000 and a scale of 600, only rows with X at or
               // above 4,400,000 remain visible.
               valMax -= scale * 1000;

               filtre = $"{_columnTimeX}>={valMax.ToString(CultureInfo.InvariantCulture)}";
            }
         }

         lock (_lockSyncDatatable)
         {
            // RowFilter is set on the WPF dispatcher thread, and Invoke waits for it while the
            // table lock is held.
            Application.Current.Dispatcher.Invoke(() =>
            {
               _dataTablesView.RowFilter = filtre;
            });
         }
      }


      /// <summary>
      /// Returns null for a null stint, a zero car id or an unknown car. The driver is null when
      /// the stint has no DriverId. The colour prefers the local colour for the car number, falls
      /// back to the car's own colour, and then goes through GetDisplayCarColor.
      /// </summary>
      public StintViewModel CreateStintViewModel(long carId, StintResult stint)
      {
         if (stint == null || carId == 0)
            return null;

         // Les stint ont été créé à partir d'une run.
         // On récupère le pilote associé au test
         Car car = _srvCar.CarMng.GetValue(carId);
         if (car == null)
            return null;
         Driver driver = stint.DriverId != null ? _srvCar.DriverMng.GetDriver(stint.DriverId.Value) : null;
         var color = _srvCar.GetCarLocalColor(car?.CarNumber) ?? car?.Color;
         // A car id absent from the car manager has returned null above, so car is set here.
         var vm = new StintViewModel(_srvCtxSelector.CurrentSessionId, car, _srvCar.GetDisplayCarColor(car.Id, color, car.Category), driver, stint, null);

         return vm;
      }

      public bool AddData(StintViewModel vm, bool forceNew = false)
      {
         bool refresh = false;

         // Stints without a start time, or with a missing or non-positive duration, add nothing
         // and return false.
         if (vm.StintStartRacetime is double startTime &&
             vm.StintDuration is double stintDuration &&
             vm.StintDuration > 0)
         {
            // On ajoute les points dans l'ordre
            double? valueY = null;
            // Value types outside the listed cases leave valueY null, so no point is added.
            switch (_selectedValueType)
            {
               case StintValueType.Average:
                  valueY = vm.StintAverage;
                  break;
               case StintValueType.Median:
                  valueY = vm.StintMedian;
                  break;
               case StintValueType.StandardDeviation:
                  valueY = vm.StintStdDeviation;
                  break;
               case StintValueType.MinLapTime:
                  valueY = vm.StintLapMin;
                  break;
               case StintValueType.MaxLapTime:
                  valueY = vm.StintLapMax;
                  break;
            }

            if (valueY != null)
            {
               // Le point de debut.
               double? lastTime = vm.StintStartRacetime;
               refresh |= _AddValue(vm, lastTime, valueY, forceNew, 0);

               // On peut plusieurs tours si on recalcule qu'un sweep
               if (RangeManualEnabled && vm.StintLapCount > 0)
               {
                  var timeByLap = vm.StintDuration / (double)vm.StintLapCount;
                  for (var i = 1; i < vm.StintLapCount; i++)
                  {
                     lastTime = lastTime + timeByLap;
                     refresh |= _AddValue(vm, lastTime, valueY, forceNew, i);
                  }
               }

               // On affiche juste le dernier cacul à la fin du stint
               lastTime = vm.StintStartRacetime + vm.StintDuration;
               refresh |= _AddValue(vm, lastTime, valueY, forceNew, NUM_STINT_RESULT_LAST_POINT);

               // Ajouter un point supplémentaire 1 seconde plus tard avec une valeur NULL en Y
               // Cela crée une "page cut" entre les stints dans le graphe
               lastTime = lastTime + 1.0; // +1 seconde
               refresh |= _AddValue(vm, lastTime, null, forceNew, NUM_STINT_RESULT_LAST_POINT + 1);
            }
         }

         // True when any point added a row or changed an existing one.
         return refresh;
      }


      public bool IsSelectedValueTypeNumeric()
      {
         return _selectedValueType == StintValueType.StandardDeviation;
      }

      #region Private methods
      /// <summary>
      /// Writes or updates one point in the car's table under the table lock. The stint number
      /// together with numberRun identifies the row to update. A null or NaN X, or a car with no
      /// registered table, returns false and changes nothing.
      /// </summary>
      bool _AddValue(StintViewModel vm, double? valueX, double? valueY, bool forceNew, int numberRun)
      {
         // Vérifier si le temps de valeur est défini mais la valeur est NaN
         if (!valueX.HasValue || double.IsNaN(valueX.Value))
            return false;

         bool refresh = false;
         lock (_lockSyncDatatable)
         {
            if (!_dataTables.TryGetValue(vm.CarId, out DataTable dt) || dt?.Columns == null)
               return false;

            DataRow dr = null;
            // On cherche si un stint existe à l'identique
            if (!forceNew)
            {
               // Only reached without forceNew: the first row with the same stint number and run
               // index is reused.
               foreach (DataRow drStint in dt.Rows)
               {
                  if (drStint == null)
                     continue;

                  if ((drStint[_columnStint] as int?) == vm.StintNumber && (drStint[_columnStintCountTable] as int?) == numberRun)
                  {
                     dr = drStint;
                     break;
                  }
               }
            }

            // Est-ce qu'on prépare pour la vue numeric ?
            bool srvTypeNumeric = IsSelectedValueTypeNumeric();
            object valueYObj;
            if (!valueY.HasValue)
            {
               // peut-être le cas du dernier point ajouter avec valeur Y à NULL
               valueYObj = DBNull.Value;
            }
            else if (!srvTypeNumeric)
            { // Conversion numérique en valeur en form heure
               // Non-numeric types are stored as today's UTC midnight plus valueY seconds, so that
               // they fit the DateTime column; for example, 95.5 gives 00:01:35.5.
               var dtX1970 = DateTime.UtcNow.Date;
               valueYObj = dtX1970.AddSeconds(valueY.Value);
            }
            else
            {
               valueYObj = valueY;
            }

            if (dr == null)
            {
               // On n'a pas trouvé : on ajoute

               dr = dt.NewRow();

               dr[_columnTimeX] = valueX;
               dr[_columnTimeY] = valueYObj;
               dr[_columnStint] = vm.StintNumber;
               dr[_columnStintViewModel] = vm;
               dr[_columnStintCountTable] = numberRun;

               dt.Rows.Add(dr);
               refresh = true;
            }
            else
            {
               // On met a jour
               bool newValue = false;

               // A changed X also forces the Y value and the view model to be rewritten.
               if (dr[_columnTimeX] is double drTimeXPrev && drTimeXPrev != valueX)
               {
                  dr[_columnTimeX] = valueX;
                  newValue = true;
               }

               // Y is rewritten when it switches between null and a value, or when the comparer
               // for the column type reports a difference.
               object drTimeYObj = dr[_columnTimeY];

               // Pour identifier les valeurs à jour, on doit comparer le type des données
               if (newValue ||
                   valueY == null && drTimeYObj != DBNull.Value ||
                   (valueY != null && drTimeYObj == DBNull.Value) ||
                   (valueY != null && drTimeYObj != DBNull.Value && srvTypeNumeric && !_CompareNumeric(drTimeYObj, valueYObj)) ||
                   (valueY != null && drTimeYObj != DBNull.Value && !srvTypeNumeric && !_CompareDateTime(drTimeYObj, valueYObj)))
               {
                  dr[_columnTimeY] = valueYObj;
                  newValue = true;
               }

               if (newValue)
               {
                  dr[_columnStintViewModel] = vm;
                  refresh = true;
               }
            }

         }

         return refresh;
      }

      /// <summary>
      /// Unboxes both values as double?. Anything that is not a boxed double becomes null, so two
      /// such values count as equal.
      /// </summary>
      bool _CompareNumeric(object objA, object objB)
      {
         // Monitorer le changemment en passant par des valeurs "Nullable<double>".
         double? dO0 = objA as double?;
         double? dO1 = objB as double?;

         return (dO0 == dO1);
      }


      /// <summary>
      /// Equal only when both are null, or when both are DateTime with the same value. Any other
      /// mix is unequal.
      /// </summary>
      bool _CompareDateTime(object objA, object objB)
      {
         // on envisage uniquement "null" et "DateTime"
         if (objA == null && objB == null) return true;
         if (objA != null && objB == null || objA == null && objB != null) return false;

         // on compare avec DateTime
         if (objA is DateTime prevDt)
         {
            if (objB is DateTime newDt)
               return prevDt == newDt;
         }

         // on envisage pas DateTime?
         return false;
      }

      bool _SelectedValueTypeEquality(Tuple<StintValueType, string> valueType)
      {
         return Equals(_selectedValueType, valueType.Item1);
      }
      #endregion //----------------------------------------
   }
}
