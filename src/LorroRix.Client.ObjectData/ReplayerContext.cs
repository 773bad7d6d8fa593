/*
 * Keeps the state of a replay: message groups stored by int index, each group keyed by a race
 * time, along with the current index, the previous race time and the start times. A table maps
 * message result types to name strings. AdjustReplayerCurrentIndex moves the index to the first
 * group at or after a given race time, and Reset returns the state to zero.
 */
namespace LorroRix.Client.ObjectData
{
    using LorroRix.ObjectData.WcfMessages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ReplayerContext
    {
        public ReplayerContext()
        {
            // Each entry turns a message into a name. Only the inter-times entry looks at the
            // message itself, checking loop data before speed-acc loop data.
            ReplayerMappingMessage = new Dictionary<Type, Func<object, string>>
            {
                { typeof(WcfMsgSetRaceMessages.Results), t => "SetRaceMessage" },
                { typeof(WcfMsgSetRaceItems.Results), t => "SetRaceItem" },
                { typeof(WcfMsgSetSpeedAcs.Results), t => "SetSpeedAc" },
                { typeof(WcfMsgSetInOutTimes.Results), t => "SetInOutTime" },
                { typeof(WcfMsgSetInterTimes.Results), t =>
                    {
                        var d = t as WcfMsgSetInterTimes.Results;

                        if (d.IsLoopData)
                        {
                            return "SetLoopTime";
                        }
                        else if (d.IsSpeedAccLoopData)
                        {
                            return "SetSpeedAccLoopTime";
                        }
                        else
                        {
                            return "SetInterTime";
                        }
                    }
                },
                { typeof(WcfMsgSetLapTimes.Results), t => "SetLapTime" },
            };
        }

        public Dictionary<int, IGrouping<double, object>> ReplayerMsgList { get; set; }
        public Dictionary<Type, Func<object, string>> ReplayerMappingMessage { get; }
        public double ReplayerPreviousRaceTime { get; set; }
        public int ReplayerCurrentIndex { get; set; }
        public bool ReplayerIsInitializing { get; set; }
        public double StartReplayItemRacetime { get; set; }
        public DateTime StartReplayerDatetime { get; set; }

        public void Reset()
        {
            ReplayerCurrentIndex = 0;
            ReplayerPreviousRaceTime = 0;
            ReplayerMsgList?.Clear();
            ReplayerMsgList = null;
            StartReplayItemRacetime = 0;
            StartReplayerDatetime = DateTime.MinValue;
        }

        public void AdjustReplayerCurrentIndex(double racetime)
        {
            if (racetime < 0 || ReplayerMsgList == null)
            {
                return;
            }


            StartReplayItemRacetime = 0;

            // Walks the groups in the dictionary's enumeration order and stops at the first whose
            // race time is at or after racetime. For example, with keys 10, 20 and 30 and racetime
            // 15, the group keyed 20 is picked. If no group qualifies, the index keeps its old
            // value and StartReplayItemRacetime stays 0.
            foreach (var item in ReplayerMsgList)
            {
                if (item.Value.Key < racetime)
                {
                    continue;
                }

                ReplayerCurrentIndex = item.Key;
                ReplayerPreviousRaceTime = racetime;
                StartReplayItemRacetime = racetime;

                break;
            }
        }
    }
}
