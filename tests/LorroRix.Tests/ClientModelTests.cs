/*
 * Tests the client model's stores, result tasks and services without running their constructors.
 * Objects come from RuntimeHelpers.GetUninitializedObject, and reflection sets only the private
 * fields each test touches. Model registers one such LorroRixClientModel in the Mvp kernel the
 * first time it is needed, and every later call returns that same instance. So each test that uses
 * it overwrites just the manager fields it needs. Listen gives a sender MvpMsgManager.Instance and
 * subscribes a Recorder that collects the arguments of one message name.
 */
using System.Runtime.CompilerServices;
using Atom.Mvp;
using Castle.MicroKernel.Registration;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.DataManager;
using LorroRix.Client.ModelMetier.ServerResultTask;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The client model (LorroRix.Client.ModelMetier) sits behind the licence check, which no test passes: these tests begin
/// behind it, with a model object whose constructor did not run and only the stores they need.
/// </summary>
public class ClientModelTests
{
    [Fact]
    public void ServerReply_GoesThroughItsResultTask_IntoTheModelStore()
    {
        var model = Model();
        var events = new EventManager();
        // No constructor ran, so the event store goes in by reflection. The assertions then read
        // the same events back through model.EventManager and through this object.
        typeof(LorroRixClientModel).GetField("_eventManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(model, events);

        // The task RmMessageHelper gives the client message handler for this reply (the helper
        // itself loads every message type, the drivers' WPF colour among them).
        new SrtGetAllEvents(new WcfMsgGetAllEvents { Result = [new Event { Id = 7, Name = "Le Mans" }, new Event { Id = 8 }] }).ExecuteTask();

        // The unnamed event 8 is stored too, so the direct count is 2.
        Assert.Equal("Le Mans", model.EventManager.GetAllEvents().Single(e => e.Id == 7).Name);
        Assert.Equal(2, events.GetAllEvents().Count());
    }

    [Fact]
    public void NewLap_StoredByTheLapReply_RaisesTheMessageTheLeaderboardAwaits()
    {
        var model = Model();
        // The context selector's current session is 5, the session of the lap in the reply.
        var context = (ServiceContextSelector)RuntimeHelpers.GetUninitializedObject(typeof(ServiceContextSelector));
        typeof(ServiceContextSelector).GetField("_CurrentSessionId", Private)!.SetValue(context, 5L);
        typeof(LorroRixClientModel).GetField("_srvContextSelector", Private)!.SetValue(model, context);
        typeof(LorroRixClientModel).GetField("_lapTimeMgr", Private)!.SetValue(model, new LapTimeManager());
        // The subscription is made before ExecuteTask, so the message raised while the reply is
        // stored gets recorded.
        var heard = Listen(model, ServiceMsg.MsgLapTimes);
        var reply = new WcfMsgSetLapTimes.Results([new LapTime { Id = 11, CarId = 3, SessionId = 5, LapNumber = 2 }], Guid.Empty);

        new SrtSetLapTimes(new WcfMsgSetLapTimes(null) { Result = reply }).ExecuteTask();

        // Exactly one message arrived, and its argument is the reply object itself.
        Assert.Same(reply, Assert.Single(heard));
        Assert.Equal(11, model.LapTimeManager.GetLapTimeBySession(5).Single().Id);
    }

    [Fact]
    public void CustomValues_FromTheSetReply_RaiseTheMessageTheCustomViewRefreshesOn()
    {
        // The service has no constructor state. Listen supplies the message manager field it sends
        // through.
        var service = (ServiceCustomFieldValue)RuntimeHelpers.GetUninitializedObject(typeof(ServiceCustomFieldValue));
        var heard = Listen(service, ServiceMsg.MsgAddCustomValues);
        var value = new CustomValue(1, 1, 5, 3, 2, 10, 1.5, null, null);

        // The handler the service runs for a queued WcfMsgSetCustomValues reply.
        typeof(ServiceCustomFieldValue).GetMethod("AfterSetCustomValues", Private)!.Invoke(service, [new List<object> { new WcfMsgSetCustomValues.Results([value], Guid.Empty, null) }]);

        // The message carries a List<CustomValue> holding exactly the values from the reply.
        Assert.Equal([value], Assert.IsType<List<CustomValue>>(Assert.Single(heard)));
    }

    [Fact]
    public void InOutTimes_FilteredByRaceTime_KeepThoseBeforeTheFilter()
    {
        var inOuts = new InOutDataManager();
        inOuts.SetInOutTime(new InOutTime { Id = 1, CarId = 3, SessionId = 5, RaceTime = 1000 });
        inOuts.SetInOutTime(new InOutTime { Id = 2, CarId = 3, SessionId = 5, RaceTime = 5000 });
        inOuts.SetInOutTime(new InOutTime { Id = 3, CarId = 3, SessionId = 6, RaceTime = 500 });

        // With a race-time limit of 2000, only id 1 (race time 1000) is kept. Id 2 (5000) is later
        // than the limit, and id 3 is in session 6.
        Assert.Equal([1L], inOuts.GetAllInOutTimesByCarAndSessionFilteredByRaceTime(3, 5, 2000).Select(i => i.Id));
        // With double.MaxValue as the limit, both session-5 entries for car 3 come back.
        Assert.Equal(2, inOuts.GetAllInOutTimesByCarAndSessionFilteredByRaceTime(3, 5, double.MaxValue).Count());
    }

    [Fact]
    public void AbsoluteLoopTimes_AreStoredAsSplits_UpToTheFirstMissingLoop()
    {
        var inters = new InterTimeManager();
        InterTime Loop(long id, TimeType type, double accumulated) => new() { Id = id, CarId = 3, SessionId = 5, LapNumber = 2, TimeType = type, IntermediaryTime = accumulated };
        // Accumulated times are 60, 85 and 130 for L1 to L3. L4 is absent and L5 holds 200.
        var lap = new SortedList<TimeType, InterTime> { [TimeType.L1] = Loop(1, TimeType.L1, 60), [TimeType.L2] = Loop(2, TimeType.L2, 85), [TimeType.L3] = Loop(3, TimeType.L3, 130), [TimeType.L5] = Loop(5, TimeType.L5, 200) };

        // The argument is keyed by car id (3), then lap number (2), then the loops sorted by type.
        var stored = inters.SetLoopTime(5, new() { [3] = new() { [2] = lap } });

        // The splits are 60, 85-60=25 and 130-85=45. L5 comes after the missing L4, so it is not
        // stored, and only three loops remain for the session.
        Assert.Equal([60d, 25d, 45d], stored.Select(l => l.IntermediaryTime));
        Assert.Equal(3, inters.GetAllLoopTimeBySession(5).Count());
    }

    [Fact]
    public void LoopTimes_AreAbsoluteOnlyForTheAlKamelStream()
    {
        var configs = new DataStreamConfigManager();
        configs.SetDataStreamConfig(new DataStreamConfig { SessionId = 5, EDataStreamType = (int)EDataStream.AlKamelV2 });
        configs.SetDataStreamConfig(new DataStreamConfig { SessionId = 6, EDataStreamType = (int)EDataStream.SwissTiming });

        // Session 5's config has the AlKamelV2 stream type and counts as absolute. Session 6 has a
        // different type, and session 7 has no config; neither counts.
        Assert.True(configs.IsAbsoluteLoopTime(5));
        Assert.False(configs.IsAbsoluteLoopTime(6));
        Assert.False(configs.IsAbsoluteLoopTime(7));
    }

    [Fact]
    public void CustomValues_DeletedByLap_LeaveTheOtherLapsAndSessions()
    {
        var values = new CustomValueManagerV2();
        // The arguments are id, event, session, car, lap, field, number, timespan, text. The
        // values differ as id 1 (session 5, lap 2), id 2 (session 5, lap 3) and id 3 (session 6,
        // lap 2).
        values.SetCustomValue(new CustomValue(1, 1, 5, 3, 2, 10, 1.5, null, null));
        values.SetCustomValue(new CustomValue(2, 1, 5, 3, 3, 10, 2.5, null, null));
        values.SetCustomValue(new CustomValue(3, 1, 6, 3, 2, 10, 3.5, null, null));

        // The arguments are car 3, session 5, lap 2, and only value 1 matches all three.
        values.DeleteAllCustomValueByLap(3, 5, 2);

        Assert.True(values.AreMissing([1]));
        // This is false for [1, 2] because value 2 is still stored.
        Assert.False(values.AreMissing([1, 2]));
        // For session 5 and car 3, only lap 3 is left as a key.
        Assert.Equal([3], values.GetAllCustomValuesByLap(5, 3).Keys);
        // Value 3 has the same car and lap but session 6, so it survives.
        Assert.Single(values.GetAllCustomValuesByLap(6, 3, 2));
    }

    [Fact]
    public void CustomFieldsAndValues_AsTheEnginesAndTheCustomViewBuildThem_PassTheChecks_MistakesDoNot()
    {
        var model = Model();
        var context = (ServiceContextSelector)RuntimeHelpers.GetUninitializedObject(typeof(ServiceContextSelector));
        // The current event is 1, the EventId every field and value in this test carries.
        typeof(ServiceContextSelector).GetField("_CurrentEventId", Private)!.SetValue(context, 1L);
        var fields = new CustomFieldManager();
        var sent = new List<object>();
        typeof(LorroRixClientModel).GetField("_srvContextSelector", Private)!.SetValue(model, context);
        typeof(LorroRixClientModel).GetField("_customFieldMgr", Private)!.SetValue(model, fields);
        // Every call on this client records its first argument and returns true, so sent collects
        // each message the service sends.
        typeof(LorroRixClientModel).GetField("_srvWcfClient", Private)!.SetValue(model, WebApiTests.Fake<LorroRix.Client.IService.Service.IServiceRpcClient>((_, args) => { sent.Add(args[0]); return true; }));
        var service = (ServiceCustomFieldValue)RuntimeHelpers.GetUninitializedObject(typeof(ServiceCustomFieldValue));
        // The service reaches the model through the mdl field of its Service base.
        typeof(Atom.Mvp.Service<LorroRixClientModel>).GetField("mdl", Private)!.SetValue(service, model);
        CustomField Field(long id, string name, CustomFieldValueType type, CustomFieldParentType parent) => new() { Id = id, EventId = 1, Name = name, ValueType = type, ParentType = parent };
        var tyres = Field(4, "Tyres", CustomFieldValueType.Enumeration, CustomFieldParentType.CarSession);
        // The enumeration field lists its allowed texts as JSON, and its default is one of them.
        tyres.JsonEnumValues = "[\"Soft\",\"Medium\",\"Hard\"]";
        tyres.DefaultStringValue = "Medium";
        CustomField[] stored = [Field(1, "Weather", CustomFieldValueType.String, CustomFieldParentType.Event), Field(2, "Fuel", CustomFieldValueType.Number, CustomFieldParentType.Car),
            Field(3, "Stop", CustomFieldValueType.Timespan, CustomFieldParentType.Session), tyres, Field(5, "Note", CustomFieldValueType.String, CustomFieldParentType.Lap)];
        // The stored fields are the names later additions are checked against.
        foreach (var field in stored) fields.SetCustomField(field);

        // Fields with a default of each type, a custom number format, and an edit that keeps its name.
        var weather = Field(0, "Track", CustomFieldValueType.String, CustomFieldParentType.Event);
        weather.DefaultStringValue = "dry";
        var fuel = Field(0, "Litres", CustomFieldValueType.Number, CustomFieldParentType.Car);
        fuel.DefaultNumberValue = 42;
        fuel.DisplayFormat = "0.00";
        var stop = Field(0, "Pit", CustomFieldValueType.Timespan, CustomFieldParentType.Session);
        stop.DefaultTimespanValue = 90.5;
        var editedFuel = Field(2, "Fuel", CustomFieldValueType.Number, CustomFieldParentType.Car);
        editedFuel.DefaultNumberValue = 1;
        // Null means all four passed, and they go out together in one message. editedFuel reuses
        // id 2 and the name "Fuel", so an edit may keep its own name.
        Assert.Null(service.AskSetCustomFields([weather, fuel, stop, editedFuel], false));
        Assert.Equal(4, Assert.IsType<WcfMsgSetCustomFields>(Assert.Single(sent)).Arg.CustomFields.Length);

        fuel.DefaultStringValue = "full";
        // A text default on a Number field is refused with this message, and nothing is sent.
        Assert.Contains("default value can't be empty because value is a Number value", service.AskSetCustomFields([fuel], false));
        // A new field (id 0) named "Fuel" collides with stored field 2 in the same event.
        Assert.Contains("is already used for this event", service.AskSetCustomFields([Field(0, "Fuel", CustomFieldValueType.Number, CustomFieldParentType.Car)], false));
        Assert.Equal("Name can't be empty", service.AskSetCustomFields([Field(0, "", CustomFieldValueType.String, CustomFieldParentType.Event)], false));

        // Values as the custom view builds them: each parent type keeps only its own ids.
        CustomValue[] values = [new(0, 1, 0, 0, 0, 1, null, null, "dry"), new(0, 1, 0, 7, 0, 2, 42, null, null), new(0, 1, 5, 0, 0, 3, null, 90.5, null),
            new(0, 1, 5, 7, 0, 4, null, null, "Hard"), new(0, 1, 5, 7, 3, 5, null, null, "slow")];
        Assert.Null(service.AskSetCustomValues(values, false));
        // sent[^1] is the second message sent, and it carries all five values.
        Assert.Equal(5, Assert.IsType<WcfMsgSetCustomValues>(sent[^1]).Arg.CustomValues.Length);

        // "Purple" is not among the listed texts, and field 4 is a car-session field given car 0.
        Assert.Contains("\"Purple\" need to exist", service.AskSetCustomValues([new(0, 1, 5, 7, 0, 4, null, null, "Purple")], false));
        Assert.Contains("car id need to be set", service.AskSetCustomValues([new(0, 1, 5, 0, 0, 4, null, null, "Hard")], false));
        // Refused calls send nothing, so only the two accepted messages are counted.
        Assert.Equal(2, sent.Count);
    }

    [Fact]
    public void CustomValues_ReadAsTheCustomViewReadsThem_GiveOneValuePerFieldOfTheirOwnScope()
    {
        var model = Model();
        var fields = new CustomFieldManager();
        var values = new CustomValueManagerV2();
        var cars = new CarManager();
        var sessions = new SessionManager();
        var carDriver = (ServiceCarDriver)RuntimeHelpers.GetUninitializedObject(typeof(ServiceCarDriver));
        var service = (ServiceCustomFieldValue)RuntimeHelpers.GetUninitializedObject(typeof(ServiceCustomFieldValue));
        // These are the model fields the services read the stores from.
        foreach (var (name, store) in new (string, object)[] { ("_customFieldMgr", fields), ("_customValueMgr", values), ("_carManager", cars), ("_sessionManager", sessions), ("_srvCarDriver", carDriver) })
            typeof(LorroRixClientModel).GetField(name, Private)!.SetValue(model, store);
        foreach (var srv in new object[] { carDriver, service })
            typeof(Atom.Mvp.Service<LorroRixClientModel>).GetField("mdl", Private)!.SetValue(srv, model);
        // There are six fields, F1 to F6. Field 6 is a second Car field.
        CustomFieldParentType[] parents = [CustomFieldParentType.Event, CustomFieldParentType.Session, CustomFieldParentType.Car, CustomFieldParentType.CarSession, CustomFieldParentType.Lap, CustomFieldParentType.Car];
        for (var i = 0; i < parents.Length; i++) fields.SetCustomField(new CustomField { Id = i + 1, EventId = 1, Name = $"F{i + 1}", ValueType = CustomFieldValueType.String, ParentType = parents[i] });

        // Field 6 (Car) has no value; every other field has one per event, session, car, car in session, lap.
        long id = 0;
        // Each call stores one text value "x" with the next id, for the given session, car, lap
        // and field, in event 1.
        void Value(long sessionId, long carId, int lap, long fieldId) => values.SetCustomValue(new CustomValue(++id, 1, sessionId, carId, lap, fieldId, null, null, "x"));
        Value(0, 0, 0, 1);
        foreach (var carOrSession in new long[] { 1, 2 })
        {
            var car = (Car)RuntimeHelpers.GetUninitializedObject(typeof(Car)); // its constructor loads the drivers' WPF colour
            car.Id = carOrSession;
            car.EventId = 1;
            cars.SetCar(car);
            // Each pass adds car N and session N, for N = 1 and 2.
            sessions.SetSession(new Session { Id = carOrSession, EventId = 1 });
            Value(carOrSession, 0, 0, 2);
            Value(0, carOrSession, 0, 3);
            foreach (var sessionId in new long[] { 1, 2 })
            {
                Value(sessionId, carOrSession, 0, 4);
                // Each car gets a car-session value (lap 0) and a lap-3 value in both sessions.
                Value(sessionId, carOrSession, 3, 5);
            }
        }

        // This gives all six fields of event 1, which Of then splits by parent type.
        var all = service.GetAllCustomFields(1);
        IList<CustomField> Of(CustomFieldParentType parent) => all.Where(f => f.ParentType == parent).ToList();
        // ToDictionary keys by field id and would throw on a duplicate, so each field yields one
        // value, printed as field:session/car/lap.
        string Read(IList<CustomValue> read) => string.Join(" ", read.ToDictionary(v => v.CustomFieldId).Values.Select(v => $"{v.CustomFieldId}:{v.SessionId}/{v.CarId}/{v.LapNumber}"));
        foreach (var carId in new long[] { 1, 2 })
        {
            // The event and session reads do not depend on the car, so each pass expects the same
            // text.
            Assert.Equal("1:0/0/0", Read(service.GetCustomValuesByEvent(1, Of(CustomFieldParentType.Event))));
            Assert.Equal("2:1/0/0", Read(service.GetCustomValuesBySession(1, Of(CustomFieldParentType.Session))));
            // Field 6 has no stored value, yet it comes back for the car with session 0 and lap 0.
            Assert.Equal($"3:0/{carId}/0 6:0/{carId}/0", Read(service.GetCustomValuesByCar(carId, Of(CustomFieldParentType.Car))));
            // Only session 1's car-session value for this car is read, not session 2's.
            Assert.Equal($"4:1/{carId}/0", Read(service.GetCustomValuesByCarSession(1, carId, Of(CustomFieldParentType.CarSession))));
        }
    }

    [Fact]
    public void LapsByNumbers_KeepOnlyTheListedFinishedLaps()
    {
        var laps = new LapTimeManager();
        for (int n = 1; n <= 3; n++)
            laps.SetLapTime(new LapTime { Id = n, CarId = 3, SessionId = 5, LapNumber = n, Laptime = 90000, RaceTime = n * 90000 });

        // Asking for laps 1 and 3 with no race-time limit gives ids 1 and 3. They are sorted
        // because the result order is not part of the check.
        Assert.Equal([1L, 3L], laps.GetAllLapTimeByCarSessionLapNumbers(3, 5, [1, 3], double.MaxValue).Select(l => l.Id).OrderBy(i => i));
    }

    [Fact]
    public void RaceStatistics_ATimeUnderOneSecond_ShowsItsTenths()
    {
        var statistics = RuntimeHelpers.GetUninitializedObject(typeof(ServiceRaceStatistics));
        // 300 ms shows as "0.3".
        Assert.Equal("0.3", typeof(ServiceRaceStatistics).GetMethod("ConvertTimeSpanToString", Private)!.Invoke(statistics, [TimeSpan.FromMilliseconds(300)]));
    }

    [Fact]
    public void RecordedSequence_IsTheOneCoveringTheTime_OrNone()
    {
        var model = Model();
        var sequences = new VideoStreamSequenceManager();
        typeof(LorroRixClientModel).GetField("_videoStreamSeqMgr", Private)!.SetValue(model, sequences);
        var stream = Guid.NewGuid();
        var start = new DateTime(2026, 6, 13, 14, 0, 0, DateTimeKind.Utc);
        // The sequences cover minutes 0 to 30 and 60 to 120 after start.
        foreach (var (from, to) in new[] { (0, 30), (60, 120) })
            sequences.SetVideoStreamSequence(new LorroRix.ObjectData.VideoStreamSequence { VideoStreamId = stream, SequenceId = Guid.NewGuid(), StartTime = start.AddMinutes(from), EndTime = start.AddMinutes(to) });
        var service = (ServiceVideoStream)RuntimeHelpers.GetUninitializedObject(typeof(ServiceVideoStream));
        typeof(Atom.Mvp.Service<LorroRixClientModel>).GetField("mdl", Private)!.SetValue(service, model);

        // Minute 75 lies in the second sequence, so its start (minute 60) is returned.
        Assert.Equal(start.AddMinutes(60), service.GetCurrentVideoStreamSequence(stream, start.AddMinutes(75), false, DateTime.MinValue, DateTime.MaxValue)?.StartTime);
        // Minute 45 falls in the gap between the sequences, so nothing is returned.
        Assert.Null(service.GetCurrentVideoStreamSequence(stream, start.AddMinutes(45), false, DateTime.MinValue, DateTime.MaxValue));
    }

    [Fact]
    public void ReplayerLog_ChosenAsAZipThatDoesNotUnzip_IsReadAsText_AndStaysOnDisk()
    {
        // The replayer screen (LorroRix.Client.Presenter) reads the log the user chose; its constructor does not run.
        // The log goes out serialized, with the serializer the stream tests enable.
        RuntimeHelpers.RunClassConstructor(typeof(DataStreamTests).TypeHandle);
        var presenter = RuntimeHelpers.GetUninitializedObject(typeof(LorroRix.Client.Presenter.PresenterReplayerLogs));
        var folder = Directory.CreateTempSubdirectory().FullName;
        var log = Path.Combine(folder, "race.zip");
        // The file has a .zip name but plain-text content.
        File.WriteAllText(log, "not a zip");

        var content = typeof(LorroRix.Client.Presenter.PresenterReplayerLogs).GetMethod("ReadFileContent", Private)!.Invoke(presenter, [log]);

        // The content comes back as non-empty bytes, and the chosen file is left in place.
        Assert.NotEmpty(Assert.IsType<byte[]>(content));
        Assert.True(File.Exists(log));
        // This removes the temporary folder and the log inside it.
        Directory.Delete(folder, true);
    }

    [Fact]
    public void RaceMessages_DataRefreshed_ReloadsTheListAndPointsAtTheNewestMessage()
    {
        // The race messages screen (LorroRix.Client.Presenter), built without its constructor and view.
        var presenter = (LorroRix.Client.Presenter.PresenterRaceMessages)RuntimeHelpers.GetUninitializedObject(typeof(LorroRix.Client.Presenter.PresenterRaceMessages));
        // The message times go in through their field: the setter's notification loads WPF's dispatcher.
        var passingTime = typeof(LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel).GetField("_passingTime", Private)!;
        var older = new LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel();
        var newest = new LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel();
        passingTime.SetValue(older, new DateTime(2024, 6, 15, 16, 0, 0));
        // The newest message is five minutes later than the older one.
        passingTime.SetValue(newest, new DateTime(2024, 6, 15, 16, 5, 0));
        var messages = new Atom.Mvp.Wpf.CrossThreadBindingList<LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel> { older, newest };
        // mSrvMsg is the message service the presenter reloads from. Here it hands back the list
        // built above.
        typeof(LorroRix.Client.Presenter.PresenterRaceMessages).GetField("mSrvMsg", Private)!.SetValue(presenter, new RaceMessages(messages));

        presenter.OnMvpMsgreceived("DataRefreshed", null);

        // Data is the service's very list object, not a copy.
        Assert.Same(messages, presenter.Data);
        Assert.Same(newest, presenter.LastMessage);
    }

    /// <summary>
    /// Only ViewModelMessages carries data. The other two members return an empty list and null.
    /// </summary>
    private sealed class RaceMessages(Atom.Mvp.Wpf.CrossThreadBindingList<LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel> messages) : LorroRix.Client.IService.Service.IServiceRaceMessage
    {
        public IEnumerable<RaceMessage> GetAllRaceMessages(long sessionId, bool useRaceTimeFilter = true) => [];
        public LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel GetLastRaceMessage(long sessionId, bool useRaceTimeFilter = true) => null!;
        public Atom.Mvp.Wpf.CrossThreadBindingList<LorroRix.Client.ObjectData.ViewModel.RaceMessageViewModel> ViewModelMessages => messages;
    }

    private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>The model the result tasks take from the kernel: the first test to need it registers it.</summary>
    internal static LorroRixClientModel Model()
    {
        var kernel = MvpKernel.GetInstance().Kernel;
        // The kernel is one shared instance, so this guard registers the model once. Later calls
        // and the result tasks then resolve the same object.
        if (!kernel.HasComponent(typeof(LorroRixClientModel)))
            kernel.Register(Component.For<LorroRixClientModel>().Instance((LorroRixClientModel)RuntimeHelpers.GetUninitializedObject(typeof(LorroRixClientModel))));
        return kernel.Resolve<LorroRixClientModel>();
    }

    /// <summary>Gives the sender (built without its constructor) the message bus, and records what arrives under the name.</summary>
    private static List<object> Listen(MvpObject sender, string message)
    {
        // The sender was built without its constructor, so it is given the shared message manager
        // to send through.
        typeof(MvpObject).GetField("_msgMgr", Private)!.SetValue(sender, MvpMsgManager.Instance);
        var heard = new List<object>();
        MvpMsgManager.Instance.Subscribe(message, new Recorder(heard), MsgPriority.Normal);
        return heard;
    }

    private sealed class Recorder(List<object> heard) : IMvpMsgObject
    {
        /// <summary>
        /// Only the message argument is recorded, one entry per arrival.
        /// </summary>
        public void OnMvpMsgreceived(string message, object args) => heard.Add(args);
        public void SendMvpMsg(string message, object args) { }
    }
}
