/*
 * Tracks the race items of a session (session markers, flags, track condition and brightness) and
 * turns them into three views: the flag in force now, a track status over a passing-time window,
 * and a timeline of flag periods. Requests go to the server as WCF messages through the model's
 * client. Replies come back as MVP messages. On a set or delete message the service recomputes the
 * current flag for the current session and publishes it as a current-flag-changed message. A
 * one-second timer repeats that recomputation once a set message for the current session arrives
 * while race time is live. All reads come from the model's race item manager and pass through the
 * race-time service's filter.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Atom.Core;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;


#endregion

namespace LorroRix.Client.ModelMetier.Service
{
	public class ServiceRaceItem : Service<LorroRixClientModel>, IServiceRaceItem, IDisposable
	{
		#region Fields

		private bool _disposed;
		/// <summary>
		/// Raises Elapsed every 1000 ms once started, and keeps doing so until Dispose stops it.
		/// Each tick recomputes and publishes the current flag. Dispose sets the field to null.
		/// </summary>
		private System.Timers.Timer _timToUpdateItem;
		/// <summary>
		/// OnMvpMsgreceived also uses this list to find the latest flag race time in an incoming
		/// batch. TrackCondition and Brightness are not in it, so those items never move the
		/// current flag.
		/// </summary>
		private ItemType[] _flags;

		#endregion

		#region Constructors

		public ServiceRaceItem() : base()
		{
			// The item types that decide the current flag (see GetCurrentFlagRaceItem).
			_flags = new[] { ItemType.ActiveSession, ItemType.RaceStart, ItemType.RaceRestart, ItemType.GreenFlag, ItemType.FullCourseYellow,
				ItemType.Code60, ItemType.YellowFlag, ItemType.SlowZone, ItemType.White, ItemType.RedFlag, ItemType.SafetyCar };
			// The timer is created stopped. It starts only in OnMvpMsgreceived.
			_timToUpdateItem = new System.Timers.Timer(1000);
			_timToUpdateItem.Elapsed += TimToUpdateItemElapsed;

			// These subscriptions route the messages to OnMvpMsgreceived.
			SubscribeMvpMsg(MessageLorroRixString.WcfMsgSetRaceItems);
			SubscribeMvpMsg(MessageLorroRixString.WcfMsgDeleteRaceItems);
		}

		#endregion

		#region Properties

		public IRaceItemManager RaceItemMng
		{
			get { return Mdl.RaceItemManager; }
		}

		#endregion

		#region Methods

		public override void OnMvpMsgreceived( string message, object args )
		{
			// The session id is read once, so every test in this call uses the same session even
			// if the selection changes meanwhile.
			long sessionId = Mdl.SrvContextSelector.CurrentSessionId;

			if (message == MessageLorroRixString.WcfMsgSetRaceItems)
			{
				WcfMsgSetRaceItems.Results msgData = args as WcfMsgSetRaceItems.Results;

				if (msgData == null || msgData.RaceItems.IsNullOrEmpty())
				{
					return;
				}

				// -1 marks that no flag item has been found yet. Example: a batch for the current
				// session with GreenFlag at 120, YellowFlag at 250 and TrackCondition at 300
				// leaves raceTime at 250, because TrackCondition is not in _flags.
				double raceTime = -1;

				foreach (RaceItem raceItem in msgData.RaceItems)
				{
					if (raceItem.SessionId == sessionId && _flags.Contains( raceItem.ItemType ) && raceTime < raceItem.RaceTime)
					{
						raceTime = raceItem.RaceTime;
					}
				}

				// A batch with no flag item for the current session publishes nothing and leaves
				// the timer as it is.
				if (raceTime == -1)
				{
					return;
				}

				// The latest flag time becomes maxRacetime. GetCurrentFlagRaceItem can then widen
				// its filter enough to include the new item even when it lies ahead of the current
				// race-time filter.
				ResetRaceItemTimer(sessionId, raceTime);

				if (msgData.RaceItems.Any( o => o.SessionId == sessionId ) && Mdl.SrvRaceTime.RaceTimeViewModel.IsLive)
				{
					// Starting a timer that is already running has no further effect. Later ticks
					// refresh the flag without any new message arriving.
					_timToUpdateItem.Start();
				}
			}
			else if (message == MessageLorroRixString.WcfMsgDeleteRaceItems || message == MessageLorroRixString.WcfMsgDeleteAllRaceItems || message == MessageLorroRixString.WcfMsgDeleteAllRaceItemsBefore)
			{
				// Deletes recompute with the default maxRacetime, so the filter width stays at 1.
				ResetRaceItemTimer(sessionId);
			}
		}

		/// <summary>
		/// Sends the request without waiting. The items are expected back as a set message handled
		/// in OnMvpMsgreceived. A send failure is logged as a warning and not rethrown.
		/// </summary>
		public void AskAllRaceItems( long sessionId )
		{
			try
			{
				Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllRaceItems(sessionId));
			}
			catch (Exception e)
			{
				Mdl.Logger.Warn(e);
			}
		}

		/// <summary>
		/// Unlike the other requests, this one uses the synchronous send, so the caller waits for
		/// it. The model's InstanceID goes with the items. When IsNullOrEmpty reports the input as
		/// empty, nothing is sent.
		/// </summary>
		public void AskSetRaceItems( IEnumerable<RaceItem> raceItems )
		{
			if (raceItems.IsNullOrEmpty())
			{
				return;
			}

			try
			{
				var wcfMsg = new WcfMsgSetRaceItems( new WcfMsgSetRaceItems.Arguments( raceItems.ToArray(), Mdl.InstanceID ) );
				Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		/// <summary>
		/// Sends asynchronously. A failure is only logged, so callers get no sign that the delete
		/// did not go out.
		/// </summary>
		public void AskDeleteRaceItems( IEnumerable<long> ids )
		{
			if (ids.IsNullOrEmpty())
			{
				return;
			}

			try
			{
				Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteRaceItems( new WcfMsgDeleteRaceItems.Arguments( ids.ToArray(), Mdl.InstanceID ) ));
			}
			catch (Exception e)
			{
				Mdl.Logger.Warn(e);
			}
		}

		/// <summary>
		/// A null from the manager becomes an empty array, so the race-time filter never receives
		/// null. With useRaceTimeFilter false, the manager's items are returned unfiltered.
		/// </summary>
		public IEnumerable<RaceItem> GetAllRaceItems( long sessionId, bool useRaceTimeFilter = true )
		{
			IEnumerable<RaceItem> raceitems = RaceItemMng.GetAllRaceItemBySession( sessionId ) ?? new RaceItem[0];
			if( !useRaceTimeFilter )
			{
				return raceitems;
			}
			return Mdl.SrvRaceTime.FilterByRaceTime(raceitems);
		}

		public RaceItem GetRaceStartItem( long sessionId )
		{
			return RaceItemMng.GetRaceStartItem(sessionId);
		}

		/// <summary>
		/// Replays the session's items in race-time order. Each item passes through
		/// FilterByRaceTime with width temps, and the last accepted flag wins, subject to the
		/// priority rules below. With no valid session or no items, a placeholder with ItemType
		/// Not_Defined is returned. Example: RaceStart 0, YellowFlag sector S1 at 50,
		/// FullCourseYellow at 60, YellowFlag S2 at 70, GreenFlag S1 at 80 and GreenFlag with no
		/// sector at 90. The current item moves RaceStart, Yellow S1, FCY. Yellow S2 is skipped
		/// under FCY. Green S1 is refused because S2 is still yellow. The final result is the
		/// track-wide GreenFlag at 90.
		/// </summary>
		public RaceItem GetCurrentFlagRaceItem( long sessionId, double maxRacetime = -1)
		{
			RaceItem retour = new RaceItem { ItemType = ItemType.Not_Defined };

			if (sessionId <= 0)
			{
				return retour;
			}

			// OrderBy is stable, so items with equal race times keep the manager's order and the
			// later one wins.
			RaceItem[] raceItems = RaceItemMng.GetAllRaceItemBySession( sessionId )?.OrderBy( o => o.RaceTime ).ToArray();

			if (!raceItems.IsNullOrEmpty())
			{
				// A width of 1 is passed to FilterByRaceTime unless maxRacetime widens it.
				int temps = 1;

				if (maxRacetime > 0)
				{
					double raceTimeGap = maxRacetime - Mdl.SrvRaceTime.CurrentRaceTimeFilter;
					if (raceTimeGap > 0)
					{
						// Widens the race-time filter to cover up to maxRacetime. Example:
						// maxRacetime 125.3 with a current filter of 100 gives raceTimeGap 25.3 and
						// temps 26 + 10 = 36. Without a positive gap, temps stays 1.
						temps = (int) Math.Ceiling( raceTimeGap ) + 10;
					}
				}
				

				// Set by White, RedFlag or SafetyCar. Only a GreenFlag that becomes current clears
				// it.
				bool flagYellow = false;
				// Set by FullCourseYellow or Code60. Cleared the same way as flagYellow.
				bool flagFCY = false;
				// Holds the sectors of YellowFlag and SlowZone items that no sectored GreenFlag
				// has cleared yet.
				var sectorIdYellow = new HashSet<string>();

                foreach (RaceItem raceItem in raceItems)
				{
					RaceItem ri = Mdl.SrvRaceTime.FilterByRaceTime(raceItem, temps);

                    if (ri is null || !_flags.Contains(raceItem.ItemType))
                        continue;

                    switch (ri.ItemType)
                    {
                       // Session markers always become current. They leave the flags and the
                       // sector set untouched, so a later sectored GreenFlag still sees the
                       // earlier cautions.
                       case ItemType.ActiveSession:
                       case ItemType.RaceStart:
                       case ItemType.RaceRestart:
                           retour = ri;
                           break;
                       case ItemType.GreenFlag:
                           bool isTrackWide = string.IsNullOrEmpty(ri.SectorId);
                           if (!isTrackWide)
                           {
                               sectorIdYellow.Remove(ri.SectorId);
                           }

                           // A GreenFlag without SectorId clears every caution. One with a
                           // sector only becomes current once no sector is still yellow and
                           // neither flag is raised, so clearing a sector cannot end a RedFlag,
                           // White, SafetyCar or FCY period.
                           if (isTrackWide || (sectorIdYellow.Count == 0 && !flagYellow && !flagFCY))
                           {
                               flagFCY = false;
                               flagYellow = false;
                               retour = ri;
                           }
                           break;
                       case ItemType.FullCourseYellow:
                       case ItemType.Code60:
                           
                           // FCY items do not replace a RedFlag, White or SafetyCar that is still
                           // active.
                           if (flagYellow)
                           {
                               continue;
                           }

                           retour = ri;
                           flagFCY = true;
                           break;
                       case ItemType.YellowFlag:
                       case ItemType.SlowZone:
                           if (!string.IsNullOrEmpty(ri.SectorId))
                           {
                               sectorIdYellow.Add(ri.SectorId);
                           }

                           // The sector is recorded before the item is skipped, so a later
                           // sectored GreenFlag still has to clear it even under FCY or RedFlag.
                           if (flagFCY || flagYellow)
                           {
                               continue;
                           }
                           retour = ri;
                           break;
					   case ItemType.White:
					   case ItemType.RedFlag:
					   case ItemType.SafetyCar:
							// These always become current, even over one another and over FCY.
							flagYellow = true;
                           retour = ri;
							break;
                    }
				}
			}

			return retour;
		}

		/// <summary>
		/// Walks the filtered items in passing-time order up to endPassingTime. It sets the Is
		/// flags for each caution seen and, for a bounded window, the share of the window each
		/// caution covered. It also computes time-weighted averages of track condition and
		/// brightness, or their last values when getLastTrackCondition is set. With the default
		/// endPassingTime the window is open: no percentages and no averages are computed. An
		/// invalid session gives an empty status, while an exception is logged and gives null.
		/// </summary>
		public TrackStatus GetTrackStatus( long sessionId, double startPassingTime, double endPassingTime = double.MaxValue, bool getLastTrackCondition = false )
		{
            try
            {
				var retour = new TrackStatus { StartPassingTime = startPassingTime, EndPassingTime = endPassingTime };

				if (sessionId <= 0)
				{
					return retour;
				}

				IEnumerable<RaceItem> flags = GetAllRaceItems(sessionId)?.OrderBy( o => o.PassingTime ).ToArray();
				bool takeInCount = endPassingTime != double.MaxValue;
				// Percentages divide a span by duree and multiply by 100. With an open window
				// duree is 1, but no percentage is then computed.
				double duree = takeInCount ? endPassingTime - startPassingTime : 1;

				// Each value is the start of a span still open for that caution, already clipped
				// to the window start, or -1 when no span is open.
				double dateTmpFCY = -1;
				double dateTmpYellow = -1;
				double dateTmpSlowZone = -1;
				double dateTmpSafetyCar = -1;

				// The totals sum the seconds already weighted. The cumulative values sum value
				// times seconds. Their ratio is the average.
				double? totalTrackConditionTmp = 0;
				double? totalBrighnessTmp = 0;

				double? cumulTrackCondition = 0;
				double? cumulBrighness = 0;
				var sectorIdYellow = new HashSet<string>();
				var sectorIdSlowZone = new HashSet<string>();

				// lastTrackConditionPassingTime and lastBrightnessPassingTime hold the last value
				// seen. The matching Time fields hold the time from which that value counts.
				double? lastTrackConditionPassingTime = null;
				double? lastBrightnessPassingTime = null;
				double? lastTrackConditionTime = null;
				double? lastBrightnessTime = null;

                if (!flags.IsNullOrEmpty())
                {
                    foreach (RaceItem raceItem in flags)
                    {
                        if (raceItem.PassingTime > endPassingTime)
                        {
                            // Items are sorted by passing time, so the first item past the window
                            // ends the walk.
                            break;
                        }

                        switch (raceItem.ItemType)
                        {
                            case ItemType.GreenFlag:
                                bool isTrackWide = string.IsNullOrEmpty(raceItem.SectorId);
                                if (!isTrackWide)
                                {
                                    sectorIdYellow.Remove(raceItem.SectorId);
                                    sectorIdSlowZone.Remove(raceItem.SectorId);
                                }

                                
                                // Spans are closed only by GreenFlags inside a bounded window. An
                                // earlier GreenFlag is handled by the reset below.
                                if (takeInCount && raceItem.PassingTime >= startPassingTime)
								{
									if (retour.IsYellow && dateTmpYellow > -1)
									{
										// A sectored yellow span closes only when its last sector
										// clears, or on a GreenFlag without sector.
										if (isTrackWide || sectorIdYellow.Count == 0)
										{
											// Share of the window, in percent. Example: window 100
											// to 300, yellow at 150 and global GreenFlag at 200
											// gives (200 - 150) / 200 * 100 = 25.
											retour.PercentageYellow += (raceItem.PassingTime - dateTmpYellow) / duree * 100;
											dateTmpYellow = -1;
										}
									}

									if (retour.IsSlowZone && dateTmpSlowZone > -1)
									{
										if (isTrackWide || sectorIdSlowZone.Count == 0)
										{
											retour.PercentageSlowZone += (raceItem.PassingTime - dateTmpSlowZone) / duree * 100;
											dateTmpSlowZone = -1;
										}
									}

									// FCY and safety car spans close only on a GreenFlag without
									// sector.
									if (retour.IsFCY && dateTmpFCY > -1 && isTrackWide)
									{
										retour.PercentageFCY += (raceItem.PassingTime - dateTmpFCY) / duree * 100;
										dateTmpFCY = -1;
									}

									if (retour.IsSafetyCar && dateTmpSafetyCar > -1 && isTrackWide)
									{
										retour.PercentageSafetyCar += (raceItem.PassingTime - dateTmpSafetyCar) / duree * 100;
										dateTmpSafetyCar = -1;
									}
								}

								// Only a GreenFlag at or before the window start resets the Is
								// flags. Inside the window they stay set, so the result reports
								// any caution that held at some point.
								if (startPassingTime >= raceItem.PassingTime)
								{
									if (sectorIdYellow.Count == 0)
									{
										retour.IsYellow = false;
										dateTmpYellow = -1;
									}

									if (sectorIdSlowZone.Count == 0)
									{
										retour.IsSlowZone = false;
										dateTmpSlowZone = -1;
									}

									// A sectored GreenFlag before the window resets everything
									// only when no red, safety car, yellow or slow zone is still
									// active. A GreenFlag with no sector always resets.
									if (isTrackWide || (!isTrackWide && !retour.IsRed && !retour.IsSafetyCar && !retour.IsYellow && !retour.IsSlowZone))
									{
										retour.SetGreen();

										// Besides SetGreen, every open span and both sector sets
										// are cleared, so no earlier caution leaks into the
										// window.
										dateTmpFCY = -1;
										dateTmpSafetyCar = -1;
										dateTmpSlowZone = -1;
										dateTmpYellow = -1;
										sectorIdYellow.Clear();
										sectorIdSlowZone.Clear();
									}
								}

								break;
							case ItemType.YellowFlag:
								// Any caution turns IsGreen off. Only the reset path above turns
								// the status green again.
								retour.IsGreen = false;
								retour.IsYellow = true;

								if (!string.IsNullOrEmpty(raceItem.SectorId))
								{
									sectorIdYellow.Add(raceItem.SectorId);
								}

								// A span opens only when none is open, so a second yellow in
								// another sector does not restart the span.
								if (dateTmpYellow == -1)
								{
									// Clips the span to the window. Example: for window 100 to
									// 300, a yellow at 80 opens the span at 100, and a yellow at
									// 150 opens it at 150.
									dateTmpYellow = raceItem.PassingTime <= startPassingTime ? startPassingTime : raceItem.PassingTime <= endPassingTime ? raceItem.PassingTime : -1;
								}
								break;
							case ItemType.White:
							case ItemType.SafetyCar:
								retour.IsGreen = false;
								retour.IsSafetyCar = true;

								if (dateTmpSafetyCar == -1)
								{
									dateTmpSafetyCar = raceItem.PassingTime <= startPassingTime ? startPassingTime : raceItem.PassingTime <= endPassingTime ? raceItem.PassingTime : -1;
								}
								break;
							case ItemType.SlowZone:
								retour.IsGreen = false;
								retour.IsSlowZone = true;

								if (!string.IsNullOrEmpty(raceItem.SectorId))
								{
									sectorIdSlowZone.Add(raceItem.SectorId);
								}

								if (dateTmpSlowZone == -1)
								{
									dateTmpSlowZone = raceItem.PassingTime <= startPassingTime ? startPassingTime : raceItem.PassingTime <= endPassingTime ? raceItem.PassingTime : -1;
								}
								break;
							case ItemType.FullCourseYellow:
							case ItemType.Code60:
								retour.IsGreen = false;
								retour.IsFCY = true;

								if (dateTmpFCY == -1)
								{
									dateTmpFCY = raceItem.PassingTime <= startPassingTime ? startPassingTime : raceItem.PassingTime <= endPassingTime ? raceItem.PassingTime : -1;
								}
								break;
							// RedFlag only sets IsRed. It opens no span, so it has no percentage.
							case ItemType.RedFlag:
								retour.IsGreen = false;
								retour.IsRed = true;
								break;
							case ItemType.TrackCondition:
                                // Items are sorted, so the last value before the window end wins.
                                if (getLastTrackCondition)
                                {
                                    retour.TrackCondition = raceItem.ValueDouble;
                                }
                                else
                                {
                                    var value = raceItem.ValueDouble;
                                    if (value.HasValue)
                                    {
                                        // Values set before the window count only from its start.
                                        // Example: condition 2 at 50 and 4 at 150, window 100 to
                                        // 300. The first value counts from 100. The second adds 2
                                        // × 50 = 100 over 50 s. The end adds 4 × 150 = 600 over
                                        // 150 s. The average is 700 / 200 = 3.5.
                                        var tmpTime = Math.Max((double) raceItem.PassingTime, startPassingTime);

                                        if (lastTrackConditionPassingTime.HasValue)
                                        {
                                            cumulTrackCondition += lastTrackConditionPassingTime * (tmpTime - lastTrackConditionTime);
                                            totalTrackConditionTmp += tmpTime - lastTrackConditionTime;
                                        }

                                        lastTrackConditionPassingTime = raceItem.ValueDouble;
                                        lastTrackConditionTime = tmpTime;
                                    }
                                }
                                break;
							case ItemType.Brightness:
                                if (getLastTrackCondition)
                                {
                                    retour.Brightness = raceItem.ValueDouble;
                                }
                                else
                                {
                                    var value = raceItem.ValueDouble;
                                    if (value.HasValue)
                                    {
                                        var tmpTime = Math.Max((double) raceItem.PassingTime, startPassingTime);
                                        if (lastBrightnessPassingTime.HasValue)
                                        {
                                            cumulBrighness += lastBrightnessPassingTime * (tmpTime - lastBrightnessTime);
                                            totalBrighnessTmp += tmpTime - lastBrightnessTime;
                                        }

                                        lastBrightnessPassingTime = raceItem.ValueDouble;
                                        lastBrightnessTime = tmpTime;
                                    }
                                }

                                break;
						}
					}

					// Spans still open at the window end are closed at endPassingTime.
					if (takeInCount)
					{
						if (retour.IsYellow && dateTmpYellow > -1)
						{
							retour.PercentageYellow += (endPassingTime - dateTmpYellow) / duree * 100;
						}

						if (retour.IsSlowZone && dateTmpSlowZone > -1)
						{
							retour.PercentageSlowZone += (endPassingTime - dateTmpSlowZone) / duree * 100;
						}

						if (retour.IsFCY && dateTmpFCY > -1)
						{
							retour.PercentageFCY += (endPassingTime - dateTmpFCY) / duree * 100;
						}

						if (retour.IsSafetyCar && dateTmpSafetyCar > -1)
						{
							retour.PercentageSafetyCar += (endPassingTime - dateTmpSafetyCar) / duree * 100;
						}
					}

					if (!getLastTrackCondition)
					{
						// The last value carries on to the window end. An average is written only
						// for a bounded window.
						if (lastTrackConditionPassingTime != null && takeInCount)
						{
                            cumulTrackCondition += lastTrackConditionPassingTime * (endPassingTime - lastTrackConditionTime);
							totalTrackConditionTmp += (endPassingTime - lastTrackConditionTime);

							// The total is zero when the only value begins exactly at the window
							// end. In that case TrackCondition stays unset and no division is
							// done.
							if (totalTrackConditionTmp > 0)
							{
								retour.TrackCondition = cumulTrackCondition / totalTrackConditionTmp;
							}
						}

						if (lastBrightnessPassingTime != null && takeInCount)
						{
                            cumulBrighness += lastBrightnessPassingTime * (endPassingTime - lastBrightnessTime);
							totalBrighnessTmp += endPassingTime - lastBrightnessTime;

							if (totalBrighnessTmp > 0)
							{
								retour.Brightness = cumulBrighness / totalBrighnessTmp;
							}
						}
					}
				}

				return retour;
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
                return null;
            }
		}

		/// <summary>
		/// Builds a timeline of flag periods. Each entry's ValueDouble is set to the race time at
		/// which the next entry starts, and the last entry ends at the current race-time filter.
		/// Entries of the same type in a row are merged. Example: FCY at 30, GreenFlag with no
		/// sector at 50 and RedFlag at 70 give Green 0–30, FCY 30–50, Green 50–70, and Red from 70
		/// to the filter. A session id of zero or less, or any exception, gives null.
		/// </summary>
		public IEnumerable<RaceItemViewModel> GetAllFlags( long sessionId, double maxRacetime = -1, bool includedYellow = false )
		{
			try
			{
                if (sessionId <= 0)
                {
                    return null;
                }

                // The width temps below is derived from maxRacetime the same way as in
                // GetCurrentFlagRaceItem.
                RaceItem[] raceItems = RaceItemMng.GetAllRaceItemBySession( sessionId )?.OrderBy( o => o.RaceTime ).ToArray();

				var sectorIdYellow = new HashSet<string>();

				var retour = new List<RaceItemViewModel>();
				// The timeline always starts with a GreenFlag entry at RaceTime 0 with Id 0,
				// even when the session has no items.
				RaceItemViewModel flag = new RaceItemViewModel();
				flag.BeginUpdate();
				flag.Id = 0;
				flag.ItemType = (ItemType.GreenFlag);
				flag.Name = ItemType.GreenFlag.ToString();
				flag.RaceTime = (0);
				flag.EndUpdate();
				retour.Add( flag );
				
                if (!raceItems.IsNullOrEmpty())
                {
                    int temps = 1;

                    if (maxRacetime > 0)
                    {
                        double raceTimeGap = maxRacetime - Mdl.SrvRaceTime.CurrentRaceTimeFilter;
                        if (raceTimeGap > 0)
                        {
                            temps = (int) Math.Ceiling(raceTimeGap) + 10;
                        }
                    }

                    // Set by White, SafetyCar or RedFlag. It blocks sectored GreenFlags until a
                    // GreenFlag with no sector is accepted.
                    bool flagYellow = false;
                    foreach (RaceItem raceItem in raceItems)
                    {
                        RaceItem ri = Mdl.SrvRaceTime.FilterByRaceTime(raceItem, temps);

                        if (ri is null)
                        {
                            continue;
                        }

                        switch (raceItem.ItemType)
                        {
                            case ItemType.GreenFlag:
                                bool isTrackWide = string.IsNullOrEmpty(raceItem.SectorId);
                                if (!isTrackWide)
                                {
                                    sectorIdYellow.Remove(raceItem.SectorId);
                                }

                                // A GreenFlag is skipped when the current entry is already
                                // GreenFlag, or when it is sectored while sectors stay yellow or
                                // a RedFlag, White or SafetyCar is active.
                                if ((!isTrackWide && (sectorIdYellow.Count != 0 || flagYellow)) || flag.ItemType == ItemType.GreenFlag)
                                {
                                    continue;
                                }

                                // The open entry is closed at this item's race time before the new
                                // entry is added. Every accepted item follows this close-then-add
                                // order.
                                flagYellow = false;
                                flag.BeginUpdate();
                                flag.ValueDouble = raceItem.RaceTime;
                                flag.EndUpdate();
                                flag = new RaceItemViewModel();
                                flag.BeginUpdate();
                                flag.Id = (raceItem.Id);
                                flag.ItemType = (raceItem.ItemType);
                                flag.Name = (raceItem.Name);
                                flag.RaceTime = (raceItem.RaceTime);
                                flag.EndUpdate();
                                retour.Add( flag );
                                break;
                            case ItemType.YellowFlag:
                            case ItemType.SlowZone:
                            case ItemType.FullCourseYellow:
                            case ItemType.Code60:

                                // The sector is recorded before the includedYellow check. Hidden
                                // yellows therefore still block sectored GreenFlags.
                                if (!string.IsNullOrEmpty(raceItem.SectorId))
                                {
                                    sectorIdYellow.Add(raceItem.SectorId);
                                }

                                // Without includedYellow, only FCY and Code60 can enter the
                                // timeline as cautions.
                                if (!includedYellow && (raceItem.ItemType == ItemType.SlowZone || raceItem.ItemType == ItemType.YellowFlag))
                                {
                                    continue;
                                }

                                // Yellow and FCY entries never interrupt a RedFlag, SafetyCar or
                                // White entry.
                                if (flag.ItemType == ItemType.RedFlag || flag.ItemType == ItemType.SafetyCar || flag.ItemType == ItemType.White)
                                {
                                    continue;
                                }

                                // A YellowFlag or SlowZone is shown only while some sector is
                                // yellow. FCY items always pass.
                                if ((raceItem.ItemType != ItemType.FullCourseYellow && raceItem.ItemType != ItemType.Code60) && sectorIdYellow.Count <= 0)
                                {
                                    continue;
                                }

                                // A repeat of the current type adds no entry. FullCourseYellow and
                                // Code60 count as different types.
                                if (flag.ItemType == raceItem.ItemType)
                                {
                                    continue;
                                }

                                flag.BeginUpdate();
                                flag.ValueDouble = raceItem.RaceTime;
                                flag.EndUpdate();
                                flag = new RaceItemViewModel();
                                flag.BeginUpdate();
                                flag.Id = (raceItem.Id);
                                flag.ItemType = (raceItem.ItemType);
                                flag.Name = (raceItem.Name);
                                flag.RaceTime = (raceItem.RaceTime);
                                flag.EndUpdate();
                                retour.Add( flag );
                                break;
                            case ItemType.White:
                            case ItemType.SafetyCar:
                                // White and SafetyCar do not replace a RedFlag or each other.
                                if (flag.ItemType == ItemType.SafetyCar || flag.ItemType == ItemType.White ||
                                    flag.ItemType == ItemType.RedFlag)
                                {
                                    continue;
                                }

                                flagYellow = true;
                                flag.BeginUpdate();
                                flag.ValueDouble = raceItem.RaceTime;
                                flag.EndUpdate();
                                flag = new RaceItemViewModel();
                                flag.BeginUpdate();
                                flag.Id = (raceItem.Id);
                                flag.ItemType = (raceItem.ItemType);
                                flag.Name = (raceItem.Name);
                                flag.RaceTime = (raceItem.RaceTime);
                                flag.EndUpdate();
                                retour.Add(flag);
                                break;
                            case ItemType.RedFlag:
                                // RedFlag replaces any entry but another RedFlag, including
                                // SafetyCar and White.
                                if (flag.ItemType == ItemType.RedFlag)
                                {
                                    continue;
                                }

                                flagYellow = true;
                                flag.BeginUpdate();
                                flag.ValueDouble = raceItem.RaceTime;
                                flag.EndUpdate();
                                flag = new RaceItemViewModel();
                                flag.BeginUpdate();
                                flag.Id = (raceItem.Id);
                                flag.ItemType = (raceItem.ItemType);
                                flag.Name = (raceItem.Name);
                                flag.RaceTime = (raceItem.RaceTime);
                                flag.EndUpdate();
                                retour.Add( flag );
                                break;
                        }
                    }
                }

                flag.BeginUpdate();
                // The last entry is still open, so it ends at the current race-time filter.
                flag.ValueDouble = Mdl.SrvRaceTime.CurrentRaceTimeFilter;
                flag.EndUpdate();

                return retour;
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
                return null;
            }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Calling this a second time does nothing. The timer is released only on the disposing
		/// path.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if (_disposed)
			{
				return;
			}

			if (disposing && _timToUpdateItem != null)
			{
				_timToUpdateItem.Stop();
				// Detaching the handler before disposal means no further tick runs
				// ResetRaceItemTimer on this instance.
				_timToUpdateItem.Elapsed -= TimToUpdateItemElapsed;
				_timToUpdateItem.Dispose();
				_timToUpdateItem = null;
			}

			_disposed = true;
		}

		/// <summary>
		/// Recomputes the current flag and publishes it to MVP subscribers. The timer itself is not
		/// changed here.
		/// </summary>
		private void ResetRaceItemTimer( long sessionId, double maxRacetime = -1 )
		{
			RaceItem currentFlag = GetCurrentFlagRaceItem(sessionId, maxRacetime);
			this.SendMvpMsg(MessageLorroRixString.MvpMsgCurrentFlagChanged, currentFlag);
		}

		/// <summary>
		/// Runs on the timer's thread. It reads the current session at tick time, so a change of
		/// session is picked up. It uses the default maxRacetime, so the filter width is 1.
		/// </summary>
		private void TimToUpdateItemElapsed( object sender, ElapsedEventArgs e )
		{
			ResetRaceItemTimer(Mdl.SrvContextSelector.CurrentSessionId);
		}

		#endregion
	}
}
