/*
 * Answers a session-list request from the event/session service, logging any exception as a
 * warning.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllSessions : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllSessions>
{
    public CrtGetAllSessions(WcfMsgGetAllSessions msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // A positive Arg selects one event, so Arg 5 returns only event 5's sessions, while 0
            // or a negative value returns every session.
            IEnumerable<Session>? sessions = Msg.Arg > 0 ? Mdl.SrvEventSession.GetAllSessionsByEvent(Msg.Arg) : Mdl.SrvEventSession.GetAllSessions();
            // A null from the service becomes an empty array, so a successful call never yields a
            // null result.
            Msg.Result = sessions != null ? sessions.ToArray() : Array.Empty<Session>();
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
