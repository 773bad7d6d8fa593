/*
 * Deletes pit board presets by id through the pit board service and writes the outcome into the
 * message Result; an exception is logged as a warning and no Result is set here.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeletePitBoardPresets : MvpClientRequestTask<LorroRixModel, WcfMsgDeletePitBoardPresets>
    {
        public CrtDeletePitBoardPresets(WcfMsgDeletePitBoardPresets msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                var success = false;
                string? error = null;

                // With no preset ids the service is not called, and the answer carries null ids
                // and no error.
                if (!Msg.Arg.PresetIds.IsNullOrEmpty())
                {
                    success = Mdl.SrvPitBoard.DeletePresets(Msg.Arg.PresetIds, out error);

                    if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the preset(s)";
                }

                Msg.Result = new(success ? Msg.Arg.PresetIds : null, Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
