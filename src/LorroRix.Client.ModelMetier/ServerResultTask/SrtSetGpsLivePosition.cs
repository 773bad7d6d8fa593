/*
 * Forwards a live GPS position reply from the server straight to MVP listeners, without storing it
 * in any manager and without checking its error message. Only a null message or result stops it,
 * and exceptions are logged as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetGpsLivePosition : MvpServerResultTask<LorroRixClientModel, WcfMsgSetGpsLivePosition>
    {
        public SrtSetGpsLivePosition(WcfMsgSetGpsLivePosition msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    Mdl.SendMvpMsg(CstRC.MPV_SET_GPS_LIVE_POSITION, Msg.Result);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + CstRC.TASK_EXEC_EXCEPTION + ex.Message);
            }
        }
    }
}
