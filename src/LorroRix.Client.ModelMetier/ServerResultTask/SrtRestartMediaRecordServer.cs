/*
 * Handles the reply to a media record server restart. Any error text is only logged as a warning,
 * with no alert.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtRestartMediaRecordServer
	/// </summary>
	public class SrtRestartMediaRecordServer : MvpServerResultTask<LorroRixClientModel, WcfMsgRestartMediaRecordServer>
	{
		/// <summary>
		/// SrtRestartMediaRecordServer
		/// </summary>
		public SrtRestartMediaRecordServer(WcfMsgRestartMediaRecordServer msg) : base(msg)
		{
		}


		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				// The null-conditional chain treats a missing message or result as no error, so
				// the cleanup below still runs.
				if (!string.IsNullOrEmpty(Msg?.Result?.ErrorMsg))
				{
					Mdl.Logger.Warn(Msg.Result.ErrorMsg);
				}
				// Video stream sequences are cleared and the result is announced whether or not
				// the restart reported an error.
				Mdl.VideoStreamSequenceManager.Clear();
				Mdl.SendMvpMsg(LorroRixClientModel.RestartMediaRecordServerResult);
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(GetType().Name + ".ExecuteTask: " + ex.Message);
			}
		}
	}
}
