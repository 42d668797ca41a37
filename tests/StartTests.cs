/*
 * Drives one offline session through player commands. It waits for the welcome screen, then enters
 * the offline lobby with the tutorial skipped. It creates a practice table and checks its name,
 * deck size, P1's chips and the dealt faces. Finally it leaves through the confirm popup and shows
 * the lobby can be reached again. Screens are checked through the text Shown prints and by finding
 * their components.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The start: the program as the player starts it.</summary>
    public class StartTests : Session
    {
        [Fact]
        public void ReachesTheWelcomeScreenTheOfflineLobbyAndADealtPracticeTable()
        {
            Do("wait 10");
            string welcome = Shown();
            Assert.Contains("WelcomeScreen/AppVersion: \"v2.0.5\"", welcome);
            Assert.Contains("WelcomeScreen/PlayOfflineButton", welcome);

            // A tutorial id of 0, the value a finished tutorial leaves, makes PLAY_OFFLINE open
            // the lobby instead of the tutorial's table.
            PlayerPrefs.SetInt("TW-TutorialId", 0);
            Do("call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8");
            Assert.NotNull(Object.FindObjectOfType<LobbyScreen>());

            Do("call LobbyScreen OnLobbyAction GO_OFFLINE", "call CreateGameScreen OnCreateClick", "wait 8");
            string table = Shown();
            Assert.Contains("GameScreen/TableController/TableName: \"Practice Table\"", table);
            Assert.Contains("GameScreen/TableController/DeckCount: \"15\"", table);
            Assert.Contains("P1HandPanel/Chips/TextValue: \"9,900\"", table);
            // During play only P1's thirteen cards show a face, so this count equals the hand
            // size.
            Assert.Equal(13, Count(table, "/CardFace: image"));

            // Leaving needs the confirm popup and ends on the welcome screen, so PLAY_OFFLINE is
            // pressed again to see that the lobby reopens and the table is gone.
            Do("call TableController OnTableAction LOBBY", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 6",
                "call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8");
            Assert.NotNull(Object.FindObjectOfType<LobbyScreen>());
            Assert.Null(Object.FindObjectOfType<GameScreen>());
        }

        private static int Count(string text, string part)
        {
            // Removing every match shortens the text by matches × part length: a 100-character
            // text with three 14-character matches shrinks to 58, and (100 − 58) / 14 = 3.
            return (text.Length - text.Replace(part, string.Empty).Length) / part.Length;
        }
    }
}
