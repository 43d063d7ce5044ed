/*
 * xUnit facts that drive the screens by tapping named buttons through Play and check where the
 * controller ends up, what Time.timeScale is, what PlayerPrefs keep and what the printed log
 * records. They cover the menu, store, pause, daily promotion, game over, pinball, remove-ads
 * screen, title animation and language texts. Calling Start again inside a fact and rechecking
 * shows which settings and which day's promotion survive a new launch.
 */
using System.Linq;
using Telretor;
using Telretor.Application;
using Telretor.Application.UI.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreenTests : World
    {
        [Fact]
        public void MenuOpensTheStoreAndStartsAFreshRound()
        {
            Seen();
            // Tapping store opens the store screen; back then play starts a round with the two
            // opening rows and a score of 0.
            Play("wait 1", "tap button.store", "wait 1");
            Assert.Equal(Controller.State.STORE, controller.state);
            Assert.True(controller.screens.store.states.create);

            Play("tap store.back", "wait 1", "tap button.play", "wait 2");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.True(controller.screens.game.states.create);
            Assert.NotEmpty(Shapes());
            Assert.Equal(2, controller.generator.Index);
            Assert.Equal(0, controller.counter.values.score.current);
        }

        [Fact]
        public void MenuSoundIsKeptAndRateMoreServicesOpenTheirPages()
        {
            Seen();
            // Turning sound off also switches the menu button to its disabled sprite.
            Play("wait 1", "tap button.sound");
            Assert.Equal(Sound.State.DISABLED, Sound.state);
            Assert.Equal(controller.screens.menu.spriteButtonSoundDisabled, controller.screens.menu.buttonSound.GetComponent<UnityEngine.UI.Image>().sprite);

            // Rate opens the app's market details page, more opens the publisher search, and
            // services signs in and shows the leaderboard, each seen in the printed log.
            Play("tap button.rate", "tap button.more", "tap button.services");
            Assert.Contains("OpenURL market://details?id=" + UnityEngine.Application.identifier, printed.ToString());
            Assert.Contains("OpenURL market://search?q=pub:" + UnityEngine.Application.companyName, printed.ToString());
            Assert.True(Social.localUser.authenticated);
            Assert.Contains("Leaderboard", printed.ToString());

            // After a restart the sound stays disabled with the matching sprite, so the choice is
            // stored.
            Start();
            Play("wait 1");
            Assert.Equal(Sound.State.DISABLED, Sound.state);
            Assert.Equal(controller.screens.menu.spriteButtonSoundDisabled, controller.screens.menu.buttonSound.GetComponent<UnityEngine.UI.Image>().sprite);
        }

        [Fact]
        public void PauseStopsTimeThroughFreeCoinsAndTheStoreUntilContinue()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 0.2", "tap button.pause", "wait 0.5");
            // While paused, the board's y does not change over a full second.
            float board = controller.environment.GetPositionY();
            Play("wait 1");
            Assert.Equal(board, controller.environment.GetPositionY());

            // After continuing, a shot at x 300 is paused in flight with time stopped and the ball
            // below its start height.
            Play("tap pause.continue", "wait 1.5", "press 300", "release", "wait 0.3", "tap button.pause", "wait 0.5");
            Assert.Equal(Controller.State.PAUSE, controller.state);
            Assert.Equal(0f, Time.timeScale);
            float y = controller.elements.ball.Element().transform.position.y;
            Assert.True(y < controller.startPositionY);
            // Free coins pays 50, taking 150 to 200, and shop opens the store on top of the pause.
            Play("tap pause.free", "tap pause.shop", "wait 0.5");
            Assert.Equal(200, controller.counter.values.currency);
            Assert.True(controller.screens.store.states.create);

            // Leaving the store returns to PAUSE, not to the game: time stays at 0 and the ball
            // has not moved.
            Play("tap store.back", "wait 1");
            Assert.False(controller.screens.store.states.create);
            Assert.Equal(Controller.State.PAUSE, controller.state);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(y, controller.elements.ball.Element().transform.position.y);

            // Only continue resumes GAME with time at 1, and the ball moves again.
            Play("tap pause.continue", "wait 0.5");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual(y, controller.elements.ball.Element().transform.position.y);
        }

        [Fact]
        public void PauseRestartsTheRoundOrGoesToTheMenu()
        {
            // A stored round with a value-50 circle and a score of 10 is loaded; restart must
            // discard both and generate new shapes.
            Saved(1, "circle 400 300 50");
            PlayerPrefs.SetInt("save.score", 10);
            Play("wait 1", "tap button.play", "wait 1", "tap button.pause", "wait 0.5", "tap pause.restart", "wait 2");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.Equal(0, controller.counter.values.score.current);
            Assert.DoesNotContain(Shapes(), s => s.value == 50);
            Assert.NotEmpty(Shapes());

            // Menu from pause closes the game screen and opens the menu.
            Play("tap button.pause", "wait 0.5", "tap pause.menu", "wait 1");
            Assert.Equal(Controller.State.MENU, controller.state);
            Assert.True(controller.screens.menu.states.create);
            Assert.False(controller.screens.game.states.create);
        }

        [Fact]
        public void PauseSettingsToggleAndAreKept()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 2", "tap button.pause", "wait 0.5");
            // All four toggles are flipped together, then checked through the pause sprite, prefs,
            // camera background and pause button colour.
            Play("tap pause.sound", "tap pause.vibration", "tap pause.scheme", "tap pause.controlReverse");
            Assert.Equal(Sound.State.DISABLED, Sound.state);
            Assert.Equal(controller.screens.pause.spriteButtonSoundDisabled, controller.screens.pause.buttonSound.GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(1, PlayerPrefs.GetInt("states.vibration"));
            Assert.Equal(Telretor.Application.Environment.Scheme.BRIGHT, controller.environment.scheme);
            Assert.Equal(controller.scheme.Bright.Colors.BackgroundColor, controller.cameras.main.GetComponent<Camera>().backgroundColor);
            Assert.Equal(controller.scheme.Bright.Colors.ButtonPauseColor, controller.screens.game.buttonPause.GetColor());
            Assert.Equal(1, PlayerPrefs.GetInt("states.control"));

            // With control reversed, pressing at x 700 turns the control to between 321 and 322
            // degrees and the released ball heads left.
            Play("tap pause.continue", "wait 0.5", "press 700");
            Assert.InRange(controller.control.control.transform.localEulerAngles.z, 321f, 322f);
            Play("release");
            Assert.True(controller.elements.ball.Element().GetComponent<Rigidbody2D>().velocity.x < 0);

            // After a restart sound stays off, a HIGH vibration adds nothing to the count and the
            // control stays inverted, so a stored states.vibration of 1 means vibration off.
            Start();
            Play("wait 1");
            Assert.Equal(Sound.State.DISABLED, Sound.state);
            int vibrations = Handheld.vibrations;
            Vibration.Vibrate(Vibration.Style.HIGH);
            Assert.Equal(vibrations, Handheld.vibrations);
            Assert.True(controller.control.GetInverted());
        }

        [Fact]
        public void TheDailyPromotionPaysTheNextTileOnceADay()
        {
            // A promotion last seen 25 hours ago at index 3 opens on launch at tile 4.
            PlayerPrefs.SetInt("promotion.index", 3);
            PlayerPrefs.SetInt("promotion.time", Times.Now() - 25 * 3600);
            Play("wait 0.2");
            Assert.Equal(Controller.State.PROMOTION, controller.state);
            Assert.Equal(4, controller.screens.promotion.Index);

            // Tile 4 pays 250, taking 150 to 400, saves both the coins and the index, and spawns
            // coins.
            Play("wait 1.5");
            Assert.Equal(400, controller.counter.values.currency);
            Assert.Equal(400, PlayerPrefs.GetInt("counter.values.currency"));
            Assert.True(controller.elements.coin.Count() > 0);
            Assert.Equal(4, PlayerPrefs.GetInt("promotion.index"));

            // Back returns to the menu, and a launch on the same day stays in the menu since the
            // promotion was just seen.
            Play("wait 2", "tap promotion.back", "wait 1");
            Assert.Equal(Controller.State.MENU, controller.state);
            Assert.True(controller.screens.menu.states.create);

            Start();
            Play("wait 1");
            Assert.Equal(Controller.State.MENU, controller.state);

            // The last tile with every epic skin owned shows coins and pays its 900.
            PlayerPrefs.SetInt("store.element.1061.state", (int)Reference.State.NORMAL);
            PlayerPrefs.SetInt("store.element.1062.state", (int)Reference.State.NORMAL);
            PlayerPrefs.SetInt("promotion.index", 6);
            PlayerPrefs.SetInt("promotion.time", Times.Now() - 25 * 3600);
            Start();
            Play("wait 1.7");
            Assert.Equal(1300, controller.counter.values.currency);
        }

        [Fact]
        public void APromotionDueAtGameOverShowsFirstThenBackGoesToTheFinish()
        {
            // A round that ends with the promotion due shows the promotion before the finish
            // screen; backing out lands on FINISH with the game screen closed and no shapes left.
            Saved(1, "circle 400 500 50");
            Play("wait 1", "tap button.play", "wait 1");
            PlayerPrefs.SetInt("promotion.time", Times.Now() - 25 * 3600);
            Play("press 540", "release", "wait 3");
            Assert.Equal(Controller.State.PROMOTION, controller.state);

            Play("wait 3", "tap promotion.back", "wait 3");
            Assert.Equal(Controller.State.FINISH, controller.state);
            Assert.True(controller.screens.finish.states.create);
            Assert.False(controller.screens.game.states.create);
            Assert.Empty(Shapes());
        }

        [Fact]
        public void PinballPaysAPocketThenWaitsForAVideo()
        {
            // From the finish screen, cancel and then pinball open the pinball table.
            GameOver();
            Play("tap finish.cancel", "wait 1", "tap finish.pinball", "wait 2");
            Assert.Equal(Controller.State.PINBALL, controller.state);
            int coins = controller.counter.values.currency;

            // The first ball pays one pocket's amount, saved at once, and shows the video button;
            // a second shot without the video gives no ball.
            Play("press 100", "release", "wait 5");
            Assert.Contains(controller.counter.values.currency - coins, new[] { 0, 20, 40, 100 });
            Assert.Equal(controller.counter.values.currency, PlayerPrefs.GetInt("counter.values.currency"));
            Assert.True(Shown("pinball.video"));
            Play("press 100", "release", "wait 1");
            Assert.Equal(0, controller.elements.ball.Count());

            // Watching the video hides the button and grants one ball.
            Play("tap pinball.video", "wait 0.5");
            Assert.False(Shown("pinball.video"));
            Assert.Equal(1, controller.elements.ball.Count());

            // Back from pinball returns to the finish screen.
            Play("tap pinball.back", "wait 1");
            Assert.Equal(Controller.State.FINISH, controller.state);
            Assert.True(controller.screens.finish.states.create);
        }

        [Fact]
        public void RemoveAdsStopsTimeGoesToBillingAndOnceRemovedNothingShows()
        {
            Seen();
            // Opening the remove-ads screen in a round stops time.
            Play("wait 1", "tap button.play", "wait 2", "tap button.ad", "wait 0.5");
            Assert.True(controller.screens.removeAdUi.states.create);
            Assert.Equal(0f, Time.timeScale);

            // Buying without paying and restoring only write to the log, leaving ads.removed at 0.
            Play("tap removead.removeAd", "tap removead.restore");
            Assert.Contains("buy removeAd, not paid", printed.ToString());
            Assert.Contains("Not supported", printed.ToString());
            Assert.Equal(0, PlayerPrefs.GetInt("ads.removed"));

            // Closing the screen restores normal time.
            Play("tap removead.close", "wait 0.5");
            Assert.False(controller.screens.removeAdUi.states.create);
            Assert.Equal(1f, Time.timeScale);

            // With ads already removed, the buy button shows the already-purchased message and the
            // banner stays hidden; pausing afterwards shows no interstitial.
            PlayerPrefs.SetInt("ads.removed", 1);
            Play("tap button.ad", "wait 0.5", "tap removead.removeAd", "wait 0.5");
            Assert.Equal("Already purchased!", Text(controller.screens.msgUi.txtMsg));
            Assert.False(com.unity3d.player.z.banner);

            Play("tap removead.close", "tap msg.close", "wait 0.5", "tap button.pause", "wait 0.5");
            Assert.Equal(Controller.State.PAUSE, controller.state);
            Assert.DoesNotContain("Ads: interstitial", printed.ToString());
        }

        [Fact]
        public void TheMenuTitleBouncesLettersUnderFallingBalls()
        {
            Seen();
            // Twenty seconds on the menu gives falling balls time to hit the title letters and
            // play their hit sounds.
            Play("wait 20");
            Assert.True(controller.screens.menu.GetComponentsInChildren<FmLatter>().Sum(l => l.onHitSound.playCount) > 0);
        }

        [Fact]
        public void TextsComeFromTheLanguageFile()
        {
            Seen();
            Play("wait 1");
            // The expected labels follow the system language, Chinese Simplified or English.
            bool chinese = UnityEngine.Application.systemLanguage == SystemLanguage.ChineseSimplified;
            Assert.Equal(chinese ? "开始" : "Play", Text(GameObject.Find("label.play").transform));
            Assert.Equal(chinese ? "更多游戏" : "More games", Text(GameObject.Find("label.more").transform));
        }

        [Fact]
        public void AnotherAppOpensItsStorePage()
        {
            Seen();
            // The app button opens another app's market details page.
            Play("wait 1", "tap button.app");
            Assert.Contains("OpenURL market://details?id=com.example.other", printed.ToString());
        }
    }
}
