/*
 * Deletes one event through the event session service and, only when that succeeds, the track
 * linked to it through the track service. The answer carries the event id or -1, the instance id,
 * and a fixed error text on failure.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteEvent : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteEvent>
{
    public CrtDeleteEvent(WcfMsgDeleteEvent msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            var success = false;

            // Ids of zero or below skip both deletions, giving (-1, InstanceId, error).
            if (Msg.Arg.EventId > 0) 
            {
                success = Mdl.SrvEventSession.DeleteEvent(Msg.Arg.EventId);

                if(success)
                {
                    // Delete event track
                    var eventTrack = Mdl.SrvTrack.GetEventTrack(Msg.Arg.EventId);

                    if(!ReferenceEquals(eventTrack, null))
                    {
                        // A track that cannot be deleted is only logged; success stays true
                        // because the event itself is already deleted.
                        if(!Mdl.SrvTrack.DeleteTracks(new[] { eventTrack.TrackId }))        
                        {
                            Mdl.Logger.Warn($"Unable to delete the track associated to the event {Msg.Arg.EventId}");
                        }
                            
                    }
                }
                
            }

            var eventId = success ? Msg.Arg.EventId : -1;
            var error = !success ? "Unable to delete the event. Check server logs." : null;

            Msg.Result = new(eventId, Msg.Arg.InstanceId, error);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
