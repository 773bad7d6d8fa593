using System.Runtime.CompilerServices;
using Atom.Mvp;
using Castle.MicroKernel.Registration;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.DataManager;
using LorroRix.Client.ModelMetier.ServerResultTask;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The client model (023) sits behind the licence check, which no test passes: these tests begin
/// behind it, with a model object whose constructor did not run and only the stores they need.
/// </summary>
public class ClientModelTests
{
    [Fact]
    public void ServerReply_GoesThroughItsResultTask_IntoTheModelStore()
    {
        var model = (LorroRixClientModel)RuntimeHelpers.GetUninitializedObject(typeof(LorroRixClientModel));
        var events = new EventManager();
        typeof(LorroRixClientModel).GetField("_eventManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(model, events);
        MvpKernel.GetInstance().Kernel.Register(Component.For<LorroRixClientModel>().Instance(model).Named(Guid.NewGuid().ToString()));

        // The task RmMessageHelper gives the client message handler for this reply (the helper
        // itself loads every message type, the drivers' WPF colour among them).
        new SrtGetAllEvents(new WcfMsgGetAllEvents { Result = [new Event { Id = 7, Name = "Le Mans" }, new Event { Id = 8 }] }).ExecuteTask();

        Assert.Equal("Le Mans", model.EventManager.GetAllEvents().Single(e => e.Id == 7).Name);
        Assert.Equal(2, events.GetAllEvents().Count());
    }

    [Fact]
    public void InOutTimes_FilteredByRaceTime_KeepThoseBeforeTheFilter()
    {
        var inOuts = new InOutDataManager();
        inOuts.SetInOutTime(new InOutTime { Id = 1, CarId = 3, SessionId = 5, RaceTime = 1000 });
        inOuts.SetInOutTime(new InOutTime { Id = 2, CarId = 3, SessionId = 5, RaceTime = 5000 });
        inOuts.SetInOutTime(new InOutTime { Id = 3, CarId = 3, SessionId = 6, RaceTime = 500 });

        Assert.Equal([1L], inOuts.GetAllInOutTimesByCarAndSessionFilteredByRaceTime(3, 5, 2000).Select(i => i.Id));
        Assert.Equal(2, inOuts.GetAllInOutTimesByCarAndSessionFilteredByRaceTime(3, 5, double.MaxValue).Count());
    }

    [Fact]
    public void AbsoluteLoopTimes_AreStoredAsSplits_UpToTheFirstMissingLoop()
    {
        var inters = new InterTimeManager();
        InterTime Loop(long id, TimeType type, double accumulated) => new() { Id = id, CarId = 3, SessionId = 5, LapNumber = 2, TimeType = type, IntermediaryTime = accumulated };
        var lap = new SortedList<TimeType, InterTime> { [TimeType.L1] = Loop(1, TimeType.L1, 60), [TimeType.L2] = Loop(2, TimeType.L2, 85), [TimeType.L3] = Loop(3, TimeType.L3, 130), [TimeType.L5] = Loop(5, TimeType.L5, 200) };

        var stored = inters.SetLoopTime(5, new() { [3] = new() { [2] = lap } });

        Assert.Equal([60d, 25d, 45d], stored.Select(l => l.IntermediaryTime));
        Assert.Equal(3, inters.GetAllLoopTimeBySession(5).Count());
    }

    [Fact]
    public void LoopTimes_AreAbsoluteOnlyForTheAlKamelStream()
    {
        var configs = new DataStreamConfigManager();
        configs.SetDataStreamConfig(new DataStreamConfig { SessionId = 5, EDataStreamType = (int)EDataStream.AlKamelV2 });
        configs.SetDataStreamConfig(new DataStreamConfig { SessionId = 6, EDataStreamType = (int)EDataStream.SwissTiming });

        Assert.True(configs.IsAbsoluteLoopTime(5));
        Assert.False(configs.IsAbsoluteLoopTime(6));
        Assert.False(configs.IsAbsoluteLoopTime(7));
    }

    [Fact]
    public void CustomValues_DeletedByLap_LeaveTheOtherLapsAndSessions()
    {
        var values = new CustomValueManagerV2();
        values.SetCustomValue(new CustomValue(1, 1, 5, 3, 2, 10, 1.5, null, null));
        values.SetCustomValue(new CustomValue(2, 1, 5, 3, 3, 10, 2.5, null, null));
        values.SetCustomValue(new CustomValue(3, 1, 6, 3, 2, 10, 3.5, null, null));

        values.DeleteAllCustomValueByLap(3, 5, 2);

        Assert.True(values.AreMissing([1]));
        Assert.False(values.AreMissing([1, 2]));
        Assert.Equal([3], values.GetAllCustomValuesByLap(5, 3).Keys);
        Assert.Single(values.GetAllCustomValuesByCarSession(6, 3));
    }
}
