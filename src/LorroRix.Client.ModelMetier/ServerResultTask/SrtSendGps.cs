/*
 * Forwards a received GPS result to listeners as a set-GPS-reception message when both the message
 * and its result exist. Nothing is stored in the model, and any exception is only logged as a
 * warning.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtSendGps
	/// </summary>
	public class SrtSendGps : MvpServerResultTask<LorroRixClientModel, WcfMsgSendGps>
	{
		/// <summary>
		/// SrtSendGps
		/// </summary>
		public SrtSendGps(WcfMsgSendGps msg) : base(msg)
		{
		}


		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				if (Msg != null && Msg.Result != null)
				{
					Mdl.SendMvpMsg(LorroRixClientModel.SetGpsReception, Msg.Result);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(GetType().Name + ".ExecuteTask: " + ex.Message);
			}
		}
	}
}
