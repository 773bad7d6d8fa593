/*
 * Stores video stream sequences from a server reply and then publishes the reply, but only when
 * the reply has no error text. When an error text is present, it is only logged as a warning, so
 * no sequences are stored and no message goes out. A null message or result does nothing.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetVideoStreamSequences : MvpServerResultTask<LorroRixClientModel, WcfMsgGetVideoStreamSequences>
    {
        public SrtGetVideoStreamSequences(WcfMsgGetVideoStreamSequences msg) : base(msg) { }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (string.IsNullOrEmpty(Msg.Result.ErrorMsg))
                    {
                        // A null Sequences list with no error skips storing but still sends
                        // OnGetVideoStreamSequences.
                        if (Msg.Result.Sequences != null)
                        {
                            foreach (var r in Msg.Result.Sequences)
                            {
                                Mdl.VideoStreamSequenceManager.SetVideoStreamSequence(r);
                            }
                        }

                        // The whole result object is sent, not the sequences stored in the
                        // manager.
                        Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnGetVideoStreamSequences, Msg.Result);
                    }
                    else
                    {
                        Mdl.Logger.Warn(Msg.Result.ErrorMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
