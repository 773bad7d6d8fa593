/*
 * Hosts the client's Web API on a free local port once for the whole class and calls it through
 * the generated proxy classes. The tests check how the current session comes back, how the licence
 * level gates endpoints, and how one proxy model behaves. The Host fixture builds the client model
 * from DispatchProxy fakes. Fake wires any interface to one function keyed by member name, which
 * this fixture and other test classes use to answer just the calls a path makes, with null for
 * everything else.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Atom.Mvp;
using Castle.MicroKernel.Registration;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi;
using LorroRix.Client.WebApiProxy;
using LorroRix.Client.WebApiProxy.Client;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The client's Web API (LorroRix.Client.WebApi) hosted on 127.0.0.1 and read through the add-in's proxy (LorroRix.Client.WebApiProxy). Behind
/// the controllers stands the smallest client model the called actions use, registered in the
/// kernel under the name the controllers resolve ("Model").
/// </summary>
public class WebApiTests : IClassFixture<WebApiTests.Host>
{
    private readonly string _basePath;

    /// <summary>
    /// xUnit builds the Host once and passes it to each test instance, so all tests share one
    /// running server.
    /// </summary>
    public WebApiTests(Host host) => _basePath = host.BasePath;

    [Fact]
    public void Session_IsTheContextsCurrentSession_WithItsTypesConverted()
    {
        var session = new SessionApi(_basePath).Session_GetSession();

        Assert.Equal(42, session.Id);
        Assert.Equal("Race 1", session.Name);
        // The server-side session enums arrive as the proxy's own SessionSessionType and
        // SessionDurationType.
        Assert.Equal(SessionSessionType.Race, session.SessionType);
        Assert.Equal(SessionDurationType.DurationAndDistance, session.DurationType);
        Assert.Equal(360, session.SessionDuration);
    }

    [Fact]
    public void License_WithoutLicenceIsStarter()
    {
        // With no licence the reported level is 0, the starter level.
        Assert.Equal(0, new LicenseApi(_basePath).License_GetLicense());
    }

    [Fact]
    public void AdvancedEndpoint_IsRefusedToAStarterLicence()
    {
        // The proxy turns the 401 response into an ApiException carrying the status code and
        // message.
        var refused = Assert.Throws<ApiException>(() => new LapsApi(_basePath).Laps_GetCurrentCarResults());

        Assert.Equal(401, refused.ErrorCode);
        Assert.Contains("Unauthorized api method.", refused.Message);
    }

    [Fact]
    public void ProxyCustomView_WithoutItems_KeepsTheLabelAddedToIt()
    {
        // The view is built without items, and the added label is expected back through
        // Items.Labels.
        LorroRix.StrategyEngine.ISe.Model.ISeCustomView view = new CustomView(1, 3, "Global");

        view.AddDisplayLabelInformation(new DisplayLabelInformation(Guid.NewGuid(), labelText: "Race Time"));

        Assert.Equal("Race Time", Assert.Single(view.Items.Labels).LabelText);
    }

    public sealed class Host : IDisposable
    {
        private readonly LorroRixWebApiHost _api = new();

        public string BasePath { get; }

        public Host()
        {
            var session = new LorroRix.ObjectData.Session
            {
                Id = 42, EventId = 3, Name = "Race 1", SessionType = LorroRix.StaticData.SessionType.Race,
                DurationType = LorroRix.StaticData.DurationType.DurationAndDistance, SessionDuration = 360,
            };
            // Only GetValue with id 42 yields the session; any other call or id gets null.
            var sessions = Fake<ISessionManager>((name, args) => name == "GetValue" && (long)args[0] == 42 ? session : null);
            var eventSession = Fake<IServiceEventSession>((name, _) => name == "get_SessionMng" ? sessions : null);
            // 42L, not 42, so the boxed answer is a long.
            var context = Fake<IServiceContextSelector>((name, _) => name == "get_CurrentSessionId" ? 42L : null);
            var model = Fake<ILorroRixClientModel>((name, _) => name switch
            {
                "get_SrvEventSession" => eventSession,
                "get_SrvContextSelector" => context,
                _ => null,
            });
            var kernel = MvpKernel.GetInstance().Kernel;
            // The kernel comes from the shared MvpKernel instance, which the hosted controllers
            // resolve from.
            kernel.Register(Component.For<ILorroRixClientModel>().Instance(model).Named("Model"));

            var port = TestPorts.Free();

            // AfterStarting fires once the host is up. The constructor waits up to 30 s for it,
            // then reads the URI the host reports.
            using var started = new ManualResetEventSlim();
            _api.AfterStarting = started.Set;
            _api.Start(port, "127.0.0.1");
            Assert.True(started.Wait(TimeSpan.FromSeconds(30)));
            BasePath = _api.CurrentWebApiUri;
        }

        /// <summary>
        /// Stops the host after the class's last test.
        /// </summary>
        public void Dispose() => _api.Stop();
    }

    /// <summary>An implementation of <typeparamref name="T"/> whose members answer what the function gives for their name.</summary>
    internal static T Fake<T>(Func<string, object[], object> answer) where T : class
    {
        // DispatchProxy.Create requires T to be an interface. The result is cast through object
        // because T and FakeProxy are unrelated types at compile time.
        var fake = DispatchProxy.Create<T, FakeProxy>();
        ((FakeProxy)(object)fake).Answer = answer;
        return fake;
    }

    public class FakeProxy : DispatchProxy
    {
        /// <summary>
        /// Set right after creation; every call on the fake goes through it.
        /// </summary>
        public Func<string, object[], object> Answer;

        /// <summary>
        /// Only the method name and arguments reach the answer, so overloads share one answer and
        /// property reads arrive as get_ names.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => Answer(method.Name, args);
    }
}
