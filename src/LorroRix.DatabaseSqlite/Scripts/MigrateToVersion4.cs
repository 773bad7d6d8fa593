/*
 * Rewrites existing rows so an older database fits the version 4 layout. Tracks get reset pit
 * ratios and pit lane speed, a repaired section list, and pit entry and exit distances. Sessions
 * get their duration and distance fields made consistent with their duration type, cars carrying
 * either old flag are marked as watched, and each event without one gets a "Default" class. All
 * four passes share one transaction on the given connection, so either every change is committed
 * or all are rolled back and the exception goes back to the caller. The session pass reuses the
 * track list loaded by the track pass rather than querying again.
 */
using LorroRix.DatabaseSqlite.Model;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DatabaseSqlite.Scripts;

/// <summary>
/// Moves track, session, car and class data to the version 4 layout in a single transaction.
/// </summary>
internal static class MigrateToVersion4
{
    /// <summary>
    /// A null connection counts as nothing to migrate and returns without error, so the caller
    /// still goes on to record version 4.
    /// </summary>
    public static void MigrateDatabase(SQLiteConnection db)
    {
        if (db == null)
            return;

        try
        {
            // Every write from here to Commit belongs to this transaction; each throw below lands
            // in the catch, which rolls all of them back.
            db.BeginTransaction();

            // Track migration
            var tracks = db.Query<TrackDB>($@"Select * from Track");
            if (tracks != null)
            {
                foreach (var item in tracks)
                {
                    // Reinitialize default properties
                    item.RatioIN = 1;
                    item.RatioOUT = 1;
                    // These values are set on every track, so every track row is updated below,
                    // even when its sections need no change.
                    item.PitlaneSpeed = 80;

                    // Sections are edited on the converted model and only reach the row through
                    // ConvertToDb when needSave is set.
                    var track = item.ConvertToModel();
                    // A track without a section list keeps its old distances and only gets the
                    // reset values above.
                    if (track.TrackSections != null)
                    {
                        var needFL = false;
                        var needIn = false;
                        var needOut = false;
                        var needSave = false;

                        // iterate track sections
                        for (int i = track.TrackSections.Count - 1; i >= 0; i--)
                        {
                            // The loop walks backwards so that RemoveAt on an OPTIONAL section
                            // does not shift the sections still to be visited. When two IN or two
                            // OUT sections exist, the one with the lower index is visited last and
                            // its start wins.
                            var trackSection = track.TrackSections[i];
                            switch (trackSection.TrackSectionType)
                            {
                                case TrackSectionType.FinishLine:
                                    needFL = true;
                                    if (trackSection.TrackSectionStart != 0)
                                    {
                                        // A finish line section always starts and ends at 0.
                                        trackSection.TrackSectionStart = 0;
                                        trackSection.TrackSectionEnd = 0;
                                        needSave = true;
                                    }
                                    break;

                                case TrackSectionType.OPTIONAL:
                                    // Optional sections are dropped, not converted.
                                    track.TrackSections.RemoveAt(i);
                                    needSave = true;
                                    break;

                                case TrackSectionType.IN:
                                    needIn = true;
                                    // IN and OUT sections are kept as they are; only their start
                                    // is copied into the row's distance field, with any fractional
                                    // part dropped by the int cast.
                                    item.DistanceIn = (int)trackSection.TrackSectionStart;
                                    break;

                                case TrackSectionType.OUT:
                                    needOut = true;
                                    item.DistanceOut = (int)trackSection.TrackSectionStart;
                                    break;
                            }
                        }

                        // Missing sections are appended after the existing ones in the order FL,
                        // IN, OUT, each with the same colour value and an end of 0.
                        if (!needFL)
                        {
                            track.TrackSections.Add(new TrackSection()
                            {
                                TrackSectionColor = "#FFFFFFFF",
                                TrackSectionName = "FL",
                                TrackSectionStart = 0,
                                TrackSectionEnd = 0,
                                TrackSectionType = TrackSectionType.FinishLine
                            });
                            needSave = true;
                        }
                        if (!needIn)
                        {
                            // Missing pit entry defaults to 100 before the end of the lap, for
                            // example 4200 on a 4300 long track; missing pit exit defaults to 100.
                            item.DistanceIn = track.TrackLength - 100;
                            track.TrackSections.Add(new TrackSection()
                            {
                                TrackSectionColor = "#FFFFFFFF",
                                TrackSectionName = "IN",
                                TrackSectionStart = item.DistanceIn,
                                TrackSectionEnd = 0,
                                TrackSectionType = TrackSectionType.IN
                            });
                            needSave = true;
                        }
                        if (!needOut)
                        {
                            // Unlike the pit entry, the pit exit default does not depend on the
                            // track length.
                            item.DistanceOut = 100;
                            track.TrackSections.Add(new TrackSection()
                            {
                                TrackSectionColor = "#FFFFFFFF",
                                TrackSectionName = "OUT",
                                TrackSectionStart = item.DistanceOut,
                                TrackSectionEnd = 0,
                                TrackSectionType = TrackSectionType.OUT
                            });
                            needSave = true;
                        }

                        if (needSave)
                        {
                            // Only sections are copied back from the converted record; the other
                            // fields set on the item above are kept.
                            var temp = item.ConvertToDb(track);
                            item.TrackSections = temp.TrackSections;
                        }
                    }

                    // update track
                    if (db.Update(item) <= -1)
                        throw new Exception($"Error while updating track {item.TrackName} with id {item.Id}");
                }
            }

            // get sessions
            var sessions = db.Query<SessionDB>("select * from session");
            if (sessions != null)
            {
                // Sessions of this type become type 1 with the duration cleared.
                var oldDurationType = 3;
                var toUpdate = new List<SessionDB>();
                // Each session goes through at most one branch, so a session converted from the
                // old type is not also turned into a lap count in this pass.
                foreach (var sessionTmp in sessions)
                {
                    // convert sessions
                    if (sessionTmp.DurationType == oldDurationType)
                    {
                        sessionTmp.DurationType = (int)DurationType.Distance;
                        sessionTmp.SessionDuration = 0;
                        toUpdate.Add(sessionTmp);
                    }
                    else if (sessionTmp.DurationType == (int)DurationType.Distance)
                    {
                        // When the track query returned a list, a Distance session whose event has
                        // no track, or only a zero-length one, keeps both its duration and its
                        // distance. The duration is cleared alone only when there is no track list
                        // at all.
                        if (tracks != null)
                        {
                            // Takes the first track of the event; without one, or with zero
                            // length, the session is left unchanged.
                            var trackTmp = tracks.FirstOrDefault(t => t.ParentId == sessionTmp.EventId);
                            if (trackTmp != null && trackTmp.TrackLength > 0)
                            {
                                sessionTmp.SessionDuration = 0;
                                // Distance becomes a lap count rounded up, for example 10000 on a
                                // 4300 long track gives 3 laps.
                                sessionTmp.SessionDistance = (int)Math.Ceiling(sessionTmp.SessionDistance / (double)trackTmp.TrackLength);
                                toUpdate.Add(sessionTmp);
                            }
                        }
                        else if (sessionTmp.SessionDuration != 0)
                        {
                            sessionTmp.SessionDuration = 0;
                            toUpdate.Add(sessionTmp);
                        }
                    }
                    else if (sessionTmp.DurationType == (int)DurationType.Duration)
                    {
                        // Duration sessions lose any distance; sessions of every other type are
                        // left untouched.
                        if (sessionTmp.SessionDistance != 0)
                        {
                            sessionTmp.SessionDistance = 0;
                            toUpdate.Add(sessionTmp);
                        }
                    }
                }

                // Changed sessions are written in one batch, and only when there is at least one.
                if (toUpdate.Count > 0)
                    if (db.UpdateAll(toUpdate, true) <= -1)
                        throw new Exception("Error while updating sessions.");
            }

            // MyTeam migration
            var cars = db.Query<CarDB>("select * from car");
            if (cars != null)
            {
                var toUpdate = new List<CarDB>();
                foreach (var item in cars)
                {
                    // Both old flags now map to Watch; the old flags are not cleared.
                    if (item.IsInMyTeam || item.IsEnemyToFollow)
                    {
                        item.Watch = true;
                        toUpdate.Add(item);
                    }
                }

                // As with sessions, only cars that actually changed are written, in one batch.
                if (toUpdate.Count > 0)
                    if (db.UpdateAll(toUpdate, true) <= -1)
                        throw new Exception("Error while updating the cars.");
            }

            // Classes creation
            var events = db.Query<EventDB>($@"Select * from event");
            if (events != null)
            {
                var toCreate = new List<ClassDB>();
                foreach (var item in events)
                {
                    // if class already exists, pass
                    var classes = db.Query<ClassDB>($@"select * from class where EventId = ?", item.Id);
                    // An event with no classes, or only classes with other names, gets a new
                    // Default class.
                    if (classes != null)
                    {
                        // Events that already have a "Default" class, in any letter case, get no
                        // second one.
                        if (classes.Any(c => c.Name.Equals("Default", StringComparison.InvariantCultureIgnoreCase))) continue;
                    }

                    // create new class
                    toCreate.Add(new ClassDB()
                    {
                        EndRaceMode = false,
                        EventId = item.Id,
                        LapStint = 20,
                        LastPitStopTime = 30,
                        PitStopTime = 30,
                        Name = "Default",
                        StintDuration = 60
                    });
                }

                // New classes are inserted in one batch after the loop, so the per-event queries
                // above never see rows added in this run. Each event id still gets at most one new
                // class.
                if (toCreate.Count > 0)
                    if (db.InsertAll(toCreate, true) <= -1)
                        throw new Exception("Error while creating the class.");
            }

            // Reached only after all four passes have succeeded, so a partial migration is never
            // committed.
            db.Commit();
        }
        catch (Exception)
        {
            // Undoes every pass, including track updates made before a later failure.
            db.Rollback();
            // Rethrowing lets the caller see the failure, so no version 4 row is written for a
            // rolled-back step.
            throw;
        }
    }
}
