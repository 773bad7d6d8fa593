/*
 * Returns the default tracks from the track service as an array; exceptions are logged as warnings
 * and swallowed.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllTracks : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllTracks>
{
    public CrtGetAllTracks(WcfMsgGetAllTracks msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            IEnumerable<Track>? tracks = Mdl.SrvTrack.GetAllDefaultTracks();
            // A null from the service stays null here, unlike the empty array used for sessions.
            Msg.Result = tracks != null ? tracks.ToArray() : null;
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
