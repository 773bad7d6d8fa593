/*
 * Opens a change log file in this view's document viewer. If opening fails, it logs a warning
 * rather than letting the exception escape.
 */
using System;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;

/// <summary>
/// Interaction logic for ViewChangeLog.xaml
/// </summary>
public partial class ViewChangeLog : ViewWpfDevExpress, IViewChangeLog
{
  public ViewChangeLog()
  {
    InitializeComponent();
  }

  public void OpenChangeLog(string filePath)
  {
    try
    {
      Pv.OpenDocument(filePath);
    }
    catch (Exception ex)
    {
      // The warning includes the view's type name and the exception message, so the log shows
      // which view failed.
      Presenter.Logger.Warn($"{GetType().Name}{Obfuscar.hc(-748092371)}{Obfuscar.hc(-748092379)}{Obfuscar.hc(-748092407)}{ex.Message}");
    }
  }
}
