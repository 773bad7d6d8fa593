/*
 * Stores media record infos for a race session through the database manager's media repository: it
 * reads them by session, saves them and deletes them by id. Each method catches any exception,
 * logs its message and returns null or false instead of throwing.
 */
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using Atom.Core;
using LorroRix.StaticData;

namespace LorroRix.ModelMetier.Service;

public class ServiceMediaRecord(IDbManager db) : Atom.Mvp.Service<LorroRixModel>, IServiceMediaRecord
{
	public IEnumerable<MediaRecordInfo> GetAllMediaRecordInfos(long sessionId)
	{
		try
		{
			// A session id of zero or below returns null without a query, so a null result means
			// either a rejected id or a failed read.
			if (sessionId <= 0) return null;
			return db.MediaRepo.GetAllMediaRecordInfosBySession(sessionId);
		}
		catch (Exception ex)
		{
			Logger.Error("GetAllMediaRecordInfos err : " + ex.Message);
			return null;
		}
	}

	public IEnumerable<MediaRecordInfo> SetMediaRecordInfos(IEnumerable<MediaRecordInfo> mediaRecordInfos,
		out string errMsg)
	{
		errMsg = null;
		try
		{
			if (mediaRecordInfos.IsNullOrEmpty()) return null;
			var result = new List<MediaRecordInfo>();
			// Records are saved one at a time in input order. If one throws, the ones saved before
			// it are not undone here, and null is returned.
			foreach (var mediaRecordInfo in mediaRecordInfos)
			{
				result.Add(db.MediaRepo.SetMediaRecordInfo(mediaRecordInfo));
			}

			return result;
		}
		catch (Exception ex)
		{
			errMsg = ex.Message;
			Logger.Error("SetMediaRecordInfos err : " + ex.Message);
			return null;
		}
	}

	public bool DeleteMediaRecordInfos(long[] mediaRecordInfos, out string errMsg)
	{
		errMsg = null;
		try
		{
			if (mediaRecordInfos.IsNullOrEmpty()) return false;
			return db.MediaRepo.DeleteAllMediaRecord(mediaRecordInfos);
		}
		catch (Exception ex)
		{
			errMsg = ex.Message;
			Logger.Error("DeleteMediaRecordInfos err : " + ex.Message);
			return false;
		}
	}
}
