/*
 * Shows a log view titled for the strategy engine, adding a trace line whenever an add-log message
 * carrying an MvpNLogMsgArg arrives.
 */
using System;
using Atom.Mvp;
using Atom.Mvp.Wpf.Views;
using Atom.Mvp.Wpf.Views.Interfaces;
using LorroRix.Client.IView.Presenter;

namespace LorroRix.Client.Presenter;

public class PresenterStrategyEngineLogs : PresenterLogBase, IPresenterStrategyEngineLogs
{
    public PresenterStrategyEngineLogs(IViewLog aView) : base(aView)
    {
        // Subscribing in the constructor lets log messages reach the view from creation on.
        this.SubscribeMvpMsg(ClientConstantes.MsgCodeAddLogUi, MsgPriority.Normal);
    }
    public override void Refresh()
    {
        base.Refresh();
        View.Title = Languages.PageStrategyEngineLogsName;
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            // The code is matched ignoring case; args of any other type are skipped.
            if (!string.IsNullOrEmpty(message) && message.Equals(ClientConstantes.MsgCodeAddLogUi, StringComparison.InvariantCultureIgnoreCase) && args is MvpNLogMsgArg log)
            {
                AddTraceToLogView(log.MessageLog);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged as a warning, not rethrown.
            Logger.Warn(GetType().Name + @" : OnMvpMsgreceived error => " + ex.Message);
        }
    }
}
