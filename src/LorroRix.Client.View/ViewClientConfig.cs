/*
 * Hosts a DevExpress property grid for client settings and reacts to edits. Choosing a strategy
 * engine type or a pit board type changes whether some properties of the config type are
 * browsable. A message appears when the two permission flags do not allow the chosen engine. The
 * grid's selected object is then re-set so the visibility change shows, and groups start expanded.
 */
using Atom.Core.Editors;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using LorroRix.StaticData;
using System.Windows;

namespace LorroRix.Client.View;

/// <summary>
/// Interaction logic for ViewClientConfig.xaml
/// </summary>
public partial class ViewClientConfig : ViewWpfDevExpress, IViewClientConfig
{
  public ViewClientConfig()
  {
    InitializeComponent();
  }

  /// <summary>
  /// These flags are set from outside the view and read only when the engine type changes; they
  /// decide whether a choice brings a message.
  /// </summary>
  public bool AllowExternalStrategyEngine { get; set; }
  public bool AllowInternalStrategyEngine { get; set; }

  protected override DevExpress.Xpf.Docking.ContentItem DockContentFactory()
  {
    return new DevExpress.Xpf.Docking.LayoutPanel();
  }

  private void BrowsePath_Click(object sender, RoutedEventArgs e)
  {
    PropertyGridHelper.BrowseFileOrFolder(sender);
  }

  private void PropertyGridHBoxColumns_CellValueChanged(object sender, DevExpress.Xpf.PropertyGrid.CellValueChangedEventArgs e)
  {
    if (e == null)
      return;

    // Not_Defined and both internal engines hide the same two properties. Custom shows them only
    // when external engines are allowed; otherwise it shows a message and leaves their visibility
    // unchanged.
    if (e.NewValue is StrategyEngineInstanceType)
    {
      // intentional fall-through
      switch ((StrategyEngineInstanceType)e.NewValue)
      {
        case StrategyEngineInstanceType.Not_Defined:
          PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748092351), false);
          PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748091473), false);
          break;
        case StrategyEngineInstanceType.Endurance:
        case StrategyEngineInstanceType.Zenvetor:
          // The message does not undo the selection; the properties are hidden either way.
          if (!AllowInternalStrategyEngine)
            DisplayMessage(Obfuscar.hc(-748091507), Obfuscar.hc(-748091397));
          PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748092351), false);
          PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748091473), false);
          break;
        case StrategyEngineInstanceType.Custom:
          if (AllowExternalStrategyEngine)
          {
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748092351), true);
            PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748091473), true);
          }
          else
            DisplayMessage(Obfuscar.hc(-748091507), Obfuscar.hc(-748091449));
          break;
      }
    }
    else
    if (e.NewValue is PitBoardType)
    {
      PitBoardType pitBoardType = (PitBoardType)e.NewValue;
      // The related property stays visible for every pit board type except None.
      PropertyTools.SetBrowsableAttributeProperty(typeof(LorroRixClientConfig), Obfuscar.hc(-748091527), pitBoardType != PitBoardType.None);
    }

    // update property browser
    object selectedObject = PropertyGridHBoxColumns.SelectedObject;
    // Clearing and restoring the selected object makes the grid rebuild its rows, so the changed
    // browsable attributes take effect.
    PropertyGridHBoxColumns.SelectedObject = null;
    PropertyGridHBoxColumns.SelectedObject = selectedObject;
  }

  private void PropertyGridHBoxColumns_CustomExpand(object sender, CustomExpandEventArgs e)
  {
    // Only the first expand is forced, so later collapses by the user remain.
    if (e.IsInitializing)
      e.IsExpanded = true;
  }
}
