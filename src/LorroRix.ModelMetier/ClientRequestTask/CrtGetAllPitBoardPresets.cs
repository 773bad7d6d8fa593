/*
 * Returns the pit-board presets from the pit-board service without reading the request argument; a
 * null list is passed straight through as the result. Any exception is logged as a warning and
 * leaves Msg.Result unassigned.
 */
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllPitBoardPresets : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllPitBoardPresets>
{
    public CrtGetAllPitBoardPresets(WcfMsgGetAllPitBoardPresets msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            // Appel de la méthode du service spécialisé
            IEnumerable<PitBoardPreset>? presets = Mdl.SrvPitBoard.GetAllPresets();
            
            // Stockage dans le résultat du message
            Msg.Result = presets; 
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
