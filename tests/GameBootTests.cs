// The game scene's first screens: boot with and without the server, settings, help, localisation.
using Host;
using UnityEngine;
using Xunit;
using static Tests.Fresh;
using S = ScreenManager.eScreens;

namespace Tests
{
    /// <summary>
    /// Boots scene 0 through Fresh.Start and checks what the game does on its first screens. Boot
    /// with the server on opens the main menu with the shop initialised and the server's tuning
    /// values; with it off, the menu still opens with local values and a not-connected message.
    /// Other tests check that the sound setting is saved to a folder and read on the next boot,
    /// that back closes the innermost settings page first, and that text lookup falls back.
    /// </summary>
    public class GameBootTests
    {
        [Fact]
        public void BootSignsInAndOpensTheMainMenuWithTheServersTuning()
        {
            Player p = Start();
            Assert.True(Shown(S.ES_MAIN_MENU) && Shown(S.ES_COINS));
            Assert.False(Shown(S.ES_SETTINGS) || Shown(S.ES_PLAYER_SELECT));
            Assert.True(IAPManager.instance.isInitialized);
            // The video reward and the coin pack size come from the server's title data; offline
            // the reward stays at 500.
            Assert.Equal(150, Settings.sInst.videoCoinReward);
            Assert.Equal(1000, SetupManager.sInst.coinPacks[0].coinsAwarded);
            Assert.Contains("coins: 0", p.Describe());
        }

        [Fact]
        public void BootWithTheServerOfflineStillOpensTheMenuAndSaysNotConnected()
        {
            Player p = Start(online: false);
            // The not-connected message appears only after two frames.
            p.Frames(2);
            Assert.True(Shown(S.ES_MAIN_MENU));
            Assert.False(IAPManager.instance.isInitialized);
            Assert.Equal("Not connected to the game server.", Message());
            Assert.Equal(500, Settings.sInst.videoCoinReward);
        }

        [Fact]
        public void SoundToggleMutesAndIsKeptAfterBackAndARestart()
        {
            // Both boots use the same folder, so the second Start reads the sound setting the
            // first one saved.
            string folder = Folder();
            Player p = Start(folder: folder);
            p.Click("BtnSettings");
            Assert.True(Shown(S.ES_SETTINGS) && Shown(S.ES_BACK_SET));
            Assert.True(p.Find("SoundTick").activeSelf);
            p.Click("BtnSound");
            Assert.False(p.Find("SoundTick").activeSelf);
            // A soundMode of 0 means muted, so the music stops.
            Assert.Equal(0, SoundManager.soundMode);
            Assert.Contains("music: none", p.Describe());
            p.Click("BtnBack");
            // While muted the back button plays no sound.
            Assert.False(SoundManager.sInst.audioSet["UI_BACK"].isPlaying);
            Assert.False(Shown(S.ES_SETTINGS));
            Assert.Equal(S.ES_MAIN_MENU, ScreenManager.sInst.currentScreen);

            p = Start(folder: folder);
            // The muted setting survives the restart.
            Assert.False(AimGameManager.sInst.soundActive);
            p.Click("BtnSettings");
            Assert.False(SoundManager.sInst.audioSet["UI_TICK"].isPlaying);
            p.Click("BtnSound");
            Assert.Contains("music: LL_Menu_Music", p.Describe());
            // Unmuting restarts the menu music and plays the tick sound.
            Assert.True(SoundManager.sInst.audioSet["UI_TICK"].isPlaying);

            AudioSource back = SoundManager.sInst.audioSet["UI_BACK"];
            // The name differs in case from the key "UI_BACK", yet it reaches that same source.
            SoundManager.sInst.PlaySoundDelayed("UI_back", 1f);
            p.Seconds(0.5f);
            // Half-way through the one-second delay the source already counts as playing, but its
            // time is still 0.
            Assert.True(back.isPlaying && back.time == 0);
        }

        [Fact]
        public void BackClosesTheInnermostSettingsPageFirst()
        {
            Player p = Start();
            p.Click("BtnSettings");
            p.Click("BtnPrivacy");
            // The privacy page hides the settings frame, and back brings the frame back.
            Assert.True(Shown(S.ES_PRIVACYPOLICY) && !p.Find("SettingsFrame").activeSelf);
            p.Click("BtnBack");
            Assert.False(Shown(S.ES_PRIVACYPOLICY));
            Assert.True(Shown(S.ES_SETTINGS) && p.Find("SettingsFrame").activeSelf);

            p.Click("BtnHelp");
            Assert.True(Shown(S.ES_HELP) && !Shown(S.ES_SETTINGS) && Shown(S.ES_BACK_SET) && !Shown(S.ES_SELECT_SET));
            p.Click("HelpNext");
            // Each help page change waits a second for the page to snap.
            p.Seconds(1);
            Assert.Equal(1, AimGameManager.sInst.helpSelector.CurrentScreen());
            p.Click("HelpNext");
            p.Seconds(1);
            p.Click("HelpPrev");
            p.Seconds(1);
            // Next, next and then prev leave the help selector on page 1.
            Assert.Equal(1, AimGameManager.sInst.helpSelector.CurrentScreen());
            p.Click("BtnBack");
            Assert.True(Shown(S.ES_SETTINGS) && !Shown(S.ES_HELP));
            p.Click("BtnBack");
            Assert.True(Shown(S.ES_MAIN_MENU) && !Shown(S.ES_SETTINGS) && !Shown(S.ES_BACK_SET));
        }

        [Fact]
        public void TextsShowTheTablesEnglishAndAnUnknownLanguageFallsBack()
        {
            // French is not in the table, so the texts come out in English; the language is reset
            // in finally so later tests boot in English.
            Application.systemLanguage = SystemLanguage.French;
            try
            {
                Player p = Start();
                p.Click("BtnSettings");
                Assert.Contains("Settings | Sound", p.Describe());
                Assert.Equal("Player 1 wins!", Localization.GetText("#FINAL_RESULTS_P1_WINS"));
                // An unknown key is returned unchanged.
                Assert.Equal("no key", Localization.GetText("no key"));
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
            }
        }
    }
}
