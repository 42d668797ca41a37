using System;
using System.IO;
using System.Linq;
using JalraNix.Addons;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The welcome screen: connectivity, sign-in, offline play, logout, exit and the app settings.</summary>
    public class WelcomeTests : Session
    {
        /// <summary>
        /// The load balancer's SERVER_UP answer lists three addresses, which the first test reads
        /// back as the socket, WSS and user addresses, in that order.
        /// </summary>
        private const string Up = "web web-tools/loadbalancer.php SERVER_UP,127.0.0.1,127.0.0.2,127.0.0.3";
        /// <summary>
        /// This PlayerPrefs key counts guest sign-ins; tests preset it and read it back.
        /// </summary>
        private const string GuestUsageKey = "Tongits Wars-GuestLoginUsage";

        #region Connectivity

        [Fact]
        public void ServerUpShowsTheSignInChoicesAndKeepsTheAddresses()
        {
            Do(Up, "wait 10");
            AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
            Assert.Equal("127.0.0.1", AppFramework.Instance.SocketIP);
            Assert.Equal("127.0.0.2", AppFramework.Instance.WssIP);
            Assert.Equal("127.0.0.3", AppFramework.Instance.UserIP);
        }

        [Fact]
        public void ServerDownShowsRetryAndPlayOfflineAndRetryChecksAgain()
        {
            Do("web web-tools/loadbalancer.php SERVER_DOWN", "wait 10");
            string shown = Shown();
            AssertButtons(shown, "RetryButton", "PlayOfflineButton");
            Assert.Contains("STATUS/StatusText: \"The server is under maintenance.", shown);

            // RECONNECT asks the load balancer again, so the SERVER_UP answer is given before it.
            Do(Up, "call WelcomeScreen OnButtonAction RECONNECT", "wait 5");
            AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
        }

        [Fact]
        public void NoAnswerShowsTheSignInChoicesOffWebGLAsTheCodeDoes()
        {
            Do("wait 10");
            AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
            // With no load-balancer answer given, the socket address read back is the same one the
            // other tests supply.
            Assert.Equal("127.0.0.1", AppFramework.Instance.SocketIP);
        }

        [Fact]
        public void WrongClientShowsDownloadWhichOpensTheStoreAddress()
        {
            Do("web web-tools/loadbalancer.php WRONG_CLIENT", "wait 10");
            AssertButtons(Shown(), "DownloadButton", "PlayOfflineButton");

            // DOWNLOAD shows an alert; its OK opens the configured store address, which must be
            // the only address opened.
            Do("call WelcomeScreen OnButtonAction DOWNLOAD", "wait 1", "call ALERT OnPopupAction OK");
            Assert.Equal(new[] { AppSettingsManager.Instance._PlayStoreUrl }, Application.OpenedUrls);
        }

        #endregion

        #region Guest sign-in

        [Fact]
        public void GuestSignInLogsInWithTheDeviceIdCountsAndOpensTheLobby()
        {
            GuestToLobby();
            RecordedLogin login = GameServer.Logins.Last();
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, login.UserName);
            Assert.Equal((byte)SmartFoxPeerBase.LoginTypes.GUEST, login.Params.GetByte("LLT"));
            Assert.NotNull(GameServer.LastRequest("OPD", "GLD"));
            // One guest sign-in raises the unset counter to 1.
            Assert.Equal(1, PlayerPrefs.GetInt(GuestUsageKey));
            // The 25,000 comes from SGU in LobbyData's profile.
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"25,000\"", Shown());
        }

        [Fact]
        public void GuestPastTheLimitIsAskedToSignInWithFacebook()
        {
            // Starting at 9, the next guest sign-in passes the limit: the Facebook prompt appears
            // and the counter is reset to 0.
            PlayerPrefs.SetInt(GuestUsageKey, 9);
            GuestToLobby();
            Assert.Contains("CONFIRM/Title: \"Connect with Facebook\"", Shown());
            Assert.Equal(0, PlayerPrefs.GetInt(GuestUsageKey));
        }

        [Fact]
        public void LobbyDataWithoutAProfileLeavesTheWelcomeScreenOffline()
        {
            // This GLD answer has no DUP profile, so the app falls back to the offline status and
            // the guest counter is not raised.
            Do(Up, "wait 10", "call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3",
                "server GLD {\"DSD\":\"2024-01-01 12:00:00\"}", "wait 3");
            string shown = Shown();
            AssertButtons(shown, "RetryButton", "PlayOfflineButton");
            Assert.Contains("StatusText: \"The server cannot be reached. You can play offline.\"", shown);
            Assert.Equal(0, PlayerPrefs.GetInt(GuestUsageKey));
        }

        [Fact]
        public void GuestRefusedAsAnOldClientIsOfferedTheDownload()
        {
            // The refused login is the only one recorded and no lobby data is requested, so the
            // counter stays at 0.
            GameServer.RefuseNextLogin("Wrong client version", 10);
            Do(Up, "wait 10", "call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3");
            AssertButtons(Shown(), "DownloadButton", "PlayOfflineButton");
            Assert.Single(GameServer.Logins);
            Assert.Null(GameServer.LastRequest("OPD", "GLD"));
            Assert.Equal(0, PlayerPrefs.GetInt(GuestUsageKey));
        }

        #endregion

        #region Email and Facebook

        [Fact]
        public void EmailSignUpThenSignInLogsInToTheServerAsFirebase()
        {
            Do(Up, Tasks(), "wait 10");
            Do(Credentials("SIGNUP", "ann@example.com", "secret1"));
            // Signing in right after sign-up, before verification, gives the verification alert
            // and no server login.
            Do(Credentials("SIGNIN", "ann@example.com", "secret1"));
            Assert.Contains("ALERT/Content: \"You are almost there! Please confirm the email verification sent to your inbox.", Shown());
            Assert.Empty(GameServer.Logins);

            // the user opens the link in the verification e-mail and signs in again
            Do("call ALERT OnPopupAction OK", "firebase verify ann@example.com");
            Do(Credentials("SIGNIN", "ann@example.com", "secret1"));
            // The first verified sign-in asks for a display name, which is sent to the server as
            // LFN.
            Do("type DISPLAY_NAME/DisplayName Ann", "call DISPLAY_NAME OnPopupAction UPDATE", "wait 3", "server GLD " + LobbyData(), "wait 8");

            RecordedLogin login = GameServer.Logins.Single();
            Assert.Equal((byte)SmartFoxPeerBase.LoginTypes.FIREBASE, login.Params.GetByte("LLT"));
            Assert.Equal("Ann", login.Params.GetUtfString("LFN"));
            Assert.Equal("ann@example.com", login.Params.GetUtfString("LEM"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LobbyScreen>());
        }

        [Fact]
        public void WrongPasswordShowsItsErrorAndAnEmptyFieldKeepsTheSignInOpen()
        {
            Do(Up, "wait 10");
            Do(Credentials("SIGNUP", "ann@example.com", "secret1"));
            Do(Credentials("SIGNIN", "ann@example.com", "wrong"));
            string shown = Shown();
            Assert.Contains("ALERT/Content: \"Sorry, the email and password combination that you have entered is invalid.\"", shown);
            AssertButtons(shown, "LoginButton", "PlayGuestButton", "PlayOfflineButton");

            // The password field is typed empty, so SIGNIN keeps the LOGIN popup open and no
            // server login is made.
            Do("call ALERT OnPopupAction OK", "call WelcomeScreen OnButtonAction LOGIN", "wait 1",
                "type LOGIN/Username ann@example.com", "type LOGIN/Password", "call LOGIN OnPopupAction SIGNIN", "wait 2");
            Assert.Contains("LOGIN/Title: \"Sign in\"", Shown());
            Assert.Empty(GameServer.Logins);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<WelcomeScreen>());
        }

        [Fact]
        public void FacebookSignInIsCancelledAndTheWelcomeScreenStaysUsable()
        {
            // No facebook login answer is given here, so the Facebook sign-in is cancelled.
            Do(Up, "wait 10", "call WelcomeScreen OnButtonAction LOGIN", "wait 1", "call LOGIN OnPopupAction SIGNIN_FACEBOOK", "wait 3");
            AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
            Assert.Empty(GameServer.Logins);

            Do("call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1");
            Assert.Contains("CONFIRM/ButtonCaption1: \"Play as Guest\"", Shown());
        }

        [Fact]
        public void FacebookSignInLogsInWithTheProfileAndFriendsSignsInAgainByItselfAndLogoutSignsOut()
        {
            WithPrefsFile(() =>
            {
                Do(Up, Tasks(), "wait 10");
                Do(FacebookSignIn);
                RecordedLogin login = GameServer.Logins.Single();
                Assert.Equal("1001", login.UserName);
                Assert.Equal((byte)SmartFoxPeerBase.LoginTypes.FACEBOOK, login.Params.GetByte("LLT"));
                Assert.Equal("Ann Reyes ann@example.com", login.Params.GetUtfString("LFN") + " " + login.Params.GetUtfString("LLA") + " " + login.Params.GetUtfString("LEM"));
                // The GLD request carries the two friend ids from /me/friends in its DUF array.
                Assert.Equal("[{\"FUN\":\"2002\"},{\"FUN\":\"2003\"}]", GameServer.LastRequest("OPD", "GLD").Params.GetSFSArray("DUF").ToJson());
                Do("server GLD " + LobbyData(), "wait 8");
                Assert.Contains("LobbyScreen/GameUnits/TextValue: \"25,000\"", Shown());

                // the restart: the prefs file keeps the linked account, Facebook its session
                Player.Program.Start();
                Do(Up, Tasks(), "wait 10");
                // After the restart exactly one login is recorded, made with the Facebook id and
                // without pressing any sign-in button.
                Assert.Equal("1001", GameServer.Logins.Single().UserName);
                Do("server GLD " + LobbyData(), "wait 8", "call LobbyScreen OnLobbyAction LOGOUT", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 6");
                Assert.False(Facebook.Unity.FB.IsLoggedIn);
                AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
            });
        }

        #endregion

        #region Offline, logout, connection lost, exit

        [Fact]
        public void PlayOfflineOpensTheLobbyWithTheOfflineProfileAndChips()
        {
            PlayerPrefs.SetInt("TW-TutorialId", 0);
            Do("wait 10", "call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8");
            string shown = Shown();
            Assert.Contains("LobbyScreen/PlayerAvatar/PlayerName: \"You\"", shown);
            // The offline profile starts with 10,000 chips, the amount the practice table's bet is
            // taken from.
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"10,000\"", shown);
            Assert.Empty(GameServer.Logins);
        }

        [Fact]
        public void LogoutConfirmedDisconnectsAndReturnsToWelcome()
        {
            GuestToLobby();
            Do("call LobbyScreen OnLobbyAction LOGOUT", "wait 1");
            Assert.Contains("CONFIRM/Title: \"Log Out\"", Shown());

            Do("call CONFIRM OnPopupAction CONFIRM", "wait 6");
            Assert.Contains("disconnected " + SystemInfo.deviceUniqueIdentifier, GameServer.Log);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<WelcomeScreen>());
            AssertButtons(Shown(), "LoginButton", "PlayGuestButton", "PlayOfflineButton");
        }

        [Fact]
        public void ConnectionLostShowsReconnectWhichReturnsToWelcome()
        {
            GuestToLobby();
            Do("server drop", "wait 1");
            string shown = Shown();
            Assert.Contains("ALERT/Title: \"Connection Lost\"", shown);
            Assert.Contains("ALERT/ButtonCaption1: \"Reconnect\"", shown);

            Do("call ALERT OnPopupAction OK", "wait 2");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<WelcomeScreen>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<LobbyScreen>());
        }

        [Fact]
        public void ExitQuitsTheApp()
        {
            Do("wait 10", "call WelcomeScreen OnButtonAction EXIT_GAME");
            Assert.True(Application.QuitRequested);
        }

        #endregion

        #region App settings

        [Fact]
        public void SoundAndConsentChoicesAreKeptAcrossARestart()
        {
            WithPrefsFile(() =>
            {
                PlayerPrefs.SetInt("TW-TutorialId", 0);
                OpenSettingsInTheOfflineLobby(Tasks());
                // Setting a toggle's value alone is followed by the matching OnPopupAction call
                // for each choice; OK then sends both choices in one set-user-task web request.
                Do("call APP_SETTINGS/SoundFX set_isOn false", "call APP_SETTINGS OnPopupAction TOGGLE_SFX",
                    "call APP_SETTINGS/GDPR set_isOn true", "call APP_SETTINGS OnPopupAction TOGGLE_CONSENT",
                    "call APP_SETTINGS OnPopupAction OK", "wait 2");
                Assert.Contains(Player.Program.Web.Requests, r => r.Body.Contains("\"op_code\":\"set-user-task\",\"op_data\":\"2|1|1,3|0|0\""));

                // the restart: the prefs file is kept; the web server answers the consent it was given
                Player.Program.Start();
                // The second tasks answer returns the stored choices (task 2 at status 1, task 3
                // at 0), so the toggles must show them after the restart.
                OpenSettingsInTheOfflineLobby(Tasks("2|1", "3|0"));
                string shown = Shown();
                Assert.Contains("APP_SETTINGS/SoundFX: toggle off", shown);
                Assert.Contains("APP_SETTINGS/GDPR: toggle on", shown);
                Assert.Contains("APP_SETTINGS/ProfileData: toggle off", shown);
                // AudioListener is paused again after the restart, so the sound-effects choice was
                // read back from the prefs file.
                Assert.True(AudioListener.pause);
            });
        }

        #endregion

        #region Helpers

        /// <summary>Starts the app with its PlayerPrefs in a file, kept across restarts (Player.Program.Start) until the run ends.</summary>
        private static void WithPrefsFile(Action run)
        {
            // A unique temporary file keeps runs apart; it is deleted in finally even if the run
            // throws.
            string prefs = Path.Combine(Path.GetTempPath(), "welcome-prefs-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", prefs);
            try
            {
                Player.Program.Start();
                run();
            }
            finally
            {
                File.Delete(prefs);
            }
        }

        private void OpenSettingsInTheOfflineLobby(string tasksAnswer)
        {
            // The tasks answer has to come before the waits that let the app request it.
            Do(tasksAnswer, "wait 10", "call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8", "call LobbyScreen OnLobbyAction APP_SETTINGS", "wait 2");
        }

        private void GuestToLobby()
        {
            Do(Up, Tasks(), "wait 10", "call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3",
                "server GLD " + LobbyData(), "wait 8");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LobbyScreen>());
        }

        /// <summary>The web API's answer: the game tasks, the tutorial done, and the user's other tasks ("id|status").</summary>
        private static string Tasks(params string[] userTasks)
        {
            // Each "id|status" entry becomes a UserTasks object after the tutorial's: Tasks("2|1")
            // appends TaskId 2 with TierStatus 1.
            string done = string.Concat(userTasks.Select(t => ",{\"TaskId\":\"" + t.Split('|')[0] + "\",\"TierStatus\":\"" + t.Split('|')[1] + "\"}"));
            return "web api/tw-op {\"GameTasks\":[{\"TaskId\":\"1\",\"TaskCode\":\"TUTORIAL\"},{\"TaskId\":\"2\",\"TaskCode\":\"GDPR\"},"
                + "{\"TaskId\":\"3\",\"TaskCode\":\"PROFILE_DATA\"}],\"UserTasks\":[{\"TaskId\":\"1\",\"TierStatus\":\"1\"}" + done + "]}";
        }

        /// <summary>Facebook's answers for Ann (id 1001) and her two friends; then the sign-in popup's Facebook button.</summary>
        internal static readonly string[] FacebookSignIn =
        {
            "facebook login {\"user_id\":\"1001\",\"access_token\":\"token-1001\",\"permissions\":[\"public_profile\",\"email\",\"user_friends\"]}",
            "facebook /me {\"id\":\"1001\",\"first_name\":\"Ann\",\"last_name\":\"Reyes\",\"email\":\"ann@example.com\"}",
            "facebook /me/friends {\"data\":[{\"id\":\"2002\",\"name\":\"Ben\"},{\"id\":\"2003\",\"name\":\"Cora\"}]}",
            "call WelcomeScreen OnButtonAction LOGIN", "wait 1", "call LOGIN OnPopupAction SIGNIN_FACEBOOK", "wait 3"
        };

        private static string[] Credentials(string action, string email, string password)
        {
            // Opens the sign-in popup, types both fields, then presses the given action and waits
            // for its answer.
            return new[]
            {
                "call WelcomeScreen OnButtonAction LOGIN", "wait 1", "type LOGIN/Username " + email, "type LOGIN/Password " + password,
                "call LOGIN OnPopupAction " + action, "wait 2"
            };
        }

        /// <summary>The server's GLD answer with a profile: every field the client reads, the lists left out.</summary>
        private static string LobbyData()
        {
            // Every numeric profile key in the space-separated list is set to 0, for example
            // "FUC":0.
            string numbers = string.Join(",", ("FUC FEV FUS SGC STK SWI SEV SLB SVV STJ SGP SGW SBP SBW SHP SHW SDP SDW SCP SCW SVP SVW "
                + "SFP SFW SKP SKW SSB SFI STO STH SKH SGS SGT SLU SSW SLH SPO STR").Split(' ').Select(key => "\"" + key + "\":0"));
            return "{\"DSD\":\"2024-01-01 12:00:00\",\"DUP\":{\"FAI\":\"1001\",\"FUN\":\"guest\",\"FFN\":\"GuestUser\",\"FLN\":\"GuestUser\","
                + "\"FEM\":\"-\",\"FGE\":\"-\",\"LLT\":\"GUEST\",\"FCO\":\"-\",\"FBD\":\"1970-01-01 00:00:00\",\"FPS\":\"2024-01-01 00:00:00\","
                + "\"FLL\":\"2024-01-01 00:00:00\",\"FVE\":\"2024-01-01 00:00:00\",\"SCB\":\"\",\"FAT\":\"token\",\"SGU\":25000,\"SEL\":1,"
                + numbers + "}}";
        }

        private static void AssertButtons(string shown, params string[] buttons)
        {
            // All five buttons are checked both ways: listed ones must show and unlisted ones must
            // not.
            string[] all = { "LoginButton", "PlayGuestButton", "PlayOfflineButton", "RetryButton", "DownloadButton" };
            foreach (string button in all)
            {
                Assert.Equal(buttons.Contains(button), shown.Contains("WelcomeScreen/" + button + ": button"));
            }
        }

        #endregion
    }
}
