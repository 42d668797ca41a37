/*
 * Drives each framework add-on against recording servers and checks both what the add-on sends and
 * what it exposes afterwards. Each test builds its component with SceneBuilder and calls into it.
 * It then advances simulated time with Engine.Run or Engine.Step, so requests and callbacks finish
 * before the assertions. The constructor and Dispose bracket every test, so the web server and
 * GameServer start each one with no recorded traffic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraNix.Addons;
using JalraNix.Addons.SimpleRaffle;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.Utilities;
using Player;
using Sfs2X.Core;
using Sfs2X.StandIn;
using StandIn.Web;
using RecordedRequest = StandIn.Web.RecordedRequest;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The framework add-ons: the web API, the SmartFox peer, Facebook, the raffle.</summary>
    public class AddonTests : IDisposable
    {
        /// <summary>
        /// Started per test. Its BaseUrl is written into each add-on's server-address field, and
        /// its Requests list is what the assertions read.
        /// </summary>
        private readonly WebServer _web;

        public AddonTests()
        {
            Session.FreshApp();
            _web = WebServer.Start();
        }

        /// <summary>
        /// xUnit calls this after each test. Stopping the web server and resetting GameServer keeps
        /// recorded requests and logins out of the next test, where Single() would otherwise fail.
        /// </summary>
        public void Dispose()
        {
            _web.Stop();
            GameServer.Reset();
        }

        /// <summary>The game's SmartFoxManager in its smallest form: it only notes which hooks the peer raised.</summary>
        private class RecordingPeer : SmartFoxPeerBase
        {
            /// <summary>
            /// Hook names in the order they fired. Tests compare the whole list, so an extra or
            /// reordered hook fails them.
            /// </summary>
            public readonly List<string> Hooks = new List<string>();

            protected override void OnConnection(BaseEvent evt) { Hooks.Add("connection"); }
            protected override void OnConnectionError(BaseEvent evt) { Hooks.Add("connection error"); }
            protected override void OnLogin(BaseEvent evt) { Hooks.Add("login"); }
        }

        /// <summary>
        /// Builds the peer with a fixed host, zone and e-mail credentials, then connects. It steps
        /// one frame so the connection hook has fired before the caller reads Hooks.
        /// </summary>
        private RecordingPeer ConnectedPeer()
        {
            RecordingPeer peer = SceneBuilder.Add<RecordingPeer>("SmartFoxManager", setup: p =>
            {
                p._HostIP = "127.0.0.1";
                p._HostZone = "TongitsWars";
                p._Username = "juan";
                p._Password = "secret";
                p._LoginType = SmartFoxPeerBase.LoginTypes.EMAIL;
            });
            peer.Connect();
            Engine.Step();
            return peer;
        }

        [Fact]
        public void GameTasksArePostedToTheWebApiAndReadBack()
        {
            TongitsWarsApiManager api = SceneBuilder.Add<TongitsWarsApiManager>("TongitsWarsApiManager",
                setup: m => SceneBuilder.Set(m, "_WebServerURI", _web.BaseUrl));
            api.InitAccess("1001", "TOKEN");
            // Task 7 (GDPR) has a user entry with both statuses at 1, and task 8 (TUTORIAL) has
            // none. The later assertions expect this to mean GDPR is granted and the tutorial is
            // not completed.
            _web.SetAnswer("/tw-op", "{\"GameTasks\":[{\"TaskId\":\"7\",\"TaskCode\":\"GDPR\"},{\"TaskId\":\"8\",\"TaskCode\":\"TUTORIAL\"}],"
                + "\"UserTasks\":[{\"TaskId\":\"7\",\"TierStatus\":\"1\",\"PrizeStatus\":\"1\"}]}");
            var results = new List<string>();

            api.GetGameTasks(() => results.Add("ok"), status => results.Add(status));
            Engine.Run(0.2f);

            RecordedRequest request = _web.Requests.Single();
            Assert.Equal("POST", request.Method);
            Assert.Equal("/tw-op", request.Path);
            var body = Newtonsoft.Json.Linq.JObject.Parse(request.Body);
            Assert.Equal("1001", (string)body["acct_id"]);
            Assert.Equal("get-game-tasks", (string)body["op_code"]);
            // The digest is the MD5 of the op code and the access token joined by colons, with an
            // empty last field, hence the trailing colon.
            Assert.Equal(StringUtils.MD5Hash("get-game-tasks:TOKEN:"), (string)body["digest"]);
            Assert.Equal(new[] { "ok" }, results);
            Assert.True(api.IsGdprGranted());
            Assert.False(api.IsTutorialCompleted());

            // An answer with an empty Result and an Error must reach the failure callback as
            // SERVICE_UNAVAILABLE and clear the GDPR flag set by the first call.
            _web.SetAnswer("/tw-op", "{\"Result\":\"\",\"Error\":\"error: invalid digest\"}");
            api.GetGameTasks(() => results.Add("ok"), status => results.Add(status));
            Engine.Run(0.2f);

            Assert.Equal(new[] { "ok", "SERVICE_UNAVAILABLE" }, results);
            Assert.False(api.IsGdprGranted());

            // a second request before the first returns: each answer goes to its own caller
            _web.SetAnswer("/tw-op", "{\"GameTasks\":[]}");
            api.GetGameTasks(() => results.Add("first"), status => results.Add(status));
            api.GetGameTasks(() => results.Add("second"), status => results.Add(status));
            Engine.Run(0.2f);

            Assert.Equal(new[] { "ok", "SERVICE_UNAVAILABLE", "first", "second" }, results);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PeerConnectsAndLogsInThroughTheGameServer()
        {
            RecordingPeer peer = ConnectedPeer();
            Assert.Equal(new[] { "connection" }, peer.Hooks);

            // Login needs the peer already connected by ConnectedPeer. One Step delivers the login
            // to GameServer and raises the login hook.
            peer.Login();
            Engine.Step();

            // the login carries what the peer adds: this device's id and its platform
            RecordedLogin login = GameServer.Logins.Single();
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, login.Params.GetUtfString("LDI"));
            Assert.Equal(Application.platform.ToString(), login.Params.GetUtfString("LPL"));
            Assert.Equal(new[] { "connection", "login" }, peer.Hooks);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FacebookInitSucceedsAndCancelledLoginIsReported()
        {
            FacebookManager facebook = SceneBuilder.Add<FacebookManager>("FacebookManager");
            var responses = new List<FacebookResponseData>();

            facebook.InitFB(responses.Add);
            facebook.Login();
            // InitFB and Login are called back to back with no frame between them. Six simulated
            // seconds let both answers arrive, init first.
            Engine.Run(6f);

            Assert.Equal(2, responses.Count);
            Assert.Equal(FacebookEventCodes.INIT, responses[0].EventCode);
            Assert.True(responses[0].IsSuccessful);
            Assert.Equal(FacebookEventCodes.LOGIN, responses[1].EventCode);
            Assert.False(responses[1].IsSuccessful);
            Assert.True(responses[1].IsCanceled);
            Assert.False(facebook.IsLoggedIn());
        }

        [Fact]
        public void RaffleAndItsWinnersAreReadFromTheRaffleServer()
        {
            SimpleRaffle raffle = SceneBuilder.Add<SimpleRaffle>("SimpleRaffle", setup: r =>
            {
                SceneBuilder.Set(r, "_WebServerURL", _web.BaseUrl + "simple-raffle/index.php");
                SceneBuilder.Set(r, "_ApiKey", "KEY");
            });
            // Raffle 1 has 600 seconds left and raffle 2 has 90. Account 1001 won raffle 2 and has
            // a user entry with Status 3 on raffle 1.
            _web.SetAnswer("/simple-raffle/index.php", "{\"RaffleGames\":["
                + "{\"RaffleId\":1,\"Name\":\"Daily\",\"Prize\":50000,\"RemainingSecs\":600,\"MaxTotalEntry\":5,\"Units\":\"GOL\"},"
                + "{\"RaffleId\":2,\"Name\":\"Mega\",\"Prize\":1000,\"RemainingSecs\":90,\"MaxTotalEntry\":1,\"Units\":\"PHP\"}],"
                + "\"RaffleWinners\":[{\"RaffleId\":1,\"WinnerId\":31,\"AcctId\":\"77\",\"Name\":\"Ana\",\"Prize\":50000},"
                + "{\"RaffleId\":2,\"WinnerId\":32,\"AcctId\":\"1001\",\"Name\":\"Juan\",\"Prize\":1000}],"
                + "\"RaffleUserEntries\":[{\"RaffleId\":1,\"Status\":3}]}");
            var results = new List<string>();

            raffle.Initialize(new RaffleUserProfile { AcctId = "1001", UserName = "juan", GeoCountry = "PH" },
                () => results.Add("ok"), error => results.Add(error));
            Engine.Run(0.2f);

            RecordedRequest request = _web.Requests.Single();
            Assert.Equal("INIT", request.Form["req"]);
            Assert.Equal("1001", request.Form["id"]);
            // The form field named time carries the MD5 of the api key, account id and request
            // code joined by colons.
            Assert.Equal(StringUtils.MD5Hash("KEY:1001:INIT"), request.Form["time"]);
            Assert.Equal("juan", request.Form["un"]);
            Assert.Equal(new[] { "ok" }, results);
            Assert.True(raffle.IsInitialized());
            Assert.Equal("Mega", raffle.GetRaffleGameById(2).Name);
            Assert.Equal(new[] { "Ana" }, raffle.GetRaffleWinnersById(1).Select(w => w.Name));
            Assert.Equal(32, raffle.HasUserWon("1001").WinnerId);
            Assert.Equal(3, raffle.GetUserRaffleTickets(1));
            // The nearest raffle is the one with the smaller remaining time: min(600, 90) = 90.
            Assert.Equal(90, raffle.GetNearestRaffleSecs());

            // Three more simulated seconds count the nearest raffle down from 90 to 87, so the
            // countdown follows the frame clock.
            Engine.Run(3f);
            Assert.Equal(87, raffle.GetNearestRaffleSecs());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
