/*
 * Drives the signed-in client through scripted steps and checks what it sends and shows. Do takes
 * script lines (call, wait, type, web and server), and Answer sends an object as the game server's
 * reply to a command. GameServer's recorded requests and messages show what the client sent, and
 * Shown gives the visible texts as path: "text" lines. Every test starts with SignIn, which loads
 * the shared lobby JSON, lets the test change it and sends it as GLD. Table, Seat, Dealt, Action
 * and Hex build the hex-encoded game state and actions that the server's answers carry.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Games on the server, chat and invitations, from the client's side: the game server's answers are given as the
    /// server sends them, and what the client sends is read from the server stand-in.
    /// </summary>
    public class OnlineTests : Session
    {
        /// <summary>
        /// Settings for the saved and versus games. Tests splice other bytes into this string by
        /// character offset, two hex characters a byte.
        /// </summary>
        private const string BasicSettings = "0A16341E283C0146500000000000000001000A1E010000000100000000000000";

        [Fact]
        public void LobbyDataFillsTheGameAndUserDataAndOpensTheLobby()
        {
            // An empty change rather than null, so Quiet is not applied and the lobby data keeps
            // its bonuses and notifications.
            JObject lobby = SignIn(data => { });
            // The length of a top-level array of the lobby JSON, looked up by key.
            Func<string, int> count = key => ((JArray)lobby[key]).Count;
            GameDataManager game = GameDataManager.Instance;
            // The key list and the manager collections are compared pairwise in order, so each key
            // must sit at the same position as its collection.
            Assert.Equal(new[] { "DGL", "DGI", "DGP", "DGB", "DGA", "DGM", "DPR", "DTU", "DGJ", "DLA", "DGT" }.Select(count),
                new[] { game.GameLevels.Count(), game.GameItems.Count(), game.GameProducts.Count(), game.GameBonuses.Count(),
                game.GameAchievements.Count(), game.GameMemberships.Count(), game.GamePrizes.Count(), game.GameTournaments.Count(),
                game.GameJackpots.Count(), game.GameLuckyAces.Count(), game.GameGrandTongits.Count() });
            Assert.Equal((int)lobby["DLB"]["LCM"], game.Leaderboards().LBRanksWorld.Count());
            // The name of the first world record in the lobby data must be what the leaderboard
            // gives for rank 1.
            Assert.Equal((string)lobby["DLB"]["LWR"][0]["LNA"], game.Leaderboards().LBRecordsWorld.GetData(1).Name);
            Assert.Equal(DateTime.Parse((string)lobby["DSD"]), game.GetServerDate());

            UserDataManager user = UserDataManager.Instance;
            Assert.Equal(new[] { "DUI", "DUO", "DUB", "DUA", "DUN", "DUM", "DUF", "DUQ", "DUG", "DUV" }.Select(count),
                new[] { user.UserItems.Count(), user.UserOrders.Count(), user.UserBonuses.Count(), user.UserAchievements.Count(),
                user.UserNotifications.Count(), user.UserMessages.Count(), user.UserBuddies.Count(), user.UserQuests.Count(),
                user.UserSavedGames.Count, user.UserInvites.Count });
            Assert.Equal((long)lobby["DUP"]["SGU"], user.GetUserProfile().GetUserStats().GameUnits);
            // The profile's display name reaches the lobby's avatar label.
            Assert.Contains("LobbyScreen/PlayerAvatar/PlayerName: \"" + lobby["DUP"]["FFN"] + "\"", Shown());
        }

        [Fact]
        public void ProfileVoucherMailAndNotificationRequestsCarryTheirParametersAndTheAnswersAreShown()
        {
            JObject lobby = SignIn(data =>
            {
                Quiet(data);
                data["DUP"]["LLT"] = "EMAIL";
            });
            // A deep copy, so renaming the profile for this answer leaves the lobby data as it is.
            JObject profile = (JObject)lobby["DUP"].DeepClone();
            profile["FFN"] = "Juanito";
            Do("call LobbyScreen OnLobbyAction VIEW_PROFILE", "wait 1");
            // Viewing one's own profile asks with the client's own account id, 5001, the id Seat 1
            // uses throughout these tests.
            Assert.Equal("5001", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
            // OPR 5000 is the success answer; the changed name then shows in the profile popup.
            Answer("GUD", new { OPR = 5000, DUP = profile, DUA = new JArray(), DUI = new JArray() });
            Do("wait 1");
            Assert.Contains("PROFILE/PlayerAvatar/PlayerName: \"Juanito\"", Shown());

            Do("call PROFILE OnPopupAction EXIT", "call LobbyScreen OnLobbyAction PROMO_CODE", "wait 1", "type VOUCHER_INPUT/codeInput SUMMER",
                "call VOUCHER_INPUT OnPopupAction REDEEM", "wait 1");
            // The code typed into the input is sent as VPC, with VGC null.
            Assert.Equal("{\"OPC\":\"GPV\",\"VPC\":\"SUMMER\",\"VGC\":null}", GameServer.LastRequest("OPD", "GPV").Params.ToJson());
            // A non-success result, 5305, makes the client show the invalid code alert.
            Answer("GPV", new { OPR = 5305 });
            Do("wait 1");
            Assert.Contains("ALERT/Title: \"Invalid Code\"", Shown());

            // reading a mail tells the server; a reply is sent as a mail to its sender
            Do("call ALERT OnPopupAction OK", "call LobbyScreen OnLobbyAction USER_INBOX", "wait 1", "call INBOX(Clone) OnInboxAction READ_MESSAGE", "wait 1",
                "call ReadMessageScreen OnReply", "wait 1", "type SendMessageScreen/MessageInput See you there", "call SendMessageScreen OnSendMessage", "wait 1");
            // Opening the message from the inbox sends GMR with that message's id.
            Assert.Equal(111, GameServer.LastRequest("OPD", "GMR").Params.GetInt("MUI"));
            // The reply is addressed with MSI 5002, the sender of the message being read, and
            // carries the typed text as MCO.
            Assert.Equal("{\"OPC\":\"GSM\",\"MMT\":1,\"MSI\":5002,\"MRI\":0,\"MCO\":\"See you there\"}", GameServer.LastRequest("OPD", "GSM").Params.ToJson());
            // Result 5307 leads to the mail-not-sent alert.
            Answer("GSM", new { OPR = 5307, MMT = 1, MRI = 0 });
            Do("wait 1");
            Assert.Contains("ALERT/Title: \"Mail Not Sent\"", Shown());

            // after the free gold offer the notifications are fetched again and shown
            Do("call ALERT OnPopupAction OK", "call LobbyScreen OnLobbyAction FREE_GOLD", "wait 3");
            // Closing the free gold offer makes the client request the notifications again with
            // its own id.
            Assert.Equal("5001", GameServer.LastRequest("OPD", "GUN").Params.GetUtfString("FAI"));
            // A single notification of group 40 referring to 2 is returned; after it, the free
            // gold text is shown.
            Answer("GUN", new { OPR = 5000, DUN = new[] { Notification(122, 40, 2) } });
            Do("wait 2");
            Assert.Contains("\"Free Gold Coins\"", Shown());
        }

        [Fact]
        public void OrdersAreSubmittedProcessedAndAPaidPurchaseFulfilled()
        {
            // Set before SignIn, so the client starts with the Android platform value.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            SignIn();
            Do("call LobbyScreen OnLobbyAction TONG_JAR", "wait 2", "call TongJarScreen OnBreakJarClick", "wait 1");
            // Breaking the jar submits an order (GSO) for product 51.
            Assert.Equal("{\"OPC\":\"GSO\",\"PPI\":51,\"GP1\":1}", GameServer.LastRequest("OPD", "GSO").Params.ToJson());
            Answer("GSO", new { OPR = 5000, PPI = 51 });
            // The client then processes the order (GPO) for the same product, this time with GP2
            // false.
            Do("wait 1", "call TongJarScreen BreakTongJar", "wait 6");
            Assert.Equal("{\"OPC\":\"GPO\",\"PPI\":51,\"GP1\":1,\"GP2\":false}", GameServer.LastRequest("OPD", "GPO").Params.ToJson());
            // The answer's notification, group 32, refers to product 51 and leads to the Tong Jar
            // order popup.
            Answer("GPO", new { OPR = 5000, PPI = 51, DUN = new[] { Notification(120, 32, 51) } });
            Do("wait 3");
            Assert.Contains("ORDER/Title: \"Tong Jar\"", Shown());

            // gold is paid in the store: the order is processed, paid, then fulfilled
            UnityEngine.Purchasing.StandInStore.ApproveNextPurchase();
            Do("call ORDER OnPopupAction EXIT", "call LobbyScreen OnLobbyAction SHOP", "wait 1", "call SHOP_CURRENCY(Clone) OnProductAction BUY", "wait 1",
                "call SHOP OnPopupAction ORDER_PRODUCT", "wait 1");
            Assert.Equal(12, GameServer.LastRequest("OPD", "GPO").Params.GetInt("PPI"));
            // The epoch date fills every date field of the order.
            string never = "1970-01-01 00:00:00";
            // The processed order comes back as order 72 for product 12, still PENDING.
            Answer("GPO", new { OPR = 5000, PPI = 12, DUO = new[] { new { OUI = 72, OPI = 12, OOD = never, ODD = never, ORD = never, OPD = never, OEI = "", OOS = "PENDING" } } });
            Do("wait 2");
            // The client goes on to fulfil (GFO) the order whose id came in the DUO answer.
            Assert.Equal(72, GameServer.LastRequest("OPD", "GFO").Params.GetInt("OUI"));
            // The notification of group 26 refers to order 72; after it, the order popup shows the
            // gold.
            Answer("GFO", new { OPR = 5000, PPI = 12, DUN = new[] { Notification(121, 26, 72) } });
            Do("wait 3");
            Assert.Contains("ORDER/Content: \"500 Gold\"", Shown());
        }

        [Fact]
        public void BasicGameRelaysItsLocalActionsInSequenceAsTheServerAcknowledges()
        {
            // the Lucky Aces winner is Maria (5003)
            SignIn(data =>
            {
                Quiet(data);
                // The jackpot winner's account id is a string here, and it is what the profile
                // request below must carry as FAI.
                data["DLA"][0]["JAI"] = "5003";
                data["DLA"][0]["JWN"] = "Maria";
            });
            Do("call LobbyScreen OnLobbyAction SELECT_SINGLEPLAYER", "wait 1", "call SELECT_GAME OnPopupAction CREATE", "wait 1",
                "call CreateGameScreen OnCreateClick", "wait 3");
            // The settings the client created are read back from the request and echoed in the
            // table, so the table keeps them.
            string settings = GameServer.LastRequest("OPG", "GCG").Params.GetUtfString("GGS");
            // Status 51, no cards, P1 the client and two NPC seats.
            Answer("GCG", new { OPR = 5000, DGS = Table(settings, 51, "", Seat(1, "5001", "Juan"), Seat(2, "101", "Adolfo", true), Seat(3, "102", "Basilio", true)) });
            Do("wait 5");
            Assert.NotNull(GameServer.LastRequest("OPG", "GSG"));

            // the deal is computed here and relayed; the server acknowledges up to 4 and the next action follows
            Answer("GSG", new { OPR = 5000 });
            // The server acknowledges actions up to 4, so the client's next relay carries only
            // action 5.
            Answer("GPG", new { OPR = 5000, XAC = 4 });
            Do("wait 8");
            // Each string is one GPG relay, as read by Relayed.
            Assert.Equal(new[] { "1 2 3 4", "5" }, Relayed("OPG"));
            Assert.Contains("P2HandPanel/PlayerAvatar/PlayerName: \"Adolfo\"", Shown());

            // the table's jackpot opens its winners; a winner's profile comes from the server
            Do("call TableController OnTouchPanel MEGA_JACKPOT1", "wait 1");
            Assert.Contains("JACKPOT1_WINNER(Clone)/PlayerAvatar/PlayerName: \"Maria\"", Shown());
            Do("call JACKPOT1_WINNER(Clone) OnJackpotWinnerAction VIEW_PROFILE", "wait 1");
            Assert.Equal("5003", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
        }

        [Fact]
        public void SavedBasicGameLoadsWithItsCardsAndResumes()
        {
            SignIn();
            Do("call LobbyScreen OnLobbyAction SELECT_SINGLEPLAYER", "wait 1", "call SELECT_GAME OnPopupAction CONTINUE", "wait 3");
            // The continue request sends GGS as a byte, 22, rather than a settings string.
            Assert.Equal(22, GameServer.LastRequest("OPG", "GLG").Params.GetByte("GGS"));

            // A status 53 table with the Dealt cards, loaded with the fixed settings.
            Answer("GLG", new { OPR = 5000, DGS = Table(BasicSettings, 53, Dealt(), Seat(1, "5001", "Juan"), Seat(2, "101", "Adolfo", true), Seat(3, "102", "Basilio", true)) });
            Do("wait 1");
            // Acknowledging up to 3 makes the next relay begin at action 4.
            Answer("GPG", new { OPR = 5000, XAC = 3 });
            Do("wait 8");
            string[] relays = Relayed("OPG");
            Assert.Equal("1 2 3", relays[0]);
            // The appended space lets this match whether the second relay holds only action 4 or
            // more actions.
            Assert.StartsWith("4 ", relays[1] + " ");
            // 13 card faces are shown, the size of P1's hand in Dealt.
            Assert.Equal(13, Shown().Split('\n').Count(line => line.Contains("/CardFace: image")));
        }

        [Fact]
        public void BattleJoinedByBetIsAVersusGameThatCountsDownThenRelaysItsLocalActions()
        {
            SignIn();
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1", "call SELECT_BATTLE OnJoinTable 0", "wait 3");
            // Joining the first bet sends GBR 101 and FEV 0.
            Assert.Equal("{\"OPC\":\"GJV\",\"GBR\":101,\"FEV\":0}", GameServer.LastRequest("OPG", "GJV").Params.ToJson());

            // The fixed settings with their first two bytes replaced by 0A1D.
            string versus = "0A1D" + BasicSettings.Substring(4);
            Answer("GJV", new { OPR = 5000, DGS = Table(versus, 52, "", Seat(1, "5001", "Juan"), Seat(2, "6002", "Rosa", true), Seat(3, "6003", "Ben", true)) });
            Do("wait 3");
            string room = Shown();
            Assert.Contains("BattleWait/BattleMessage: \"Waiting for players\"", room);
            Assert.Contains("BattleWait/P2Status: \"Not Seated\"", room);
            // The countdown shows a single digit from 1 to 9.
            Assert.Matches("BattleWait/BattleTimer: \"[1-9]\"", room);
            Assert.Contains("BattleWait/BattleTip: \"", room);

            // Waiting 15 seconds lets the countdown run out, after which the client sends GSG.
            Do("wait 15");
            Assert.NotNull(GameServer.LastRequest("OPG", "GSG"));
            Answer("GSG", new { OPR = 5000 });
            Answer("GPG", new { OPR = 5000, XAC = 4 });
            Do("wait 8");
            Assert.Equal(new[] { "1 2 3 4", "5" }, Relayed("OPG"));
            Assert.Contains("P2HandPanel/PlayerAvatar/PlayerName: \"Rosa\"", Shown());
        }

        [Fact]
        public void FriendsBattleWaitsForPlayersGetsSetPlaysTheServersActionsAcknowledgesEndsAndIsLeft()
        {
            JObject lobby = SignIn(data =>
            {
                Vip(data);
                ((JArray)data["DGB"]).Add(JObject.FromObject(new { BBI = 17, BBU = 500, BBC = 0, BIV = 1, BIU = 2, BBN = "Chow's Treat", BSD = "2025-01-01 00:00:00" }));
            });
            // The settings the client sent in GCG, reused in every table below.
            string settings = CreateFriendsBattle();
            Assert.Contains("FriendsWait/P2Status: \"Not Seated\"", Shown());

            // the server asks whether the client is ready and seats the players
            JObject[] seats = { Seat(1, "5001", "Juan"), Seat(2, "5002", "Pedro"), Seat(3, "5003", "Maria") };
            // GBY comes with an empty body; GBW then seats all three players with GBT 1.
            Answer("GBY", new { });
            Answer("GBW", new { OPR = 5000, GBT = 1, GP1 = 10, DGS = Table(settings, 52, "", seats) });
            Do("wait 3");
            Assert.Contains("FriendsWait/P3Avatar/PlayerName: \"Maria\"", Shown());

            // GBS, GBT 2, carries the same seats with the Dealt cards.
            Answer("GBS", new { OPR = 5000, GBT = 2, DGS = Table(settings, 52, Dealt(), seats) });
            Do("wait 1");
            Assert.Contains("BattleReady/P2Avatar/PlayerName: \"Pedro\"", Shown());

            // the server's actions: bets, cards, deal, start and an acknowledgement of this step
            Answer("GBA", new { OPR = 5000, GBT = 3, DGX = new[] { Action(1, 1), Action(2, 2), Action(3, 3, deck: true), Action(4, 6), Action(5, 26) } });
            Do("wait 8");
            // 15 deck cards, matching Dealt.
            Assert.Contains("TableController/DeckCount: \"15\"", Shown());
            // GBF with GP1 "2" is followed by P2's WiFi indicator being active.
            Answer("GBF", new { OPR = 5000, GP1 = "2" });
            Do("wait 3");
            Assert.True(Player.Program.Find("WifiStatus/P2WiFi").activeInHierarchy);

            JObject ended = Table(settings, 70, Dealt(), seats);
            // The status string is replaced as a whole, with 70 kept at byte 4 like the status
            // passed to Table.
            ended["GTS"] = Hex(0, 0, 0, 0, 70, 0, 2, 1, 2, 0, 0, 0, 0, 0, 0, 0);
            // the end comes with the user's data: a chips offer for the loser, declined
            JObject[] treat = { JObject.FromObject(new { BUI = 85, BBD = "2025-06-01 00:00:00", BSV = "2025-06-01 12:00:00", BBI = 17, BBU = 500, BBC = 0, BBS = 0 }) };
            // The end carries the user's profile and a user bonus referring to game bonus 17.
            Answer("GEG", new { OPR = 5000, GBT = 4, DGS = ended, DUP = lobby["DUP"], DUB = treat });
            Do("wait 6");
            Assert.Contains("RESULT/Title: \"You Lose!\"", Shown());
            Answer("GBD", new { OPR = 5000 });
            // After GBD and a wait, the chips offer from bonus 17 is shown.
            Do("wait 16");
            Assert.Contains("CHOW_TREAT/OfferChips: \"500 Chips\"", Shown());
            Do("call CHOW_TREAT OnPopupAction NO", "wait 1");
            // Declining sends GBR on OPD, with ABA false and ABS true.
            Assert.Equal("{\"OPC\":\"GBR\",\"ABI\":2,\"ABA\":false,\"ABS\":true}", GameServer.LastRequest("OPD", "GBR").Params.ToJson());

            // Leaving from the table and confirming ends the battle's requests with GBL.
            Do("call TableController OnTableAction LOBBY", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3");
            // Each OBG request is reduced to its opcode plus GBT when present, trimmed when
            // absent. Skip(1) drops the GCG that created the battle.
            Assert.Equal(new[] { "GBY", "GBK 0", "GBK 2", "GBK 3", "GBK 4", "GBD" }, GameServer.Requests.Where(r => r.Command == "OBG")
                .Select(r => (r.OpCode + " " + (r.Params.ContainsKey("GBT") ? r.Params.GetInt("GBT").ToString() : "")).Trim()).Skip(1).Take(6));
            Assert.Equal("GBL", GameServer.Requests.Last(r => r.Command == "OBG").OpCode);
        }

        [Fact]
        public void AnEnemyFightInABattleOffersTheSidekicksAdvice()
        {
            SignIn(data =>
            {
                Vip(data);
                // Product 61 is a sidekick with accuracy 90.
                Product(data, 61, "sidekick1", 90);
            });
            // anyone can challenge (challenge mode 72): the fight popup offers a sidekick
            string settings = CreateFriendsBattle();
            // Characters 14 and 15, the eighth byte, are set to hex 48, which is 72 decimal.
            settings = settings.Substring(0, 14) + "48" + settings.Substring(16);
            SeatFriends(settings);
            // The fifth action, 16, has source player 2.
            Answer("GBA", new { OPR = 5000, GBT = 3, DGX = new[] { Action(1, 1), Action(2, 2), Action(3, 3, deck: true), Action(4, 6), Action(5, 16, 2) } });
            Do("wait 8");
            Assert.Contains("ENEMY_FIGHT_SK/ButtonCaption3: \"Sidekick\"", Shown());
            Do("call ENEMY_FIGHT_SK OnPopupAction SIDEKICK", "wait 1", "call SidekickScreen OnConsultClick 1", "wait 1");
            // Consulting buys product 61, and the answer lets the sidekick's advice show.
            Answer("GPO", new { OPR = 5000, PPI = 61 });
            Do("wait 1");
            Assert.Contains("SidekickScreen/SidekickMessage: \"Fold, the fighter's hand may be lower.\"", Shown());
        }

        [Fact]
        public void ATwoHitsWinInABattleSpinsTheHitterSpinThenAsksForTheNextRound()
        {
            JObject lobby = SignIn(data =>
            {
                Vip(data);
                ((JArray)data["DGB"]).Add(JObject.FromObject(new { BBI = 16, BBU = 1000, BBC = 0, BIV = 1, BIU = 2, BBN = "Hitter Spin", BSD = "2025-01-01 00:00:00" }));
                Product(data, 71, "normalhitterspin1");
                Product(data, 72, "specialhitterspin1");
                Product(data, 73, "freehitterspin");
            });
            string settings = CreateFriendsBattle();
            JObject[] seats = SeatFriends(settings);

            // P1 wins with two hits; the end brings the hitter spin bonus (status 2: the wheel stops on its second slot, x2)
            JObject ended = Table(settings, 70, Dealt(), seats);
            // Replaces the whole status string; status 70 stays at byte 4.
            ended["GTS"] = Hex(0, 0, 0, 0, 70, 0, 1, 1, 1, 1, 0, 0, 1, 0, 0, 0);
            // The user bonus refers to game bonus 16 with BBS 2.
            JObject[] spin = { JObject.FromObject(new { BUI = 86, BBD = "2025-06-01 00:00:00", BSV = "2025-06-01 12:00:00", BBI = 16, BBU = 1000, BBC = 0, BBS = 2 }) };
            Answer("GEG", new { OPR = 5000, GBT = 4, DGS = ended, DUP = lobby["DUP"], DUB = spin });
            Do("wait 6");
            Answer("GBD", new { OPR = 5000 });
            // The spin screen appears after GBD and the wait; a normal spin orders product 71.
            Do("wait 19", "call HitterSpinScreen OnNormalSpinClick", "wait 1");
            Answer("GSO", new { OPR = 5000, PPI = 71 });
            Do("wait 20");
            // After the spin the screen is gone, and the client asks for the next game with GNG.
            Assert.DoesNotContain("HitterSpinScreen/", Shown());
            Assert.NotNull(GameServer.LastRequest("OBG", "GNG"));
        }

        [Fact]
        public void InvitationJoinsAPrivateBattleAndASeatReservedThereIsJoinedWhenTheBattleIsLeft()
        {
            SignIn();
            // Buddy 5002 is added as online before the buddy list is sent to the client.
            GameServer.AddBuddy("5002", true);
            GameServer.SendBuddyListInit();
            Invite(77);
            Assert.Contains("BATTLE_INVITATION/PlayerAvatar/PlayerName: \"Pedro\"", Shown());
            Do("call BATTLE_INVITATION OnPopupAction JOIN", "wait 3");
            // Joining sends GJP with the invited battle id as GP1.
            Assert.Equal(77, GameServer.LastRequest("OBG", "GJP").Params.GetInt("GP1"));

            // the inviter sits on seat 1: the client shows itself as P1 and the inviter on its left (P3)
            string settings = "0B1B" + BasicSettings.Substring(4, 40) + "01" + BasicSettings.Substring(46);
            // The inviter 5002 holds seat 1, the client 5001 seat 2, and seat 3 is empty.
            Answer("GJP", new { OPR = 5000, DGS = Table(settings, 51, "", Seat(1, "5002", "Pedro"), Seat(2, "5001", "Juan"), Seat(3, "", "")) });
            Do("wait 5");
            Assert.Contains("FriendsWait/P3Avatar/PlayerName: \"Pedro\"", Shown());

            Invite(88);
            // A second invitation, 88, arrives while the client is seated; reserving and
            // confirming sends GRP.
            Do("call BATTLE_INVITATION OnPopupAction RESERVE", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 1");
            Assert.Equal(88, GameServer.LastRequest("OBG", "GRP").Params.GetInt("GP1"));
            Answer("GRP", new { OPR = 5000 });
            // Leaving the table after the reservation makes the client leave (GBL) and then join
            // battle 88.
            Do("wait 1", "call TableController OnTableAction LOBBY", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 4");
            // Each request is reduced to its opcode plus GP1 when present; Distinct collapses
            // repeated requests before the order is compared.
            Assert.Equal(new[] { "GJP 77", "GRP 88", "GBL", "GJP 88" }, GameServer.Requests.Where(r => r.Command == "OBG")
                .Select(r => (r.OpCode + " " + (r.Params.ContainsKey("GP1") ? r.Params.GetInt("GP1").ToString() : "")).Trim()).Distinct());
        }

        [Fact]
        public void WaitRoomShowsBuddiesOnlineChatsAndSendsAGameInvitationAndAnInvitationCanBeDenied()
        {
            SignIn(Vip);
            // Buddy 5002 is added as offline this time.
            GameServer.AddBuddy("5002", false);
            GameServer.SendBuddyListInit();
            Invite(55);
            Do("call BATTLE_INVITATION OnPopupAction DENY", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 1");
            Assert.DoesNotContain("BATTLE_INVITATION", Shown());
            // Denying and confirming send no OBG request at all.
            Assert.Null(GameServer.LastRequest("OBG"));

            CreateFriendsBattle();
            // No buddy online until 5002 is set online, after which the count shows 1.
            Assert.Contains("FriendsWait/OnlineBuddies: \"0\"", Shown());
            GameServer.SetBuddyOnline("5002", true);
            Do("wait 1");
            Assert.Contains("FriendsWait/OnlineBuddies: \"1\"", Shown());

            // The last line pushes an incoming public chat from Pedro after the client has sent
            // its own.
            Do("type ChatPanel/TextInput Hello Pedro", "call ChatPanel OnSendMessage", "server chat Pedro Hi Juan", "wait 1");
            RecordedMessage said = GameServer.Messages.Single(m => m.Kind == "public");
            // The client's public message carries the typed text, with MSN set to its own name.
            Assert.Equal(new[] { "Hello Pedro", "Juan" }, new[] { said.Message, said.Data.GetUtfString("MSN") });
            string chat = Shown();
            Assert.Contains("ChatPoolKey(Clone)/TextMessage: \"Hello Pedro\"", chat);
            Assert.Contains("ChatPoolKey(Clone)/TextMessage: \"Hi Juan\"", chat);

            Do("call FriendsWait OnInviteClick", "wait 1", "call INVITE_BUDDY(Clone) Select", "call InviteToPlay OnInviteClick", "wait 1");
            RecordedMessage invitation = GameServer.Messages.Single(m => m.Kind == "buddy");
            // The invitation goes as a buddy message to 5002 with the same GP1 to GP3 shape that
            // Invite uses. GP2 is the id of the room the client last joined.
            Assert.Equal("5002 {\"GP1\":2,\"GP2\":" + SmartFoxManager.Instance.GetLastJoinedRoomId() + ",\"GP3\":1}", invitation.To + " " + invitation.Data.ToJson());
        }

        /// <summary>Signs in as a guest (tutorial and consent done on the web API); GLD is answered with the shared lobby data, changed.</summary>
        private JObject SignIn(Action<JObject> change = null)
        {
            // Parsed anew on each call, so one test's changes never reach the lobby data of
            // another.
            JObject lobby = JObject.Parse(LobbyData.Json);
            (change ?? Quiet)(lobby);
            // Both preferences are set to 1 before the client is driven.
            PlayerPrefs.SetInt("BattleRulesShown", 1);
            PlayerPrefs.SetInt("MechanicsShown", 1);
            // The web answers are queued first; the guest sign-in is then confirmed, and the
            // server's GLD brings the changed lobby data.
            Do("web web-tools/loadbalancer.php SERVER_UP,127.0.0.1,127.0.0.1,127.0.0.1", "web api/fl-op {\"StaticAds\":[]}",
                "web api/tw-op {\"GameTasks\":[{\"TaskId\":\"1\",\"TaskCode\":\"TUTORIAL\"},{\"TaskId\":\"2\",\"TaskCode\":\"GDPR\"}],"
                + "\"UserTasks\":[{\"TaskId\":\"1\",\"TierStatus\":\"1\"},{\"TaskId\":\"2\",\"TierStatus\":\"1\"}]}", "wait 8",
                "call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3",
                "server GLD " + lobby.ToString(Formatting.None), "wait 8");
            return lobby;
        }

        /// <summary>The lobby data without the bonuses and notifications the lobby would show first; Vip also a VIP member.</summary>
        private static readonly Action<JObject> Quiet = lobby => { lobby["DUB"] = new JArray(); lobby["DUN"] = new JArray(); };
        /// <summary>
        /// FUC set to 201, on top of what Quiet removes.
        /// </summary>
        private static readonly Action<JObject> Vip = lobby => { Quiet(lobby); lobby["DUP"]["FUC"] = 201; };

        /// <summary>A game action as the server sends it (XAP bytes: sequence, action, players, timer, card, flags, status).</summary>
        private static JObject Action(int seq, int action, int source = 0, bool deck = false)
        {
            // Example: Action(3, 3, deck: true) gives XAP "030300000063000100320000", 99 being 63
            // and 50 being 32 in hex; Relayed reads the leading "03" back as 3.
            return new JObject { ["XAP"] = Hex(seq, action, source, 0, 0, 99, 0, deck ? 1 : 0, 0, 50, 0, 0), ["XSC"] = "" };
        }

        /// <summary>A user notification of that group (NGI), referring to NRI.</summary>
        private static object Notification(int id, int group, int reference)
        {
            // Every notification has NNC 10 and the same date.
            return new { NUI = id, NNC = 10, NGI = group, NRI = reference, NEI = "", NDE = "", NND = "2025-06-01 12:10:00" };
        }

        /// <summary>Buddy 5002 invites the client to a private battle (a buddy message: GP1 2 game invitation, GP2 battle, GP3 bet).</summary>
        private void Invite(int battleId)
        {
            // The message text is empty; the payload GP2 carries the battle id.
            GameServer.SendBuddyMessage("5002", string.Empty, Sfs2X.Entities.Data.SFSObject.NewFromJsonData("{\"GP1\":2,\"GP2\":" + battleId + ",\"GP3\":1}"));
            Do("wait 1");
        }

        /// <summary>Creates a friends battle from the lobby; the server answers with the creator alone at the table.</summary>
        private string CreateFriendsBattle()
        {
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1", "call SELECT_BATTLE OnPopupAction FRIENDS", "wait 1",
                "call CreateGameScreen OnCreateClick", "wait 3");
            // The client's own settings, read from its GCG request, go back in the table and are
            // returned to the caller.
            string settings = GameServer.LastRequest("OBG", "GCG").Params.GetUtfString("GGS");
            // Status 51, the client alone in seat 1, with seats 2 and 3 empty.
            Answer("GCG", new { OPR = 5000, DGS = Table(settings, 51, "", Seat(1, "5001", "Juan"), Seat(2, "", ""), Seat(3, "", "")) });
            Do("wait 5");
            return settings;
        }

        /// <summary>The server seats Pedro and Maria at the friends battle and gets it set with the cards dealt.</summary>
        private JObject[] SeatFriends(string settings)
        {
            // Both friends are human seats, so neither is marked NPC.
            JObject[] seats = { Seat(1, "5001", "Juan"), Seat(2, "5002", "Pedro"), Seat(3, "5003", "Maria") };
            Answer("GBY", new { });
            Answer("GBW", new { OPR = 5000, GBT = 1, GP1 = 10, DGS = Table(settings, 52, "", seats) });
            Do("wait 3");
            // Status 52 both times; only GBS carries the Dealt cards.
            Answer("GBS", new { OPR = 5000, GBT = 2, DGS = Table(settings, 52, Dealt(), seats) });
            Do("wait 1");
            return seats;
        }

        /// <summary>A service product (category 4) the lobby data lists; a sidekick's accuracy is its value bonus.</summary>
        private static void Product(JObject lobby, int id, string code, int accuracy = 0)
        {
            ((JArray)lobby["DGP"]).Add(JObject.FromObject(new { PPI = id, PPC = 4, PSI = 1, IID = 0, PMP = 0, PPV = 1, PVB = accuracy, PPP = 5.0,
                PBC = "GOL", PCO = code, PPN = code, PPT = "-", PPD = code, PTH = "-", PMO = "" }));
        }

        /// <summary>The game server's answer to the client.</summary>
        private void Answer(string cmd, object answer)
        {
            // The answer object is serialized to JSON and pushed as a server line under that
            // command.
            Do("server " + cmd + " " + JsonConvert.SerializeObject(answer));
        }

        /// <summary>The action sequence numbers of each GPG relay sent under that command, one string a relay.</summary>
        private static string[] Relayed(string command)
        {
            // The first two hex characters of each action's XAP are its sequence number, parsed
            // base 16; one relay with XAP 01 to 04 gives "1 2 3 4".
            return GameServer.Requests.Where(r => r.Command == command && r.OpCode == "GPG").Select(r => r.Params.GetSFSArray("DGX"))
                .Select(actions => string.Join(" ", Enumerable.Range(0, actions.Size())
                    .Select(i => Convert.ToInt32(actions.GetSFSObject(i).GetUtfString("XAP").Substring(0, 2), 16)))).ToArray();
        }

        /// <summary>The server's game state (DGS): settings as the client sends them, status, turn, cards by area, seats.</summary>
        private static JObject Table(string settings, int status, string cards, params JObject[] seats)
        {
            // The status sits at byte 4 of GTS: 51 gives "00000000330001010000000000000000".
            JObject table = new JObject
            {
                ["GGS"] = settings, ["GTS"] = Hex(0, 0, 0, 0, status, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0), ["GCP"] = cards,
                ["GTN"] = "Table 7", ["GBM"] = "", ["GRP"] = 1, ["GHP"] = 0, ["GKP"] = 0
            };
            // Seat keys end in the seat number, so merging three seats keeps all their fields side
            // by side.
            foreach (JObject seat in seats)
            {
                table.Merge(seat);
            }
            return table;
        }

        /// <summary>A seat of the game state; its stats bytes mark the seat id, P1's discard phase, NPC, seated and connected.</summary>
        private static JObject Seat(int n, string acctId, string name, bool npc = false)
        {
            // 32 stat bytes, all 0 except those set below.
            int[] stats = new int[32];
            stats[0] = n;
            stats[9] = n == 1 ? 1 : 0;
            stats[27] = npc ? 1 : 0;
            // An empty account id marks the seat as not seated and not connected, and gives it 0
            // chips below; any other id gives 50000.
            stats[28] = stats[29] = acctId == string.Empty ? 0 : 1;
            return new JObject
            {
                ["GI" + n] = acctId, ["GN" + n] = name, ["GA" + n] = "", ["GL" + n] = "PH", ["GC" + n] = acctId == string.Empty ? 0 : 50000,
                ["GB" + n] = 1000, ["GW" + n] = 0, ["GR" + n] = 0, ["GS" + n] = 0, ["GP" + n] = Hex(stats)
            };
        }

        /// <summary>Dealt cards, nobody holding a meld: P1 13, P2 and P3 12 each, 15 in the deck (GCP area bytes 81-83, 89).</summary>
        private static string Dealt()
        {
            // Markers 81, 82, 83 and 89 open P1, P2, P3 and the deck. P1 gets indices 0, 3, ... 36
            // (13 cards), P2 gets 1, 4, ... 34 (12), P3 gets 2, 5, ... 35 (12), and the deck gets
            // 37 to 51 (15), all 52 indices once.
            int[] cards = new[] { 81 }.Concat(Enumerable.Range(0, 37).Where(c => c % 3 == 0)).Append(82)
                .Concat(Enumerable.Range(0, 36).Where(c => c % 3 == 1)).Append(83).Concat(Enumerable.Range(0, 36).Where(c => c % 3 == 2))
                .Append(89).Concat(Enumerable.Range(37, 15)).ToArray();
            return Hex(cards);
        }

        private static string Hex(params int[] bytes)
        {
            // Each value becomes two uppercase hex digits, so values must stay within 0 to 255 for
            // each to take exactly one byte's width.
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }
    }
}
