/*
 * Shows lap rows in a DevExpress grid and lets a presenter drive it, mostly through
 * Dispatcher.Invoke so that grid calls run on the UI thread whichever thread makes them. Saved
 * grid layouts are restored through a migrator that runs the upgrade actions registered in the
 * constructor. Those actions put the four XAML format conditions back and reassign cell styles.
 * Custom columns are added, found and removed by their ICustomColumn tag and their generated name.
 * Power-mode colours come from two shared brushes and a tracked set of format conditions, which
 * are rebuilt whenever SetColors runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls.DataGrid;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Data;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
	public partial class ViewGridLaps : ViewWpfDevExpress, IViewGridLaps
	{
		/// <summary>
		/// Restores and stores grid layouts and holds the upgrade actions registered below;
		/// CloseViewDelegate removes those actions again.
		/// </summary>
		private readonly DxGridControlMigrator gridLayoutMigrator;
		/// <summary>
		/// While this stays false, every ItemsSource change best-fits the columns.
		/// </summary>
		private bool autoBestFit = false;
		/// <summary>
		/// Stays null until InitializeGridLayoutLoader runs; SaveOptions reads it with ?. so a
		/// missing loader stores a null layout.
		/// </summary>
		private GridLayoutLoader gridLayoutLoader;
		/// <summary>
		/// True only for a row whose PowerMode is Attack and whose BestLap is 1; Iif yields false
		/// when PowerMode is null. The _ORDERED variants test BestLapOrdered instead.
		/// </summary>
		private static readonly string POWER_MODE_ATTACK_EXPRESSION = "Iif(PowerMode != null, [PowerMode] == LorroRix.BoardSchema.PowerMode.Attack AND [BestLap] == 1, false)";
		private static readonly string POWER_MODE_FANBOOST_EXPRESSION = "Iif(PowerMode != null, [PowerMode] == LorroRix.BoardSchema.PowerMode.Fanboost AND [BestLap] == 1, false)";
		private static readonly string POWER_MODE_ATTACK_EXPRESSION_ORDERED = "Iif(PowerMode != null, [PowerMode] == LorroRix.BoardSchema.PowerMode.Attack AND [BestLapOrdered] == 1, false)";
		private static readonly string POWER_MODE_FANBOOST_EXPRESSION_ORDERED = "Iif(PowerMode != null, [PowerMode] == LorroRix.BoardSchema.PowerMode.Fanboost AND [BestLapOrdered] == 1, false)";
		/// <summary>
		/// Every painted condition holds one of these two brushes, so SetColors changes their Color
		/// in place.
		/// </summary>
		private readonly SolidColorBrush powerModeAttackColor = new SolidColorBrush();
		private readonly SolidColorBrush powerModeFanboostColor = new SolidColorBrush();
		/// <summary>
		/// Records the conditions added by AddPowerModeMarkingFormat, so a repaint removes those
		/// and leaves the conditions declared in XAML alone.
		/// </summary>
		private readonly List<FormatCondition> paintedFormatConditions = new List<FormatCondition>();
		/// <summary>
		/// Shared by the name-column sort and the name filter popup, so both put names in the same
		/// order.
		/// </summary>
		private readonly AlphanumComparator alphanumComparator = new AlphanumComparator();

		public ViewGridLaps() : base()
		{
			this.InitializeComponent();

			Loaded += OnViewLoaded;
			Title = "Runde";

			dataGridGridLaps.DesignTimeDataObjectType = typeof(LaptimeViewModel);
			// Upgrade actions are registered under layout versions 1 to 3 and handed to the
			// migrator that restores saved layouts.
			gridLayoutMigrator = new(this, dataGridGridLaps);
			gridLayoutMigrator.AddUpgradeAction(1, ApplyLayoutUpgrade_v1);
			gridLayoutMigrator.AddUpgradeAction(2, ApplyLayoutUpgrade_v2);
			gridLayoutMigrator.AddUpgradeAction(3, ApplyLayoutUpgrade_v3);
		}

		/// <summary>
		/// Columns are found by their Tag, which SetCustomColumns sets to the ICustomColumn; the
		/// result is a new list built on the UI thread.
		/// </summary>
		public IReadOnlyCollection<ICustomColumn> CustomColumns => Dispatcher.Invoke(() =>
		{
			List<ICustomColumn> customColumns = [];
			ICustomColumn[] taggedColumns = dataGridGridLaps.Columns.Select(c => c.Tag).OfType<ICustomColumn>().ToArray();

			customColumns.AddRange(taggedColumns);
			return customColumns;
		});

		public bool DataGridHasKeyboardFocus
		{
			get
			{
				// Dispatcher.Invoke with an Action returns nothing, so the value is passed out
				// through the captured local.
				bool hasFocus = false;

				Dispatcher.Invoke(() => hasFocus = dataGridGridLaps.IsKeyboardFocusWithin);
				return hasFocus;
			}
		}

		public bool IsControlLoaded()
		{
			bool isLoaded = false;

			Dispatcher.Invoke(() => isLoaded = IsLoaded);
			return isLoaded;
		}

		public IEnumerable<Result<XRControl>> GetReportControls()
		{
			Result<XRControl>[] result = [];

			// Exports the grid as a single report control, paired with the grid's name.
			Dispatcher.Invoke(() => result = [new(this.ExportToXRControl(dataGridGridLaps), dataGridGridLaps.Name)]);
			return result;
		}

		public DataContextPersistenceDataBase GetViewDataContext()
		{
			return new GridLapDataContextPersistenceData();
		}

		public void InitializeGridLayoutLoader()
		{
			gridLayoutLoader = new(dataGridGridLaps);
		}

		/// <summary>
		/// Applies the stored layout first, then hands the stored grid-config id to the presenter;
		/// any exception is swallowed, so bad persisted data leaves the current layout in place.
		/// </summary>
		public override void LoadOptions(AtomPersistenceData data)
		{
			try
			{
				if (data is ViewGridLapsPersistenceData persistedData)
				{
					if (persistedData.DataGridLayout != null)
					{
						ApplyGridLayout(persistedData.DataGridLayout);
					}

					if (Presenter is IPresenterGridLaps presenter)
					{
						presenter.SelectedGridConfig = persistedData.SelectedGridLayout;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public override AtomPersistenceData SaveOptions()
		{
			try
			{
				// Without an IPresenterGridLaps presenter nothing is saved and null is returned.
				if (Presenter is not IPresenterGridLaps presenter)
				{
					return null;
				}

				ViewGridLapsPersistenceData persistedData = new();

				// Guid.Empty means no named grid config is selected, so the live layout is
				// serialized. Otherwise the loader's DefaultLayout is stored instead.
				if (presenter.SelectedGridConfig == Guid.Empty)
				{
					using MemoryStream stream = new();

					dataGridGridLaps.SaveLayoutToStream(stream);
					persistedData.DataGridLayout = stream.ToArray();
				}
				else
				{
					persistedData.DataGridLayout = gridLayoutLoader?.DefaultLayout;
				}

				persistedData.SelectedGridLayout = presenter.SelectedGridConfig;
				return persistedData;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Walks the SortedList in key order, so columns are appended in ascending key order; null
		/// entries are skipped. Returns true if at least one column was added. For a ColumnId of 7
		/// the column gets Name "CustomColumn7" and binds to "CustomValues[7].Value".
		/// </summary>
		public bool SetCustomColumns(SortedList<long, ICustomColumn> columns)
		{
			bool result = false;

			Dispatcher.Invoke(() =>
			{
				foreach (KeyValuePair<long, ICustomColumn> kvp in columns)
				{
					if (kvp.Value == null)
					{
						continue;
					}

					// This call is already on the UI thread, so the nested Invoke runs inline.
					GridColumn gridColumn = Dispatcher.Invoke(() => new GridColumn()
					{
						Name = $"CustomColumn{kvp.Value.ColumnId}",
						FieldName = $"CustomValues[{kvp.Value.ColumnId}].Value",
						Header = $"{kvp.Value.ColumnName}",
						Tag = kvp.Value
					});

					dataGridGridLaps.Columns.Add(gridColumn);
					result = true;
				}
			});

			return result;
		}

		public void RemoveCustomColumns(IEnumerable<ICustomColumn> columns, bool clearDataSource)
		{
			Dispatcher.Invoke(() =>
			{
				// Works on a snapshot because removing from the live Columns collection while
				// enumerating it would throw. Columns are matched by Name against the name
				// SetCustomColumns gives them from ICustomColumn.ColumnId.
				foreach (GridColumn column in dataGridGridLaps.Columns.ToList())
				{
					if (!columns.Any(cc => $"CustomColumn{cc.ColumnId}" == column.Name))
					{
						continue;
					}

					if (clearDataSource == false)
					{
						// prevent getting NullReferenceException thrown inside DevExpress.Data for columns that were removed due to lack of data
						column.DataType = typeof(string);
					}

					dataGridGridLaps.Columns.Remove(column);
				}
			});
		}

		public void ClearCustomColumns(bool clearDataSource, bool sendNotification)
		{
			Dispatcher.Invoke(() =>
			{
				// Removes every column that is a GridColumn, whatever its Tag. The ToList snapshot
				// lets the live collection be changed during the loop.
				foreach (GridColumn column in dataGridGridLaps.Columns.Where(static gc => gc is GridColumn).Cast<GridColumn>().ToList())
				{
					if (clearDataSource == false)
					{
						// prevent getting NullReferenceException thrown inside DevExpress.Data for columns that were removed due to lack of data
						column.DataType = typeof(string);
					}

					dataGridGridLaps.Columns.Remove(column);
				}
			});
		}

		/// <summary>
		/// Only a string that converts to a Color replaces a brush colour; the conditions are then
		/// rebuilt so that each one uses the current brushes.
		/// </summary>
		public void SetColors(string powerModeAttackColor, string powerModeFanboostColor)
		{
			Dispatcher.Invoke(() =>
			{
				if (ColorConverter.ConvertFromString(powerModeAttackColor) is Color attackColor)
				{
					this.powerModeAttackColor.Color = attackColor;
				}

				if (ColorConverter.ConvertFromString(powerModeFanboostColor) is Color fanboostColor)
				{
					this.powerModeFanboostColor.Color = fanboostColor;
				}

				PaintPowerModeFormatConditions();
			});
		}

		public void BeginDataUpdate()
		{
			Dispatcher.Invoke(() => dataGridGridLaps.BeginDataUpdate());
		}

		public void EndDataUpdate()
		{
			Dispatcher.Invoke(() => dataGridGridLaps.EndDataUpdate());
		}

		/// <summary>
		/// Goes through the migrator so that upgrade actions can run on older layouts; any failure
		/// is swallowed and the grid keeps its current layout.
		/// </summary>
		public void ApplyGridLayout(byte[] gridLayout)
		{
			try
			{
				Dispatcher.Invoke(() => gridLayoutMigrator.RestoreLayoutFromByteArray(gridLayout));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns null if storing the layout throws.
		/// </summary>
		public byte[] GetGridLayout()
		{
			try
			{
				byte[] gridLayout = null;

				Dispatcher.Invoke(() => gridLayout = gridLayoutMigrator.StoreLayoutToByteArray());
				return gridLayout;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Not dispatched to the UI thread; yields the rows that pass the current filter, in the
		/// current sort order, cast to LaptimeViewModel.
		/// </summary>
		public IEnumerable<LaptimeViewModel> GetFilteredData()
		{
			return dataGridGridLaps.DataController.GetAllFilteredAndSortedRows().Cast<LaptimeViewModel>();
		}

		/// <summary>
		/// True only when the flag is set and the handle is non-negative; DevExpress uses negative
		/// handles for rows that are not data rows, such as group rows.
		/// </summary>
		public bool IsColorRowIndicator(RowHandle rowHandle, bool flag)
		{
			return flag == true && rowHandle.Value >= 0;
		}

		/// <summary>
		/// Upgrade actions are removed before the base close runs, so the migrator no longer holds
		/// delegates bound to this view.
		/// </summary>
		protected override object CloseViewDelegate(object arg)
		{
			gridLayoutMigrator.RemoveUpgradeActions();
			return base.CloseViewDelegate(arg);
		}

		protected override ContentItem DockContentFactory()
		{
			return new DocumentPanel();
		}

		private void DataGridGridLaps_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
		{
			if (this.autoBestFit == false)
			{
				tableViewGridLaps.BestFitColumns();
			}
		}

		private void BarButtonItemPrint_ItemClick(object sender, ItemClickEventArgs e)
		{
			dataGridGridLaps.View.ShowPrintPreviewDialog(ViewWindow);
		}

		/// <summary>
		/// Handles sorting only for the name column, using the alphanumeric comparator; every other
		/// column keeps the grid's default sort.
		/// </summary>
		private void DataGridGridLaps_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			try
			{
				if (e.Column != null && e.Column == gridColumnName)
				{
					e.Handled = true;
					e.Result = alphanumComparator.Compare(e.Value1, e.Value2);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Re-sorts the name column's filter values by DisplayValue with the alphanumeric
		/// comparator. The popup is left unchanged when its source is not a List&lt;object&gt; or
		/// has at most one item. Entries that are not CustomComboBoxItem are left out of the sorted
		/// list.
		/// </summary>
		private void TableViewGridLaps_ShowFilterPopup(object sender, FilterPopupEventArgs e)
		{
			try
			{
				if (e.Column == gridColumnName)
				{
					if (e.ComboBoxEdit?.ItemsSource != null)
					{
						if (e.ComboBoxEdit.ItemsSource is not List<object> listSource || listSource.Count <= 1)
						{
							return;
						}

						List<CustomComboBoxItem> comboListItems = [];

						foreach (object item in listSource)
						{
							if (item is CustomComboBoxItem comboItem)
							{
								comboListItems.Add(comboItem);
							}
						}

						List<CustomComboBoxItem> sortedComboListItems = [.. comboListItems.AsQueryable().OrderBy(item => item.DisplayValue as string, alphanumComparator)];

						e.ComboBoxEdit.ItemsSource = sortedComboListItems;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Marking the drop as handled stops the grid's default handling of a completed record
		/// drag-drop.
		/// </summary>
		private void ViewGridLaps_CompleteRecordDragDrop(object sender, CompleteRecordDragDropEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Clears the format conditions and re-adds the four defined in XAML, then reassigns cell
		/// styles from the view's resources. Returns false if the view is not a TableView or if any
		/// step throws.
		/// </summary>
		private bool ApplyLayoutUpgrade_v1(GridControl control, LayoutUpgradeEventArgs e)
		{
			if (e == null || control == null)
			{
				return false;
			}

			try
			{
				if (control.View is not TableView tableView)
				{
					return false;
				}

				if (tableView.FormatConditions != null)
				{
					tableView.FormatConditions.Clear();

					tableView.FormatConditions.Add(formatConditionGridLapLaptimeAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeFanboost);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedFanboost);
				}

				gridColumnGridLapDifftimeWithNextLap.CellStyle = gridViewGridLaps.FindResource("cellStyleDifftimeToPreviousLap") as Style;
				gridColumnGridLapLaptimeWithoutPreviousLap.CellStyle = gridViewGridLaps.FindResource("cellStyleDifftimeToPreviousLap") as Style;
				gridColumnGridLapLaptime.CellStyle = gridViewGridLaps.FindResource("cellStyleGridLapLaptime") as Style;
				gridColumnGridLapRaceClassTime.CellStyle = gridViewGridLaps.FindResource("cellStyleGridLapRaceClassTime") as Style;
				gridColumnGridLapRaceClassSpeedWithoutNextLap.CellStyle = gridViewGridLaps.FindResource("cellStyleSpeed") as Style;
				gridColumnGridLapRaceClassSpeedWithNextLap.CellStyle = gridViewGridLaps.FindResource("cellStyleSpeed") as Style;
				gridColumnGridLapLaptimeOrdered.CellStyle = gridViewGridLaps.FindResource("cellStyleGridLapLaptimeOrdered") as Style;
				gridColumnGridLapRaceClassTimeOrdered.CellStyle = gridViewGridLaps.FindResource("cellStyleGridLapRaceClassTimeOrdered") as Style;
				gridColumnGridLapRaceClassSpeedOrdered.CellStyle = gridViewGridLaps.FindResource("cellStyleRaceClassSpeedOrdered") as Style;
				gridColumnGridLapGapFirstPlace.CellStyle = gridViewGridLaps.FindResource("cellStyleGridLapGapTime") as Style;

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Same condition reset as version 1, but assigns only one cell style.
		/// </summary>
		private bool ApplyLayoutUpgrade_v2(GridControl control, LayoutUpgradeEventArgs e)
		{
			if (e == null || control == null)
			{
				return false;
			}

			try
			{
				if (control.View is not TableView tableView)
				{
					return false;
				}

				if (tableView.FormatConditions != null)
				{
					tableView.FormatConditions.Clear();

					tableView.FormatConditions.Add(formatConditionGridLapLaptimeAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeFanboost);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedFanboost);
				}

				gridColumnGridLapDifftimeWithoutNextLap.CellStyle = gridViewGridLaps.FindResource("cellStyleDifftimeToPreviousLap") as Style;

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Only resets the format conditions to the four defined in XAML.
		/// </summary>
		private bool ApplyLayoutUpgrade_v3(GridControl control, LayoutUpgradeEventArgs e)
		{
			if (e == null || control == null)
			{
				return false;
			}

			try
			{
				if (control.View is not TableView tableView)
				{
					return false;
				}

				if (tableView.FormatConditions != null)
				{
					tableView.FormatConditions.Clear();

					tableView.FormatConditions.Add(formatConditionGridLapLaptimeAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeFanboost);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedAttack);
					tableView.FormatConditions.Add(formatConditionGridLapLaptimeOrderedFanboost);
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void OnViewLoaded(object sender, RoutedEventArgs e)
		{
			// The direct cast throws if a presenter is set that is not an IPresenterGridLaps; a
			// null presenter gives a null title.
			string gridTitle = ((IPresenterGridLaps)Presenter)?.GetViewTitle();

			NotifyDataContextChanged(gridTitle);
		}

		private void NotifyDataContextChanged(string gridTitle)
		{
			Dispatcher.Invoke(() => viewData.GridTitle = gridTitle);
		}

		/// <summary>
		/// Removes the previously painted conditions, then adds eight. The plain Laptime field uses
		/// the BestLap expressions, and the three Ordered fields use the BestLapOrdered
		/// expressions.
		/// </summary>
		private void PaintPowerModeFormatConditions()
		{
			foreach (FormatCondition formatCondition in paintedFormatConditions)
			{
				tableViewGridLaps.FormatConditions.Remove(formatCondition);
			}

			AddPowerModeMarkingFormat("Laptime", POWER_MODE_ATTACK_EXPRESSION, this.powerModeAttackColor);
			AddPowerModeMarkingFormat("Laptime", POWER_MODE_FANBOOST_EXPRESSION, this.powerModeFanboostColor);

			AddPowerModeMarkingFormat("LaptimeOrdered", POWER_MODE_ATTACK_EXPRESSION_ORDERED, this.powerModeAttackColor);
			AddPowerModeMarkingFormat("LaptimeOrdered", POWER_MODE_FANBOOST_EXPRESSION_ORDERED, this.powerModeFanboostColor);

			AddPowerModeMarkingFormat("RaceClassTimeOrdered", POWER_MODE_ATTACK_EXPRESSION_ORDERED, this.powerModeAttackColor);
			AddPowerModeMarkingFormat("RaceClassTimeOrdered", POWER_MODE_FANBOOST_EXPRESSION_ORDERED, this.powerModeFanboostColor);

			AddPowerModeMarkingFormat("RaceClassSpeedOrdered", POWER_MODE_ATTACK_EXPRESSION_ORDERED, this.powerModeAttackColor);
			AddPowerModeMarkingFormat("RaceClassSpeedOrdered", POWER_MODE_FANBOOST_EXPRESSION_ORDERED, this.powerModeFanboostColor);
		}

		private void AddPowerModeMarkingFormat(string fieldName, string expression, SolidColorBrush brush)
		{
			FormatCondition condition = new()
			{
				ApplyToRow = false,
				AnimateTransition = false,
				FieldName = fieldName,
				Expression = expression,
				Format = new()
				{
					Background = brush
				}
			};

			// Tracked before being added so the next repaint can remove it.
			paintedFormatConditions.Add(condition);
			tableViewGridLaps.FormatConditions.Add(condition);
		}

		/// <summary>
		/// Every key press in the grid is passed to CmdEditLap with its event args; the command
		/// decides what to do with it.
		/// </summary>
		private void DataGridGridLaps_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) => (Presenter as IPresenterGridLaps)?.CmdEditLap.Execute(e);

		private void TableViewGridLaps_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
		{
			// Only data rows, whose handles are non-negative, open the lap editor.
			if (e.HitInfo.RowHandle >= 0)
			{
				if (Presenter is IPresenterGridLaps presenter)
				{
					presenter.OpenLapEditor();
				}
			}
		}
	}
}
