/*
 * Reads, saves and deletes a session's text messages through the text-message repository. Invalid
 * input becomes null or false without a database call, and exceptions become a logged error with
 * null or false returned.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;

namespace LorroRix.ModelMetier.Service;

public class ServiceTextMessage : global::Atom.Mvp.Service<LorroRixModel>, global::LorroRix.IService.IServiceTextMessage, global::Atom.Mvp.IService
{
	private readonly IDbManager _db;

	public ServiceTextMessage(IDbManager db)
	{
		_db = db;
	}

	public IEnumerable<TextMessage>? GetAllTextMessages(long sessionId)
	{
		try
		{
			// Non-positive session ids return null without querying.
			if (sessionId <= 0)
			{
				return null;
			}
			return _db.TextMessageRepo.GetAllTextMessageBySession(sessionId);
		}
		catch (Exception ex)
		{
			base.Logger.Error("GetAllTextMessages err : " + ex.Message);
			return null;
		}
	}

	public IEnumerable<TextMessage>? SetTextMessages(IEnumerable<TextMessage> textMessages, out string? errMsg)
	{
		errMsg = null;
		try
		{
			// Null or empty input returns null with errMsg left null, while an exception sets
			// errMsg to its raw message.
			if (textMessages.IsNullOrEmpty())
			{
				return null;
			}
			return _db.TextMessageRepo.SetTextMessages(textMessages);
		}
		catch (Exception ex)
		{
			errMsg = ex.Message;
			base.Logger.Error("SetTextMessages err : " + ex.Message);
			return null;
		}
	}

	public bool DeleteTextMessages(long[] textMessages, out string? errMsg)
	{
		errMsg = null;
		try
		{
			// A null or empty id array returns false with no error message.
			if (textMessages.IsNullOrEmpty())
			{
				return false;
			}
			return _db.TextMessageRepo.DeleteAllTextMessage(textMessages);
		}
		catch (Exception ex)
		{
			errMsg = ex.Message;
			base.Logger.Error("DeleteTextMessages err : " + ex.Message);
			return false;
		}
	}
}
