/*
 * Applies a configuration result from the server to the client model. It stores the new config,
 * points the session context at the event and session the server reports, and announces the config
 * through an MVP message. A second message goes out only when the camera-box flag differs from the
 * config held before this result. Any exception is logged as a warning and swallowed.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetLorroRixConfig : MvpServerResultTask<LorroRixClientModel, WcfMsgSetLorroRixConfig>
    {
        #region CONSTRUCTORS

        public SrtSetLorroRixConfig(WcfMsgSetLorroRixConfig msg) : base(msg)
        { }

        #endregion

        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if (Msg?.Result is not null)
                {
                    // Read before SetConfig below, so the comparison is against the config held
                    // before this result was applied.
                    bool camBoxStatusChg = Mdl.ConfigServerManager.GetConfig().CamBoxEnabled != Msg.Result.CamBoxEnabled;
                    // The second argument is true only when the connected user's level is Admin.
                    Mdl.ConfigServerManager.SetConfig(Msg.Result, Mdl.SrvWcfClient.UserLevel == MvpUserLevel.Admin);

                    long sessionId = Msg.Result.CurrentSessionId;
                    long eventId = Msg.Result.CurrentEventId;
                    Mdl.SrvContextSelector.SetCurrentFollowingSession(eventId, sessionId);

                    Mdl.SendMvpMsg("SwmSetSrvResultsConfigReceived", Msg.Result);

                    if (camBoxStatusChg)
                    {
                        // The payload is the flag itself, which is always true inside this branch.
                        Mdl.SendMvpMsg("SwmSetSrvResultsCamBoxStatusChanged", camBoxStatusChg);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(this.GetType().Name + " : " + ex.Message);
            }
        }

        #endregion
    }
}
