/*
 * Reads, saves and deletes race items for a session through the race item repository. Any
 * exception is logged and swallowed, so callers get null or false instead.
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
	public class ServiceRaceItem(IDbManager db) : Atom.Mvp.Service<LorroRixModel>, IServiceRaceItem
	{
		public IEnumerable<RaceItem> GetAllRaceItems(long sessionId)
		{
			try
			{
				// Ids of zero or below are refused before any query, so a sessionId of 0 gives
				// null.
				if (sessionId <= 0) return null;
				return db.RaceItemRepo.GetAllRaceItemBySession(sessionId);
			}
			catch (Exception ex)
			{
				Logger.Error("GetAllRaceItems err : " + ex.Message);
				return null;
			}
		}

		public IEnumerable<RaceItem> SetRaceItems(IEnumerable<RaceItem> raceItems,
			out string errMsg)
		{
			errMsg = null;
			try
			{
				if (raceItems.IsNullOrEmpty()) return null;
				// The whole batch goes to the repository in one call, and every save made from
				// here passes false as the second argument.
				return db.RaceItemRepo.SetRaceItems(raceItems, false);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
				Logger.Error("SetRaceItems err : " + ex.Message);
				return null;
			}
		}

		public bool DeleteRaceItems(long[] raceItems, out string errMsg)
		{
			errMsg = null;
			try
			{
				if (raceItems.IsNullOrEmpty()) return false;
				return db.RaceItemRepo.DeleteAllRaceItem(raceItems);
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
				Logger.Error("DeleteRaceItems err : " + ex.Message);
				return false;
			}
		}
	}
}
