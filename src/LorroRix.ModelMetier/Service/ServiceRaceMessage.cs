/*
 * Reads, saves and deletes race messages for a session through the race message repository. Each
 * method catches exceptions, logs the message and returns null or false, and save and delete also
 * hand the message back in errMsg.
 */
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using Atom.Core;
using LorroRix.StaticData;

namespace LorroRix.ModelMetier.Service
{
	public class ServiceRaceMessage(IDbManager db) : Atom.Mvp.Service<LorroRixModel>, IServiceRaceMessage
	{
		public IEnumerable<RaceMessage> GetAllRaceMessages(long sessionId)
		{
			try
			{
				if (sessionId <= 0) return null;
				return db.RaceMsgRepo.GetAllRaceMessageBySession(sessionId);
			}
			catch (Exception ex)
			{
				Logger.Error("GetAllRaceMessages err : " + ex.Message);
				return null;
			}
		}

		public IEnumerable<RaceMessage> SetRaceMessages(IEnumerable<RaceMessage> raceMessages,
			out string errMsg)
		{
			errMsg = null;
			try
			{
				// A null or empty batch returns null with errMsg still null, so only a thrown
				// error fills errMsg.
				if (raceMessages.IsNullOrEmpty()) return null;
				return db.RaceMsgRepo.SetRaceMessages(raceMessages);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
				Logger.Error("SetRaceMessages err : " + ex.Message);
				return null;
			}
		}

		public bool DeleteRaceMessages(long[] raceMessages, out string errMsg)
		{
			errMsg = null;
			try
			{
				if (raceMessages.IsNullOrEmpty()) return false;
				// The result is whatever the repository reports for the id batch, and an empty
				// array returns false before reaching it.
				return db.RaceMsgRepo.DeleteAllRaceMessage(raceMessages);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
				Logger.Error("DeleteRaceMessages err : " + ex.Message);
				return false;
			}
		}
	}
}
