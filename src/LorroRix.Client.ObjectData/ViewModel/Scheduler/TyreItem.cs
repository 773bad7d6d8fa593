/*
 * Scheduler entry for a tyre with a degradation text and two visibility flags, whose setters
 * notify only on a real change. ApplyVisibleOptions maps SchedulerOptions onto the item and then
 * onto each child. CopyValueFrom copies the base part first and then this class's fields from
 * another TyreItem.
 */
using LorroRix.Client.StaticData;
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
  public sealed class TyreItem : SchedulerItemBase
  {
    #region fields

    private string _degradationInfos;

    private bool _isDegradationInfosVisible;

    private bool _isStintsVisible;

    #endregion

    public TyreItem(SynchronizationContext synchronizationContext)
      : base(synchronizationContext)
    {
    }

    #region properties

    public string DegradationInfos
    {
      get => _degradationInfos;
      set
      {
        // String comparison here is by value, so assigning equal text from a different instance
        // raises no notification.
        if (_degradationInfos != value)
        {
          _degradationInfos = value;
          OnPropertyChanged(nameof(DegradationInfos));
        }
      }
    }

    public bool IsDegradationInfosVisible
    {
      get => _isDegradationInfosVisible;
      set
      {
        if (_isDegradationInfosVisible != value)
        {
          _isDegradationInfosVisible = value;
          OnPropertyChanged(nameof(IsDegradationInfosVisible));
        }
      }
    }

    public bool IsStintsVisible
    {
      get => _isStintsVisible;
      set
      {
        if (_isStintsVisible != value)
        {
          _isStintsVisible = value;
          OnPropertyChanged(nameof(IsStintsVisible));
        }
      }
    }

    #endregion

    public override void ApplyVisibleOptions(SchedulerOptions options)
    {
      if (options == null)
      {
        return;
      }

      // Own visibility follows the tyre type option; a null options object returns before any flag
      // changes.
      IsVisible = options.IsTyreTypeVisible;
      IsDegradationInfosVisible = options.IsDegradationInfosVisible;
      IsStintsVisible = options.IsStintsVisible;

      if (Children != null)
      {
        foreach (SchedulerItemBase item in Children)
        {
          item.ApplyVisibleOptions(options);
        }
      }
    }

    public override void CopyValueFrom(SchedulerItemBase itemBase)
    {
      base.CopyValueFrom(itemBase);

      // A source of another kind keeps only what the base copy set.
      if (itemBase is not TyreItem tyreItem)
      {
        return;
      }

      DegradationInfos = tyreItem.DegradationInfos;
      IsDegradationInfosVisible = tyreItem.IsDegradationInfosVisible;
      IsStintsVisible = tyreItem.IsStintsVisible;
    }
  }
}
