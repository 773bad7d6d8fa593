using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.DataStream.Impl.AlKamelV2.DataModel;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl.AlKamelV2;

/// <summary>
/// Maps the AlKamelV2 feed's sector numbers, loop indexes, section names and flag texts to the
/// internal time, speed and race item types. The track maps are rebuilt from each
/// timing.session.track.info message.
/// </summary>
public class AlKamelV2MappingTables
{
    public AlKamelV2MappingTables()
    {
        MapRaceItem = new Dictionary<string, ItemType>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "GF", ItemType.GreenFlag }, { "GREEN", ItemType.GreenFlag },
            { "YF", ItemType.YellowFlag }, { "YELLOW", ItemType.YellowFlag },
            { "FCY", ItemType.FullCourseYellow }, { "FULL_COURSE_YELLOW", ItemType.FullCourseYellow },
            { "SC", ItemType.SafetyCar }, { "SAFETY_CAR", ItemType.SafetyCar },
            { "VSC", ItemType.VirtualSafetyCar }, { "CODE60", ItemType.Code60 },
            { "RF", ItemType.RedFlag }, { "RED", ItemType.RedFlag },
            { "SLOW", ItemType.SlowZone },
            { "CHK", ItemType.CheckeredFlag }, { "CHEQUERED", ItemType.CheckeredFlag }, { "FINISH", ItemType.CheckeredFlag },
        };
        // X2 loops are numbered from the lap line: "1" is L1, "2" the next type, up to L49.
        X2Time = new Dictionary<string, TimeType>(StringComparer.InvariantCultureIgnoreCase);
        for (TimeType t = TimeType.L1; t <= TimeType.L49; t++)
        {
            X2Time[(t - TimeType.L1 + 1).ToString()] = t;
        }
    }

    /// <summary>"car_driverNumber" to the driver's full name.</summary>
    public Dictionary<string, string> MapDriverProviderId { get; } = new(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>Sector number (1..n) to intermediate time type.</summary>
    public Dictionary<int, TimeType> MapTime { get; } = new();

    /// <summary>Loop index (as text) to loop time type; "0" is the lap line, which ends the lap.</summary>
    public Dictionary<string, TimeType> MapLoop { get; } = new(StringComparer.InvariantCultureIgnoreCase);

    public bool HasMapLoop => MapLoop.Count > 0;

    public int MapLoopCount => MapLoop.Count;

    /// <summary>Section name to its time and speed types.</summary>
    public Dictionary<string, (TimeType, SpeedType)> MapExtraSection { get; } = new(StringComparer.InvariantCultureIgnoreCase);

    public Dictionary<string, ItemType> MapRaceItem { get; }

    /// <summary>X2 loop to X2 time type.</summary>
    public Dictionary<string, TimeType> X2Time { get; }

    /// <summary>Sectors 1..n give I1..In.</summary>
    public void CreateInterMapping(int numberOfSectors)
    {
        MapTime.Clear();
        for (int i = 1; i <= Math.Min(numberOfSectors, 20); i++)
        {
            MapTime[i] = TimeType.I1 + (i - 1);
        }
    }

    /// <summary>
    /// Loop i gives Li, and the lap line (index 0) closes the lap as L(count). With loops 0, 1, 2:
    /// "1" is L1, "2" is L2, "0" is L3.
    /// </summary>
    public void CreateLoopMapping(IEnumerable<TimingSessionTrackInfoTimingLoops> loops)
    {
        MapLoop.Clear();
        var indexes = loops?.Where(x => x != null && int.TryParse(x.Index, out _)).Select(x => int.Parse(x.Index)).Distinct().ToList() ?? [];
        foreach (int index in indexes)
        {
            int loop = index == 0 ? indexes.Count : index;
            // L1..L49 only.
            if (loop >= 1 && loop <= 49)
            {
                MapLoop[index.ToString()] = TimeType.L1 + (loop - 1);
            }
        }
    }

    /// <summary>Sections in feed order give XTRAFEED_I1/V1, XTRAFEED_I2/V2... (ten at most).</summary>
    public void CreateXtraSectionMapping(IEnumerable<TimingSessionTrackInfoSection> sections)
    {
        MapExtraSection.Clear();
        int i = 0;
        foreach (var section in sections?.Where(x => !string.IsNullOrWhiteSpace(x?.Name)) ?? [])
        {
            if (i == 10)
            {
                break;
            }
            if (!MapExtraSection.ContainsKey(section.Name))
            {
                MapExtraSection[section.Name] = (TimeType.XTRAFEED_I1 + i, SpeedType.V1 + i);
                i++;
            }
        }
    }

    /// <summary>Unknown or empty flag texts give ItemType.Not_Defined.</summary>
    public ItemType GetRaceItem(string flag)
    {
        return !string.IsNullOrWhiteSpace(flag) && MapRaceItem.TryGetValue(flag.Trim(), out ItemType itemType) ? itemType : ItemType.Not_Defined;
    }
}
