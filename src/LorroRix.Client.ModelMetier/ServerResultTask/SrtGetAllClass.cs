/*
 * Feeds every race class from the server's reply into the class manager, then broadcasts one
 * notification, with no payload, that all classes are set. Nothing is stored or sent when the
 * message or its result is null; exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllClass : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllClass>
    {
        public SrtGetAllClass(WcfMsgGetAllClass msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    foreach (var raceClass in Msg.Result)
                    {
                        Mdl.ClassManager.SetClass(raceClass);
                    }
                    // An empty but non-null result still triggers this broadcast.
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RACE_CLASS_SET, null);
                }             
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
