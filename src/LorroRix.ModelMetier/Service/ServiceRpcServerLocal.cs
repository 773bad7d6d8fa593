/*
 * Ties shutdown to the Mvp message bus: the constructor subscribes to "ApplicationClosing", and on
 * that message the handler calls StopRpcServer and then closes the model's database, logging any
 * failure as a warning.
 */
using Atom.Mvp;
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server;
using LorroRix.IService;
using System;

namespace LorroRix.ModelMetier.Service;

public class ServiceRpcServerLocal : global::Atom.Mvp.Service<LorroRixModel>, global::LorroRix.IService.IServiceHostRpcServer, global::Atom.Mvp.IService
{
	public ServiceRpcServerLocal()
	{
		SubscribeMvpMsg("ApplicationClosing", MsgPriority.Normal);
	}

	public void StartRpcServer(IRpcServerConfiguration rpcServerConfig)
	{
	}

	public void StopRpcServer()
	{
	}

	public override void OnMvpMsgreceived(string message, object? args)
	{
		try
		{
			if (message == "ApplicationClosing")
			{
				StopRpcServer();
				base.Mdl.CloseDb();
			}
		}
		catch (Exception ex)
		{
			base.Logger.Warn("Error in method " + GetType().Name + ".OnMvpMsgreceived. Message: " + ex.Message);
		}
	}
}
