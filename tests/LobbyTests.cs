/*
 * Drives the Android lobby end to end with scripted steps. Each test first calls EnterLobby, which
 * sets the web API's task answer, the load balancer and geolocation answers, runs the sign-in
 * steps, and answers GLD with LobbyData after optional edits. The test then presses buttons with
 * Do steps and answers server, web, push and link events. It checks the text from Shown, the
 * requests recorded by GameServer and Player.Program.Web, and the URLs in Application.OpenedUrls.
 * Expect checks a popup and then presses its button, so a chain of Expect calls fixes the order in
 * which popups must appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby: a guest signs in on the Android build and the game server answers the lobby data
    /// (LobbyData); the web API, the raffle and the game server answer what each job asks for.
    /// </summary>
    public class LobbyTests : Session
    {
        // the web API's game tasks: the tutorial done, both consents given
        private const string Tasks = """
            "GameTasks":[{"TaskId":"1","TaskCode":"TUTORIAL"},{"TaskId":"2","TaskCode":"GDPR"},{"TaskId":"3","TaskCode":"PROFILE_DATA"}],
            "UserTasks":[{"TaskId":"1","TierStatus":"1"},{"TaskId":"2","TierStatus":"1"},{"TaskId":"3","TierStatus":"1"}]
            """;

        /// <summary>
        /// The leading comma lets this text follow Tasks inside the one object Api builds, so
        /// Api(Leagues) yields the tasks plus the league list, prizes and rankings.
        /// </summary>
        private const string Leagues = """
            ,"LeagueList":[{"TournamentId":"9","Season":"1","Title":"Spring League","WinType":"TOTAL_SCORE","StartDate":"2025-03-01 00:00:00","EndDate":"2025-04-01 00:00:00"},
            {"TournamentId":"1","Season":"2","Title":"Summer League","WinType":"TOTAL_SCORE","StartDate":"2025-05-01 00:00:00","EndDate":"2025-07-01 00:00:00"}],
            "LeaguePrizes":[{"PrizeId":"1","Rank":"1","Value":"1000","PrizeUnit":"CASH","Description":"Cash","Status":"0","AcctId":"5003"},
            {"PrizeId":"2","Rank":"2","Value":"2","PrizeUnit":"GOLD","Description":"Gold","Status":"0","AcctId":"5001"}],
            "LeagueRankings":[{"Rank":"1","AcctId":"5003","Name":"Maria","Value":"900"},{"Rank":"2","AcctId":"5001","Name":"Juan","Value":"500"}]
            """;

        /// <summary>
        /// xUnit builds a new instance for each test, so the platform variable is set again before
        /// every test; it is process-wide and stays set afterwards.
        /// </summary>
        public LobbyTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
        }

        /// <summary>
        /// Only the edits to DUP's FUC and FVE differ from the quiet lobby; the VIP title, icon and
        /// timer lines are checked against that data.
        /// </summary>
        [Fact]
        public void DashboardShowsTheSignedInVip()
        {
            EnterLobby(data => { data["DUP"]["FUC"] = 201; data["DUP"]["FVE"] = "2025-06-08 14:00:00"; });
            // Shows puts "LobbyScreen/" before each line, so the first check looks for
            // "LobbyScreen/PlayerAvatar/PlayerName: ..." in the screen text.
            Shows("LobbyScreen/", "PlayerAvatar/PlayerName: \"Juan\"", "GameUnits/TextValue: \"50,000\"", "GameCurrency/TextValue: \"500\"",
                "ExpBar/ExpLevel: \"5\"", "ExpBar/ExpValue: slider 0.5", "ExpBar/ExpProgress: \"1,500 / 2,000\"", "InboxCounter/Counter: \"1\"",
                "BuddyCounter/Counter: \"1\"", "VipClub/Title: \"Bronze VIP\"", "VipClub/Icon: image VIP_BRONZE_BIG", "VipClub/TimeRemaining/TimerText: \"7D 2H\"");
        }

        /// <summary>
        /// With quiet off, the lobby keeps LobbyData's notifications and its due daily bonus, and
        /// the popups queue up.
        /// </summary>
        [Fact]
        public void BonusesAndNotificationsShowInTurnAndTheirCollectUpdatesTheDashboard()
        {
            EnterLobby(quiet: false);
            // Each Expect presses the button and waits 3, and the next Expect passes only if the
            // next popup is then showing. This chain fixes the order: bonus, level-up, order, VIP
            // upgrade, two vouchers, jackpot, record, voucher.
            Expect("BONUS", "COLLECT", "Title: \"Daily Bonus\"", "Content: \"1,000 Chips\"");
            // The check runs right after the daily bonus is collected, while the other popups are
            // still queued.
            Assert.Contains("LobbyScreen/MegaBonus/Day2: toggle on", Shown());
            Expect("LEVEL_UP", "COLLECT", "LevelId: \"5\"", "Bonus: \"5,000\"");
            Expect("ORDER", "COLLECT", "Title: \"Order Complete\"", "Content: \"100 Gold\"");
            Expect("VIP_UPGRADE", "OK", "Title: \"Bronze VIP\"");
            Expect("VOUCHER_REDEEM", "COLLECT", "Title: \"Promo Code Chips\"", "Content: \"5,000 chips\"");
            Expect("VOUCHER_REDEEM", "COLLECT", "Title: \"Item Refund\"", "Content: \"15 gold\"");
            Expect("JACKPOT_WINNER", "COLLECT", "JackpotName1: \"Lucky Aces\"", "Content: \"100,000 Chips\"");
            Expect("NEW_RECORD", "OK", "Content: \"Biggest Pot Won\"");
            Expect("VOUCHER_REDEEM", "COLLECT", "Title: \"Gift Card Chips\"", "Content: \"5,000 chips\"");
            // The collected daily bonus is checked through the BUI of the last GPB request.
            Assert.Equal(81, GameServer.LastRequest("OPD", "GPB").Params.GetInt("BUI"));
            // Eight notifications were collected after the bonus. Enumerable.Range(101, 8) gives
            // 101 to 108, and Assert.Equal compares the GPN requests' NUI values in that order.
            Assert.Equal(Enumerable.Range(101, 8), GameServer.Requests.Where(r => r.OpCode == "GPN").Select(r => r.Params.GetInt("NUI")));
            string lobby = Shown();
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"166,000\"", lobby);
            Assert.Contains("LobbyScreen/GameCurrency/TextValue: \"315\"", lobby);
            Assert.Contains("LobbyScreen/VipClub/Title: \"Bronze VIP\"", lobby);

            // a bonus that is due but holds nothing ends the bonuses all the same: the notifications follow
            Player.Program.Start();
            // Quiet mode has already removed DUN and moved the first bonus's BBD. This edit adds a
            // second bonus with zero BBU, BBC and BBS, and puts back one notification, whose NUI
            // is 220 (200 + type 20).
            EnterLobby(data =>
            {
                ((JArray)data["DUB"]).Add(JObject.Parse("{\"BUI\":85,\"BBD\":\"2025-06-01 00:00:00\",\"BSV\":\"2025-06-01 12:00:00\",\"BBI\":6,\"BBU\":0,\"BBC\":0,\"BBS\":0}"));
                data["DUN"] = new JArray(JObject.Parse(Notification(20, 5)));
            });
            // No bonus popup comes first; the level-up notification is the first popup shown.
            Expect("LEVEL_UP", "COLLECT", "LevelId: \"5\"");
        }

        [Fact]
        public void ShopListsProductsAndABuyComesBackUnpaidUnlessTheStorePasses()
        {
            // two VIP products at one price both list
            EnterLobby(data => ((JArray)data["DGP"]).Add(JObject.Parse("{\"PPI\":33,\"PPC\":3,\"PSI\":1,\"IID\":0,\"PMP\":0,\"PPV\":30,\"PVB\":0,\"PPP\":60.0,"
                + "\"PBC\":\"GOL\",\"PCO\":\"vip30days\",\"PPN\":\"VIP 30 Days\",\"PPT\":\"-\",\"PPD\":\"VIP for 30 days\",\"PTH\":\"-\",\"PMO\":\"\"}")));
            // The shop opens on the currency tab, which lists both gold products.
            Do("call LobbyScreen OnLobbyAction SHOP", "wait 1");
            Shows("SHOP_CURRENCY(Clone)/", "ProductName: \"500 Gold\"", "TotalValue: \"600\"", "Price: \"1.00\"", "ProductName: \"100 Gold\"", "TotalValue: \"100\"", "Price: \"1.00\"");
            // Setting the tab toggle's isOn switches the list the shop shows.
            Do("call SHOP/Tab1 set_isOn true");
            Shows("SHOP_CURRENCY(Clone)/", "ProductName: \"10K Chips\"", "Price: \"10\"");
            Do("call SHOP/Tab2 set_isOn true");
            // The VIP tab also lists the product added above (PPV 30, PPP 60), beside the 7-day
            // one at the same price.
            Shows("SHOP_VIP(Clone)/", "ProductName: \"VIP Club\"", "TotalValue: \"UNLIMITED\"", "Price: \"300\"", "TotalValue: \"7 DAYS\"", "Price: \"60\"",
                "TotalValue: \"30 DAYS\"");
            // Nothing has told the store to approve yet, so the pending order 72 ends in "Purchase
            // Failed" and no GFO is sent.
            Buy(72);
            // Buy picks the first gold product listed, whose id 11 goes out as PPI.
            Assert.Equal(11, GameServer.LastRequest("OPD", "GPO").Params.GetInt("PPI"));
            Assert.Contains("PopupWindowManager/ALERT/Title: \"Purchase Failed\"", Shown());
            Assert.Null(GameServer.LastRequest("OPD", "GFO"));
            // The alert must be dismissed before the next Buy can open the shop again.
            Do("call ALERT OnPopupAction OK");
            // ApproveNextPurchase must come before Buy(73). The approved purchase then sends GFO
            // with the pending order's id as OUI.
            StandInStore.ApproveNextPurchase();
            Buy(73);
            Assert.Equal(73, GameServer.LastRequest("OPD", "GFO").Params.GetInt("OUI"));
            // The GFO answer carries an order notification of type 26 for order 73, so its NUI is
            // 226.
            Do("server GFO {\"OPR\":5000,\"PPI\":11,\"DUN\":[" + Notification(26, 73) + "]}", "wait 3");
            Expect("ORDER", "COLLECT", "Content: \"100 Gold\"", "ProductValue: \"100\"");
            Assert.Contains("LobbyScreen/GameCurrency/TextValue: \"600\"", Shown());
        }

        [Fact]
        public void FreeChipsWaitForTheTimerThenPayAfterAVideoAndFreeGoldAsksGuestsToSignIn()
        {
            EnterLobby();
            // The free chips timer has not run out yet, so an alert gives the one minute that
            // remains.
            Do("call LobbyScreen OnLobbyAction FREEBIES", "call LobbyScreen OnLobbyAction FREE_CHIPS");
            Expect("ALERT", "OK", "Content: \"We have more Free Chips offer available soon. Please try again in <color=#FFFFFF>1M 0S</color>\"");
            // Waiting 65 seconds lets the minute pass, so the next press offers the video.
            Do("wait 65", "call LobbyScreen OnLobbyAction FREE_CHIPS");
            // Confirming the video leads straight to the bonus popup that the next Expect
            // collects.
            Expect("CONFIRM", "CONFIRM", "Content: \"Do you want to watch a short video to receive 500 chips for free?\"");
            Expect("BONUS", "COLLECT", "Title: \"Free Chips\"", "Content: \"500 Chips\"");
            Assert.Equal(82, GameServer.LastRequest("OPD", "GPB").Params.GetInt("BUI"));
            // The regex accepts either timer text, so the check does not depend on whether a
            // second ticked after the collect.
            Assert.Matches("LobbyScreen/FreeChipsBonus/TimeRemaining/TimerText: \"(59M 59S|1H 0M 0S)\"", Shown());
            // 50,000 chips from the lobby data plus the 500 free chips gives 50,500.
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"50,500\"", Shown());
            // A guest asking for free gold is asked to sign in; confirming it leads back to the
            // welcome screen.
            Do("call LobbyScreen OnLobbyAction FREE_GOLD");
            Expect("CONFIRM", "CONFIRM", "Title: \"Sign In Required\"");
            Do("wait 3");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<WelcomeScreen>());
        }

        [Fact]
        public void MegaChestPaysItsMultiplierAndTheTongJarBreaksIntoChips()
        {
            EnterLobby();
            Do("call LobbyScreen OnLobbyAction TREASURE_CHEST");
            Expect("CONFIRM", "CONFIRM", "Title: \"Mega Chest Bonus\"");
            // Clicking chest 3 and waiting 10 lets the chest open and the bonus be claimed through
            // GPB.
            Do("call ChestBonusScreen OnChestClick 3", "wait 10");
            Assert.Equal(84, GameServer.LastRequest("OPD", "GPB").Params.GetInt("BUI"));
            Expect("BONUS", "COLLECT", "Content: \"8,000 Chips\"", "MegaBonus: \"<color=#FFFFFF>x4</color> Mega Bonus\"");
            // 50,000 plus the chest's 8,000 gives 58,000.
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"58,000\"", Shown());
            // Pressing break first sends GSO for product 51; the jar breaks only after that answer
            // and BreakTongJar.
            Do("call LobbyScreen OnLobbyAction TONG_JAR", "wait 2", "call TongJarScreen OnBreakJarClick", "wait 1");
            Assert.Equal(51, GameServer.LastRequest("OPD", "GSO").Params.GetInt("PPI"));
            Do("server GSO {\"OPR\":5000,\"PPI\":51}", "wait 1", "call TongJarScreen BreakTongJar", "wait 6");
            Assert.Equal(51, GameServer.LastRequest("OPD", "GPO").Params.GetInt("PPI"));
            // The GPO answer carries an order notification of type 32 for product 51, so its NUI
            // is 232.
            Do("server GPO {\"OPR\":5000,\"PPI\":51,\"DUN\":[" + Notification(32, 51) + "]}", "wait 3");
            Expect("ORDER", "COLLECT", "Title: \"Tong Jar\"", "ProductValue: \"3,000 chips\"");
            // 58,000 plus the jar's 3,000 gives 61,000 chips.
            Shows("LobbyScreen/", "GameUnits/TextValue: \"61,000\"", "GameCurrency/TextValue: \"480\"");
            // Once the jar is broken, the lobby no longer shows its value.
            Assert.DoesNotContain("LobbyScreen/TongJar/Value", Shown());
        }

        [Fact]
        public void SpinAndWinShowsThePrizesAndPaysWhereTheWebServerStopsTheWheel()
        {
            EnterLobby();
            // The SpinWin block must be set before the wheel opens, because the screen reads it
            // from the web API's answer; the web answer also decides where the wheel stops.
            Api(",\"SpinWin\":{\"GameInfo\":\"1:2:1:2:1:2:1:2:1:2:1:2\",\"GameRes\":3,\"ShowAlt\":false,\"Result\":200}");
            Do("call LobbyScreen OnLobbyAction SPIN_WIN", "wait 3");
            Shows("SpinWheel/", "Slot 1: \"5K\"", "Slot 2: \"25\"");
            // Waiting 20 lets the wheel stop; the win is then claimed with a GUN request.
            Do("call SpinWinScreen OnSpinClick", "wait 20");
            Assert.NotNull(GameServer.LastRequest("OPD", "GUN"));
            // The details argument goes out as NDE, and it becomes the voucher popup's title
            // checked next.
            Do("server GUN {\"OPR\":5000,\"DUN\":[" + Notification(39, 1, "Spin 'n' Win") + "]}", "wait 2");
            Expect("VOUCHER_REDEEM", "COLLECT", "Title: \"Spin 'n' Win\"", "Content: \"5,000 chips\"");
            // 50,000 plus the 5,000 won gives 55,000.
            Assert.Contains("LobbyScreen/GameUnits/TextValue: \"55,000\"", Shown());
        }

        [Fact]
        public void RaffleShowsPrizeTicketsTimerAndWinnersAndAVideoEarnsATicket()
        {
            // The JSON is joined into one line so it fits in a single web step.
            string raffle = """
                {"RaffleGames":[{"RaffleId":1,"Name":"Daily Raffle","Prize":100000,"VipMultiplier":3,"Thumbnail":"1","RemainingSecs":3600,"MaxTotalEntry":5,"Units":"CHP"},
                {"RaffleId":2,"Name":"Weekly Raffle","Prize":500,"VipMultiplier":3,"Thumbnail":"1","RemainingSecs":86400,"MaxTotalEntry":5,"Units":"GOL"}],
                "RaffleWinners":[{"RaffleId":1,"WinnerId":7,"DateId":20250531,"Status":1,"AcctId":"5003","Name":"Maria","Prize":100000}],
                "RaffleUserEntries":[{"RaffleId":1,"Status":2}]}
                """.ReplaceLineEndings("");
            // The raffle answer is set before the lobby, so the raffle data is there when the
            // screen opens.
            Do("web simple-raffle/index.php " + raffle);
            EnterLobby(data => data["DUP"]["LLT"] = "EMAIL");
            Do("call LobbyScreen OnLobbyAction RIPA_RAFFLE", "wait 1");
            // The first tab shows the first raffle in RaffleGames.
            Shows("RaffleScreen/", "RaffleTitle1: \"Daily Raffle\"", "Prize: \"100,000\"", "Tickets: \"2\"");
            Assert.Contains("RAFFLE_PRIZE1(Clone)/PlayerAvatar/PlayerName: \"Maria\"", Shown());
            Assert.Contains("LobbyScreen/MegaRaffle/TimeRemaining/TimerText: \"1H 0M 0S\"", Shown());
            Do("call RaffleScreen/Tab1 set_isOn true");
            Assert.Contains("LobbyScreen/RaffleScreen/Prize: \"500\"", Shown());
            // A different answer is set for the ticket request; Tab0 brings back the first raffle
            // before the ticket is asked for.
            Do("web simple-raffle/index.php 20250601", "call RaffleScreen/Tab0 set_isOn true", "call RaffleScreen OnGetTicket");
            Expect("CONFIRM", "CONFIRM", "Title: \"Get Raffle Ticket\"");
            // The ri form field holds the raffle's RaffleId, 1 for the first tab's raffle.
            Assert.Equal("1", Player.Program.Web.Requests.Last(r => r.Form.ContainsKey("ri")).Form["ri"]);
            Shows("RaffleScreen/", "Tickets: \"3\"", "CollectTicketMultiplier: \"1 Raffle Ticket\"");

            // a winner's profile comes from the server; the raffle's timer (the screen sets it, doesn't start it) runs out:
            // the raffle screen closes and the raffle is loaded again
            Do("call RAFFLE_PRIZE1(Clone) OnPrizeWinnerAction VIEW_PROFILE", "wait 1");
            // FAI carries the winner's AcctId from RaffleWinners.
            Assert.Equal("5003", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
            // The raffle answer is set again before the timer is set to one second, so reloading
            // after the screen closes reads raffle data.
            Do("web simple-raffle/index.php " + raffle, "call RaffleTimer/TimeRemaining SetTimer 1 true", "wait 3");
            Assert.DoesNotContain("LobbyScreen/RaffleScreen/", Shown());
            // The reload is seen through the un field on the last raffle request.
            Assert.True(Player.Program.Web.Requests.Last(r => r.Path.EndsWith("simple-raffle/index.php")).Form.ContainsKey("un"));
        }

        [Fact]
        public void LeaderboardTabsListTheLeaguesAndProfilesComeFromTheServer()
        {
            // The returned lobby data is kept so the profile answer below can reuse the user's own
            // blocks.
            JObject data = EnterLobby();
            Do("call LobbyScreen OnLobbyAction LEADERBOARD", "wait 2");
            Shows("WORLD_BEST(Clone)/PlayerAvatar/", "PlayerName: \"Maria\"", "PlayerName: \"Juan\"");
            Do("call LeaderboardScreen/Tab1 set_isOn true");
            Shows("COUNTRY_BEST(Clone)/", "Details: \"50,000\"", "PlayerAvatar/PlayerName: \"Juan\"");
            Do("call LeaderboardScreen/Tab2 set_isOn true");
            Shows("BUDDY_BEST(Clone)/", "Details: \"70,000\"", "PlayerAvatar/PlayerName: \"Pedro\"");
            // A world list entry's profile asks GUD for its account, 5003; the lobby's own profile
            // asks for 5001.
            Do("call WORLD_BEST(Clone) OnLeaderboardAction VIEW_PROFILE", "wait 1");
            Assert.Equal("5003", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
            Do("call LobbyScreen OnLobbyAction VIEW_PROFILE", "wait 1");
            Assert.Equal("5001", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
            // The GUD answer is built from the lobby's DUP, DUA and DUI, so the profile shows the
            // signed-in user. Formatting.None keeps the JSON on one line for the step.
            Do("server GUD " + new JObject { ["OPR"] = 5000, ["DUP"] = data["DUP"], ["DUA"] = data["DUA"], ["DUI"] = data["DUI"] }.ToString(Formatting.None), "wait 2");
            Shows("PopupWindowManager/PROFILE/", "Chips: \"50,000\"", "Membership: \"Member\"");
            Assert.Contains("Best Winning Combo: </color>\nTongits + 1 Bonus Card", Shown());
            // Each entry starts with its page digit and a space. For "2 VIP Club", Substring(0, 1)
            // gives "2" for ShowPage, and Substring(2) gives the title "VIP Club".
            foreach (string page in new[] { "2 VIP Club", "3 VIP Benefits", "4 Achievements", "5 Items" })
            {
                Do("call PROFILE ShowPage " + page.Substring(0, 1));
                Assert.Contains("PopupWindowManager/PROFILE/Title: \"" + page.Substring(2) + "\"", Shown());
            }
            Assert.Contains("PROFILE_ITEM(Clone)", Shown());
        }

        [Fact]
        public void InboxReadsRepliesWithACooldownAndGiftsAreCollectedAndGivenBack()
        {
            EnterLobby();
            // Reading the first inbox message sends GMR with its id, 111, and clears the inbox
            // counter.
            Do("call LobbyScreen OnLobbyAction USER_INBOX", "wait 1", "call INBOX(Clone) OnInboxAction READ_MESSAGE", "wait 1");
            Assert.Equal(111, GameServer.LastRequest("OPD", "GMR").Params.GetInt("MUI"));
            Shows("LobbyScreen/", "InboxCounter/Counter: \"0\"", "UserInboxScreen/ReadMessageScreen/Message: \"Let's play a battle!\"");
            // The typed reply goes out as GSM's MCO.
            Do("call ReadMessageScreen OnReply", "type SendMessageScreen/MessageInput See you at the table!", "call SendMessageScreen OnSendMessage", "wait 1");
            Assert.Equal("See you at the table!", GameServer.LastRequest("OPD", "GSM").Params.GetUtfString("MCO"));
            // A second reply right after the first opens no input, because the reply cooldown is
            // still running.
            Do("call INBOX(Clone) OnInboxAction READ_MESSAGE", "call ReadMessageScreen OnReply");
            Assert.DoesNotContain("SendMessageScreen/MessageInput", Shown());
            Do("call UserInboxScreen GoToURL https://tongitswars.example/news");
            Assert.Contains("https://tongitswars.example/news", Application.OpenedUrls);
            Do("call LobbyScreen OnLobbyAction USER_BUDDIES", "wait 1", "call BuddiesScreen/Tab1 set_isOn true", "wait 1");
            Assert.Contains("GIFT(Clone)/GiftValue: \"100\"", Shown());
            // Giving a gift back marks gift message 112 as read and sends GSM with MRI 2.
            Do("call GIFT(Clone) OnGiftAction GIFT_BACK", "call SendGiftScreen OnSendGift", "wait 1");
            Assert.Equal(112, GameServer.LastRequest("OPD", "GMR").Params.GetInt("MUI"));
            Assert.Equal(2, GameServer.LastRequest("OPD", "GSM").Params.GetInt("MRI"));
            // Once the server accepts the gift, chips drop by the gift's 100: 50,000 − 100 =
            // 49,900.
            Do("server GSM {\"OPR\":5000,\"MMT\":2,\"MRI\":2}", "wait 3");
            // the lobby still shows the user's own name after a reply and a gift given back
            Shows("LobbyScreen/", "GameUnits/TextValue: \"49,900\"", "PlayerAvatar/PlayerName: \"Juan\"");
            // A guest who invites buddies is asked to log in with Facebook; CANCEL only closes the
            // popup.
            Do("call BuddiesScreen/Tab0 set_isOn true", "call BuddiesScreen OnBuddyAction INVITE_BUDDY");
            Expect("CONFIRM", "CANCEL", "Content: \"Please log in with Facebook to invite your friends.\"");
        }

        [Fact]
        public void SignedInWithFacebookBuddiesTakeProfileMessageAndGiftAndInvitesAndAShareGoThroughFacebook()
        {
            // Log lines are collected through Debug.OnLog. The finally block removes the handler
            // even when an assert fails, so it does not catch later lines.
            var log = new List<string>();
            Action<LogType, string> note = (type, text) => log.Add(text);
            Debug.OnLog += note;
            try
            {
                // With DUN removed but quiet off, only the due daily bonus pops up. The share
                // answer is set before SHARE is pressed on that popup.
                EnterLobby(data => { data.Remove("DUN"); data["DUP"]["LLT"] = "FACEBOOK"; data["DUP"]["FUN"] = "1001"; }, quiet: false, signIn: WelcomeTests.FacebookSignIn);
                Do("facebook share {\"postId\":\"1001_77\"}", "call BONUS OnPopupAction SHARE", "wait 3");
                Assert.Contains("AppFramework : Posted:1001_77", log);
            }
            finally
            {
                Debug.OnLog -= note;
            }

            // Marking buddy 5002 offline is what leaves the avatar glow inactive in the check
            // below.
            Do("server buddies 5002:off", "wait 1", "call LobbyScreen OnLobbyAction USER_BUDDIES", "wait 1");
            Shows("BUDDY(Clone)/", "Chips: \"70,000\"", "BuddyAvatar/PlayerName: \"Pedro\"");
            Assert.False(UnityEngine.Object.FindObjectOfType<BuddyEntry>().transform.Find("AvatarGlow").gameObject.activeSelf);
            Do("call BUDDY(Clone) OnBuddyAction VIEW_PROFILE", "wait 1");
            Assert.Equal("5002", GameServer.LastRequest("OPD", "GUD").Params.GetUtfString("FAI"));
            Do("call BUDDY(Clone) OnBuddyAction SEND_MESSAGE", "type SendMessageScreen/MessageInput Hi Pedro", "call SendMessageScreen OnSendMessage", "wait 1");
            // The exact JSON pins the message's fields: MMT 1, recipient 5002 in MSI, MRI 0 and
            // the typed text. The gift below sends MMT 2.
            Assert.Equal("{\"OPC\":\"GSM\",\"MMT\":1,\"MSI\":5002,\"MRI\":0,\"MCO\":\"Hi Pedro\"}", GameServer.LastRequest("OPD", "GSM").Params.ToJson());
            Do("call BUDDY(Clone) OnBuddyAction SEND_GIFT", "call SendGiftScreen OnSendGift", "wait 1");
            Assert.Equal(5002, GameServer.LastRequest("OPD", "GSM").Params.GetInt("MSI"));
            Assert.Equal(2, GameServer.LastRequest("OPD", "GSM").Params.GetInt("MMT"));

            // The Facebook request answer lists two ids. ADD_BUDDY and INVITE_BUDDY each send GSI
            // with both ids in DUV, so two identical arrays are expected.
            Do("facebook request {\"request\":\"42\",\"to\":[\"2002\",\"2003\"]}", "call BuddiesScreen OnBuddyAction ADD_BUDDY", "call BuddiesScreen OnBuddyAction INVITE_BUDDY", "wait 1");
            Assert.Equal(new[] { "[{\"FUN\":\"2002\"},{\"FUN\":\"2003\"}]", "[{\"FUN\":\"2002\"},{\"FUN\":\"2003\"}]" },
                GameServer.Requests.Where(r => r.OpCode == "GSI").Select(r => r.Params.GetSFSArray("DUV").ToJson()));
        }

        [Fact]
        public void TournamentShowsTheLeagueThenJoinsPaysAndPlaysATournamentTable()
        {
            EnterLobby();
            // EnterLobby's answer holds only the tasks, so the league lists must be added before
            // the tournament screen opens.
            Api(Leagues);
            Do("call LobbyScreen OnLobbyAction TOURNAMENT", "wait 3");
            Shows("LobbyScreen/TournamentScreen/", "Content: \"Season 2\"", "TimerLabel: \"Ends in:\"", "Buyin/Value: \"50\"");
            Shows("PRIZE_DETAIL(Clone)/", "Details: \"Php 1,000 Cash\"", "Details: \"25 Gold\"");
            Do("call TournamentScreen OnScreenAction JOIN", "wait 1");
            Assert.True(GameServer.LastRequest("OPD", "GPO").Params.GetBool("GP2"));
            Do("server GPO {\"OPR\":5000,\"PPI\":41}", "wait 2");
            // The lobby's 500 gold minus the buy-in of 50 gives 450.
            Assert.Contains("LobbyScreen/GameCurrency/TextValue: \"450\"", Shown());
            Assert.Contains("LEAGUE_RANK_INFO(Clone)/PlayerAvatar/PlayerName: \"Maria\"", Shown());
            // After paying, the popups follow in order: alert, then rules, then the battle list
            // for tournament games.
            Expect("ALERT", "OK", "Title: \"Get Ready To Fight!\"");
            Expect("INFO", "OK", "Title: \"Battle Game Rules\"");
            Assert.Contains("PopupWindowManager/SELECT_BATTLE/Title: \"Tournament\nGames\"", Shown());
            Do("call SELECT_BATTLE OnJoinTable 1", "wait 4");
            // Joining table 1 from the tournament list sends GJV with FEV 1.
            Assert.Equal(1, GameServer.LastRequest("OPG", "GJV").Params.GetInt("FEV"));
        }

        [Fact]
        public void TournamentPrizeIsClaimedAndItsGoldCollected()
        {
            EnterLobby();
            Api(Leagues);
            // Dropdown value 0 selects the first league, TournamentId 9, Season 1; that league
            // shows a claim button.
            Do("call LobbyScreen OnLobbyAction TOURNAMENT", "wait 3", "call DropSelectedLeague set_value 0", "wait 2");
            Assert.Contains("LobbyScreen/TournamentScreen/ClaimButton: button", Shown());
            // the claim is answered "200", the details the screen then fetches again get the league
            Do("call TournamentScreen OnClaimPrize", "web api/tw-op 200");
            Api(Leagues);
            Do("call TournamentScreen OnClaimPrizeClick", "wait 2");
            // The fetch again asks for tournament 9's details, so the screen stays on Season 1.
            Assert.Contains("\"op_code\":\"get-tournament-details\",\"op_data\":\"9\"", Player.Program.Web.Requests.Last().Body);
            Assert.Contains("LobbyScreen/TournamentScreen/Content: \"Season 1\"", Shown());
            // The claim sends tournament 9 and prize 2, the prize whose AcctId is the user's,
            // 5001.
            Assert.Contains("\"op_data\":\"9,2,CLAIM,\"", Player.Program.Web.Requests.Last(r => r.Body.Contains("set-tournament-prize")).Body);
            Do("server GUN {\"OPR\":5000,\"DUN\":[" + Notification(40, 2, "Tournament Prize") + "]}", "wait 2");
            Expect("VOUCHER_REDEEM", "COLLECT", "Title: \"Tournament Prize\"", "Content: \"25 gold\"");
            // 500 gold plus the 25 gold from the prize gives 525.
            Assert.Contains("LobbyScreen/GameCurrency/TextValue: \"525\"", Shown());
        }

        [Fact]
        public void TournamentBuyInNeedsTheGold()
        {
            // SGC is set to 10, below the buy-in of 50, so JOIN stops at the insufficient gold
            // popup and no GPO is sent.
            EnterLobby(data => data["DUP"]["SGC"] = 10);
            Api(Leagues);
            Do("call LobbyScreen OnLobbyAction TOURNAMENT", "wait 3", "call TournamentScreen OnScreenAction JOIN", "wait 1");
            Assert.Contains("PopupWindowManager/CONFIRM/Title: \"Insufficient Gold\"", Shown());
            Assert.Null(GameServer.LastRequest("OPD", "GPO"));
        }

        [Fact]
        public void PromoBannerCodesLinkAppReportAndSettings()
        {
            // The ad's image URL is built from BaseUrl, so the "web sale.png" step serves the
            // image the splash loads.
            Do("web api/fl-op {\"StaticAds\":[{\"AdsId\":\"7\",\"ImageUrl\":\"" + Player.Program.Web.BaseUrl + "sale.png\",\"TargetUrl\":\"https://tongitswars.example/sale\"}]}",
                "web sale.png PNG");
            EnterLobby();
            Do("call PROMO_SPLASH(Clone) OnImageClick", "wait 1");
            Assert.Contains("https://tongitswars.example/sale", Application.OpenedUrls);
            // REDEEM with an empty code sends no GPV.
            Do("call LobbyScreen OnLobbyAction PROMO_CODE", "call VOUCHER_INPUT OnPopupAction REDEEM", "wait 1");
            Assert.Null(GameServer.LastRequest("OPD", "GPV"));
            Do("call LobbyScreen OnLobbyAction PROMO_CODE", "type VOUCHER_INPUT/codeInput SUMMER25", "call VOUCHER_INPUT OnPopupAction REDEEM", "wait 1");
            Assert.Equal("SUMMER25", GameServer.LastRequest("OPD", "GPV").Params.GetUtfString("VPC"));
            // The voucher notification is type 28, so its NUI is 228.
            Do("server GPV {\"OPR\":5000,\"DUN\":[" + Notification(28, 1) + "]}", "wait 2");
            Expect("VOUCHER_REDEEM", "COLLECT", "Content: \"5,000 chips\"");
            // An answer other than 5000 for the gift code ends in the invalid code alert.
            Do("call LobbyScreen OnLobbyAction GIFT_CODE", "type VOUCHER_INPUT/codeInput WRONG", "call VOUCHER_INPUT OnPopupAction REDEEM", "wait 1",
                "server GPV {\"OPR\":5305}", "wait 1");
            Expect("ALERT", "OK", "Title: \"Invalid Code\"");
            // One linkable app (AppId 3) is added to the web API's answer before the link screen
            // opens.
            Api(",\"AppLinks\":[{\"AppId\":\"3\",\"AppName\":\"Coins.ph\",\"Category\":\"1\",\"Description\":\"Get prizes in your wallet\"}]");
            Do("call LobbyScreen OnLobbyAction LINK_APP", "wait 1", "call APP_LINK(Clone) OnAppLinkAction LINK", "type LINK_APP/ExternalId juan@coins.example",
                "call LINK_APP OnLinkClick", "wait 1", "call LINK_APP OnPopupAction EXIT");
            // The link body holds the app id, a comma, and the external id typed.
            Assert.Contains("3,juan@coins.example", Player.Program.Web.Requests.Last(r => r.Body.Contains("set-app-link")).Body);
            Do("call LobbyScreen OnLobbyAction SUPPORT", "type SEND_REPORT/Subject Chips", "type SEND_REPORT/Description Missing chips", "call SEND_REPORT OnPopupAction SEND", "wait 1");
            // The report goes to the web debug log as "Subject=..., Details=..." in the contents
            // field.
            Assert.Contains("Subject=Chips, Details=Missing chips", Player.Program.Web.Requests.Last(r => r.Path.EndsWith("web-debug/index.php")).Form["contents"]);
            Do("call LobbyScreen OnLobbyAction APP_SETTINGS", "wait 1");
            Expect("APP_SETTINGS", "OK", "Title: \"Settings\"");
        }

        [Fact]
        public void SelectGameCreatesABasicGameContinuesTheSavedOneOrGoesOffline()
        {
            EnterLobby();
            Do("call LobbyScreen OnLobbyAction SELECT_SINGLEPLAYER", "wait 1");
            // The select game popup shows the saved game from the lobby data.
            Shows("SELECT_GAME/", "P2Name: \"Adolfo\"", "BetChipValue: \"200\"", "RoundsPlayed: \"2\"");
            Do("call SELECT_GAME OnPopupAction CREATE", "wait 1", "call CreateGameScreen OnCreateClick", "wait 3");
            Assert.NotNull(GameServer.LastRequest("OPG", "GCG"));
            // CONTINUE loads the saved game, sending GLG with its GGS, 22.
            Do("call LobbyScreen OnLobbyAction SELECT_SINGLEPLAYER", "call SELECT_GAME OnPopupAction CONTINUE", "wait 3");
            Assert.Equal(22, GameServer.LastRequest("OPG", "GLG").Params.GetInt("GGS"));
            // Confirming offline mode goes back to the welcome screen, whose play offline button
            // is checked after the wait.
            Do("call LobbyScreen OnLobbyAction SELECT_SINGLEPLAYER", "call SELECT_GAME OnPopupAction OFFLINE");
            Expect("CONFIRM", "CONFIRM", "Title: \"Offline Mode\"");
            Do("wait 5");
            Assert.Contains("WelcomeScreen/PlayOfflineButton: button", Shown());
        }

        [Fact]
        public void SelectBattleKeepsCreateAndFriendsForVipsAndJoinsATableByAnUnlockedBet()
        {
            EnterLobby();
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1");
            // The first opening shows the battle rules before the battle list.
            Expect("INFO", "OK", "Title: \"Battle Game Rules\"");
            Do("call SELECT_BATTLE OnPopupAction CREATE", "wait 1");
            // CREATE and FRIENDS are for VIPs, and this lobby's user is not one.
            Expect("ALERT", "OK", "Title: \"VIP Only\"");
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1", "call SELECT_BATTLE OnPopupAction FRIENDS", "wait 1");
            Expect("ALERT", "OK", "Title: \"VIP Only\"");
            // Bet 2 is still locked, so no GJV is sent.
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1", "call SELECT_BATTLE OnJoinTable 2");
            Expect("ALERT", "OK", "Title: \"Chip Is Locked\"");
            Assert.Null(GameServer.LastRequest("OPG", "GJV"));
            Do("call SELECT_BATTLE OnJoinTable 1", "wait 3");
            // The unlocked bet 1 joins through GJV, whose GBR is 102.
            Assert.Equal(102, GameServer.LastRequest("OPG", "GJV").Params.GetInt("GBR"));
            Assert.Contains("TransitionManager/LOADER/LoaderText: \"Joining the battle...\"", Shown());
        }

        [Fact]
        public void BattlesNeedTheBattleLevel()
        {
            // SEL is set to 2, below the level 3 the alert names, so battles stay closed and no
            // GJV is sent.
            EnterLobby(data => data["DUP"]["SEL"] = 2);
            Do("call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1");
            Expect("ALERT", "OK", "Title: \"Level Up More\"", "Content: \"Sorry, you are not qualified to play this type of game yet. Please level up more by "
                + "playing <color=#FFFFFF>Basic Games</color>. This game will unlock at Level <color=#FFFFFF>3</color>\"");
            Assert.Null(GameServer.LastRequest("OPG", "GJV"));
        }

        [Fact]
        public void PushMessageShowsWhenTheLobbyOpensOrInItAndOkRunsItsAction()
        {
            // a message that arrives before the lobby is shown when the lobby opens; OK opens the lobby action it names
            EnterLobby(data => Do("firebase push {\"data\":{\"Title\":\"Gold Sale\",\"Contents\":\"Gold is on sale today!\",\"OkPrompt\":\"Shop\","
                + "\"CancelPrompt\":\"Later\",\"Action\":\"LOBBY_ACTION\",\"Target\":\"SHOP\"}}"));
            Expect("PUSH_MESSAGE", "CONFIRM", "Title: \"Gold Sale\"", "Content: \"Gold is on sale today!\"", "ButtonCaption1: \"Shop\"", "ButtonCaption2: \"Later\"");
            // Confirming runs the named lobby action SHOP, whose gold products are then listed.
            Assert.Contains("SHOP_CURRENCY(Clone)/ProductName: \"100 Gold\"", Shown());
            Do("call SHOP OnPopupAction EXIT", "wait 1");
            // in the lobby: the notification's title and body; OK opens its link, cancel does nothing
            string news = "{\"notification\":{\"title\":\"News\",\"body\":\"Read the news\"},\"data\":{\"OkPrompt\":\"Read\",\"CancelPrompt\":\"Close\","
                + "\"Action\":\"EXTERNAL_LINK\",\"Target\":\"https://tongitswars.example/news\"}}";
            // Inside the lobby, the title and body come from the notification part; the buttons
            // and action come from data.
            Do("firebase push " + news, "wait 1");
            Expect("PUSH_MESSAGE", "CANCEL", "Title: \"News\"", "Content: \"Read the news\"");
            Assert.Empty(Application.OpenedUrls);
            Do("firebase push " + news, "wait 1");
            Expect("PUSH_MESSAGE", "CONFIRM", "Title: \"News\"");
            // Assert.Equal with a one-item array checks that the confirm opened exactly one URL.
            Assert.Equal(new[] { "https://tongitswars.example/news" }, Application.OpenedUrls);
            // the web API lists no consent to ask for: the lobby goes on to a message that came before it
            Player.Program.Start();
            // The tasks argument replaces Tasks in EnterLobby's first Api call, so the consent
            // task is not listed.
            EnterLobby(data => Do("firebase push " + news), tasks: """
                "GameTasks":[{"TaskId":"1","TaskCode":"TUTORIAL"},{"TaskId":"3","TaskCode":"PROFILE_DATA"}],"UserTasks":[{"TaskId":"1","TierStatus":"1"},{"TaskId":"3","TierStatus":"1"}]
                """);
            Expect("PUSH_MESSAGE", "CANCEL", "Title: \"News\"");
        }

        [Fact]
        public void LinksThatOpenTheAppRedeemATopupAPromoCodeAndLinkTheGameTopupAndAreLogged()
        {
            // a top-up redeem link: the order is validated and fulfilled on the web API, then the pending top-up shows
            Do("web api/gt-fulfill-order {\"Result\":\"OK\",\"SKU\":\"GT50\",\"Quantity\":\"1\"}");
            EnterLobby(data =>
            {
                // Inside change, the link arrives before GLD. DUN is replaced by the top-up
                // notification, type 41, NUI 241.
                Do(Link("GTREDEEM-TD77-1"));
                data["DUN"] = new JArray(JObject.Parse(Notification(41, 1)));
            });
            // The order goes through two calls, VERIFY then CONFIRM, in that order.
            Assert.Equal(new[] { "VERIFY", "CONFIRM" }, WebRequests("gt-fulfill-order").Select(body => (string)body["cmd"]));
            // The param splits as OPCODE-REF-DATA, so "GTREDEEM-TD77-1" sends ref_id TD77.
            Assert.Equal("TD77", (string)WebRequests("gt-fulfill-order").Last()["ref_id"]);
            // a promo code link, while the top-up shows: redeemed as the promo code is, once the top-up is collected
            Do(Link("PCODE-SUMMER25-1"));
            Expect("SPECIAL_PRIZE", "COLLECT", "Title: \"Promo Chips\"", "Content: \"5,000 chips\"");
            Assert.Equal("SUMMER25", GameServer.LastRequest("OPD", "GPV").Params.GetUtfString("VPC"));
            // a game top-up link: validated, confirmed and linked, then the deals
            Do(Link("GTLINK-L55-1"), "web api/gt-link-app {\"MobileNum\":\"09171234567\"}",
                "web api/gt-link-app {\"MobileNum\":\"09171234567\",\"DeepLink\":\"https://topup.example/deals\"}");
            // The GPV answer redeems the promo code from the earlier link.
            Do("server GPV {\"OPR\":5000,\"DUN\":[" + Notification(28, 1) + "]}", "wait 2");
            Expect("VOUCHER_REDEEM", "COLLECT", "Content: \"5,000 chips\"");
            Expect("PUSH_MESSAGE", "CONFIRM", "Content: \"Do you want to link your Tongits Wars account to mobile number: 09171234567 via Game Topup?\"");
            Expect("PUSH_MESSAGE", "CONFIRM", "Content: \"Hooray! You have successfully linked");
            // The link goes through two calls, LINK then CONFIRM.
            Assert.Equal(new[] { "LINK", "CONFIRM" }, WebRequests("gt-link-app").Select(body => (string)body["cmd"]));
            Assert.Contains("https://topup.example/deals", Application.OpenedUrls);
            // Each link writes one FIREBASE log line with the param's three parts and the account
            // 5001, in the order the links arrived.
            Assert.Equal(new[] { "GAME TOPUP | OpCode=GTREDEEM, OpRef=TD77, OpData=1, AcctId=5001", "PROMO CODE | OpCode=PCODE, OpRef=SUMMER25, OpData=1, AcctId=5001",
                "GAME TOPUP | OpCode=GTLINK, OpRef=L55, OpData=1, AcctId=5001" }, FirebaseLog());
            // a link the code does not know opens the app
            Player.Program.Start();
            // SHARE is an op code the links don't handle, so it is logged as invalid.
            EnterLobby(data => Do(Link("SHARE-9-1")));
            Assert.Equal(new[] { "INVALID DYNAMIC LINK | OpCode=SHARE, OpRef=9, OpData=1, AcctId=5001" }, FirebaseLog());
            // a top-up link the web API answers with an error
            var logs = new System.Collections.Generic.List<string>();
            Action<LogType, string> onLog = (type, message) => logs.Add(message);
            UnityEngine.Debug.OnLog += onLog;
            try
            {
                Player.Program.Start();
                // The error answer is set before the restart's lobby is entered, so the link's
                // validation gets it.
                Do("web api/gt-link-app {\"Result\":\"\",\"Error\":\"error: 500\"}");
                EnterLobby(data => Do(Link("GTLINK-L56-1")));
            }
            finally
            {
                UnityEngine.Debug.OnLog -= onLog;
            }
            // The error is logged and no link prompt is shown, yet the link itself is still
            // logged.
            Assert.Contains(logs, line => line.EndsWith("VALIDATE LINK ERROR : SERVICE_UNAVAILABLE"));
            Assert.DoesNotContain("PUSH_MESSAGE", Shown());
            Assert.Equal(new[] { "GAME TOPUP | OpCode=GTLINK, OpRef=L56, OpData=1, AcctId=5001" }, FirebaseLog());
        }

        #region Helpers

        /// <summary>
        /// Signs in as a guest (or by the sign-in given) and answers the lobby data. Quiet: without notifications and with
        /// the daily bonus not due (the other bonuses show no popup).
        /// </summary>
        private JObject EnterLobby(Action<JObject> change = null, bool quiet = true, string[] signIn = null, string tasks = Tasks)
        {
            // The task answer must be set before the sign-in steps run.
            Api(tasks: tasks);
            // The load balancer answer gives one status and three addresses; the geolocator
            // answers a country code; waiting 5 lets both be read.
            Do("web web-tools/loadbalancer.php SERVER_UP,127.0.0.1,127.0.0.1,127.0.0.1", "web web-tools/geolocator.php PH", "wait 5");
            // When signIn is given, its steps replace all three default guest steps, including the
            // wait.
            Do(signIn ?? new[] { "call WelcomeScreen OnButtonAction PLAY_GUEST", "call CONFIRM OnPopupAction CONFIRM", "wait 3" });
            // LobbyData.Json is parsed again on each call, so edits made in one call do not carry
            // into the next lobby.
            JObject data = JObject.Parse(LobbyData.Json);
            // Quiet mode removes the notifications and moves the first bonus's BBD later, so that
            // bonus is not due and shows no popup.
            if (quiet)
            {
                data.Remove("DUN");
                data["DUB"][0]["BBD"] = "2025-06-09 00:00:00";
            }
            // change runs after the quiet edits, so it can put notifications back or run steps
            // that must come before the GLD answer.
            change?.Invoke(data);
            // Formatting.None keeps the whole lobby JSON on one line within the step.
            Do("server GLD " + data.ToString(Formatting.None), "wait 8");
            // The edited object is returned so a test can reuse its blocks in later answers.
            return data;
        }

        /// <summary>The app is opened through a link: "?param=OPCODE-REF-DATA".</summary>
        private static string Link(string param)
        {
            // For example, Link("PCODE-SUMMER25-1") gives a "firebase link" step whose param is
            // "PCODE-SUMMER25-1".
            return "firebase link https://tongitswars.page.link/open?param=" + param;
        }

        /// <summary>What the game logged to the web debug log's FIREBASE channel.</summary>
        private static string[] FirebaseLog()
        {
            // The order in which the requests were recorded is kept, so tests can compare the
            // lines in order.
            return Player.Program.Web.Requests.Where(r => r.Path.EndsWith("web-debug/index.php") && r.Form["channel"] == "FIREBASE").Select(r => r.Form["contents"]).ToArray();
        }

        /// <summary>The bodies the client posted to the web API's operation.</summary>
        private static JObject[] WebRequests(string operation)
        {
            // Each body is parsed as a JSON object, so a body that is not one makes JObject.Parse
            // throw.
            return Player.Program.Web.Requests.Where(r => r.Path.EndsWith("api/" + operation)).Select(r => JObject.Parse(r.Body)).ToArray();
        }

        /// <summary>What the web API answers every request: the game tasks and more.</summary>
        private void Api(string more = "", string tasks = Tasks)
        {
            // ReplaceLineEndings("") joins the raw literals' lines into one. The text in more must
            // start with a comma, as Leagues does, to follow the tasks inside the braces.
            Do("web api/tw-op {" + (tasks + more).ReplaceLineEndings("") + "}");
        }

        /// <summary>The popup shows the lines; then its button is pressed.</summary>
        private void Expect(string popup, string action, params string[] lines)
        {
            // The screen text is read once, so every line is checked against the popup as it first
            // showed.
            string shown = Shown();
            foreach (string line in lines)
            {
                Assert.Contains("PopupWindowManager/" + popup + "/" + line, shown);
            }
            // The button press and the 3-second wait let the next popup show before the next
            // check.
            Do("call " + popup + " OnPopupAction " + action, "wait 3");
        }

        /// <summary>The screen shows each line under the path part.</summary>
        private void Shows(string under, params string[] lines)
        {
            // The screen text is read once, and each line must appear under the prefix given.
            string shown = Shown();
            foreach (string line in lines)
            {
                Assert.Contains(under + line, shown);
            }
        }

        /// <summary>
        /// Builds one notification for DUN: NUI is 200 + type (type 26 gives 226), NGI is the type,
        /// NRI the reference and NDE the details.
        /// </summary>
        private static string Notification(int type, int reference, string details = "")
        {
            return new JObject { ["NUI"] = 200 + type, ["NNC"] = 10, ["NGI"] = type, ["NRI"] = reference, ["NEI"] = "", ["NDE"] = details,
                ["NND"] = "2025-06-01 12:10:00" }.ToString(Formatting.None);
        }

        /// <summary>Buys the first gold product listed (100 Gold); the server takes the order as the pending order given.</summary>
        private void Buy(int orderId)
        {
            // The GPO answer gives product 11 and one PENDING order whose OUI is orderId; whether
            // it is then paid depends on the store.
            Do("call LobbyScreen OnLobbyAction SHOP", "wait 1", "call SHOP_CURRENCY(Clone) OnProductAction BUY", "call SHOP OnPopupAction ORDER_PRODUCT", "wait 1",
                "server GPO {\"OPR\":5000,\"PPI\":11,\"DUO\":[{\"OUI\":" + orderId + ",\"OPI\":11,\"OOD\":\"2025-06-01 12:01:00\",\"ODD\":\"1970-01-01 00:00:00\","
                + "\"ORD\":\"1970-01-01 00:00:00\",\"OPD\":\"1970-01-01 00:00:00\",\"OEI\":\"\",\"OOS\":\"PENDING\"}]}", "wait 2");
        }

        #endregion
    }
}
