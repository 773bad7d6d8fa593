using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using Xunit;

namespace LorroRix.Tests;

public class ObjectDataTests
{
    // The kind of an intermediate (sector, loop, speed acquisition loop, extra section) follows
    // its TimeType range, both ends included; the client model sorts incoming times by it.
    [Fact]
    public void InterTimeKindFollowsTimeTypeRange()
    {
        static InterTime T(TimeType t) => new() { TimeType = t };
        Assert.True(T(TimeType.I1).IsSector && T(TimeType.I20).IsSector && T(TimeType.L1).IsLoop && T(TimeType.L49).IsLoop);
        Assert.True(T(TimeType.A18_2).IsSpeedAcceleration && T(TimeType.A18_1).IsSpeedAcceleration && T(TimeType.XTRAFEED_I10).IsXtraSectionTime);
        Assert.False(T((TimeType)121).IsSector || T(TimeType.IN).IsLoop || T(TimeType.FL).IsSector || T((TimeType)511).IsXtraSectionTime);
        Assert.False(T(TimeType.L1).IsSector || T(TimeType.I1).IsLoop || T(TimeType.XTRAFEED_I1).IsSpeedAcceleration);
    }

    // The client results (LorroRix.Client.ObjectData) copy their lap ranks as lap ranks.
    [Fact]
    public void LapRanks_CopyAsLapRanks()
    {
        var rank = new RankLapResult { CarId = 7, Rank = 2, GapWithFirstCar = 1_000 };
        var result = new CalculationResult { CarId = 7, RankResults = new() { [1] = [rank] } };

        Assert.Equal(rank, Assert.Single(((CalculationResult)result.Clone()).RankResults[1]));
        Assert.Equal(rank, rank.CreateWritableCopy<RankLapResult>());
    }

    // A custom view's items go through JSON: any sequence, here the read-only Items, is written
    // under the List contract, and text that does not parse leaves an empty list, not a null one.
    [Fact]
    public void CustomViewItemsJson_WritesAnySequenceAndSurvivesBadText()
    {
        var view = new CustomView();
        view.SerializeItemsToJSON(new List<DisplayItemInformation> { new DisplayLabelInformation { LabelText = "P1" } });
        view.DeserializeItemsFromJSON();
        var copy = new CustomView();
        copy.SerializeItemsToJSON(view.Items);
        copy.DeserializeItemsFromJSON();
        Assert.Equal("P1", Assert.IsType<DisplayLabelInformation>(Assert.Single(copy.Items)).LabelText);

        copy.JsonItems = "[{";
        copy.DeserializeItemsFromJSON();
        Assert.Empty(copy.Items);
    }
}
