/*
 * Runs whole game rounds through the World base class: each test seeds state with Saved, Seen or
 * PlayerPrefs, drives the game with scripted input strings passed to Play, then checks the
 * controller's state, counters, screens and PlayerPrefs. Play calls run in order against one
 * shared controller, so each assertion depends on the waits before it. Board turns the shapes into
 * one text snapshot so two sessions can be compared.
 */
using System.IO;
using System.Linq;
using Telretor.Application;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoundTests : World
    {
        /// <summary>
        /// Each shape becomes its type name, its x and y cast to int and its value; sorting makes
        /// the result independent of the order Shapes returns them, and the int cast truncates, so
        /// a y of 0.9 and one of 0.2 both print as 0.
        /// </summary>
        private string Board()
        {
            return string.Join(";", Shapes().Select(s => s.GetType().Name + (int)s.transform.position.x + "," + (int)s.transform.position.y + "=" + s.value).OrderBy(s => s));
        }

        [Fact]
        public void ARoundAimsLaunchesHitsAndMovesTheBoardUp()
        {
            Saved(3, "ball 0 300 0", "circle 0 0 1", "coin 0 -400 5");
            Play("wait 1", "tap button.play", "wait 1", "press 700");
            // The angle is read while the press is held, before the drag, because after dragging
            // to 540 it is back at 0, as the second assertion checks.
            float aim = controller.control.control.transform.localEulerAngles.z;
            Play("drag 540");
            Assert.InRange(aim, 38f, 39f);
            Assert.Equal(0f, controller.control.control.transform.localEulerAngles.z, 2);

            Play("release", "wait 1");
            Assert.Equal(4, controller.elements.ball.Count());
            Assert.Equal(4, controller.counter.values.balls);
            Assert.Equal(1, controller.counter.values.score.current);

            // Six more seconds let the shot finish; the save keys hold the round's index, score
            // and ball count, which is what a restart reads back.
            Play("wait 6");
            Assert.True(controller.counter.values.currency > 150);
            Assert.Equal(150f, controller.environment.transform.position.y);
            Assert.Equal(6, PlayerPrefs.GetInt("save.index"));
            Assert.Equal(1, PlayerPrefs.GetInt("save.score"));
            Assert.Equal(4, PlayerPrefs.GetInt("save.balls"));
        }

        [Fact]
        public void AShapeOverTheLineEndsTheRoundWithANewBest()
        {
            Saved(1, "circle 400 500 50", "circle 0 -200 1");
            PlayerPrefs.SetInt("save.score", 10);
            PlayerPrefs.SetInt("counter.values.score.best", 10);
            // Three seconds after release the state is already FINISH but the finish screen is not
            // created yet; it only appears after the two further seconds below.
            Play("wait 1", "tap button.play", "wait 1", "press 540", "release", "wait 3");
            Assert.Equal(Controller.State.FINISH, controller.state);
            Assert.False(controller.screens.finish.states.create);

            Play("wait 2");
            Assert.False(controller.screens.game.states.create);
            Assert.True(controller.screens.finish.states.create);
            Assert.Empty(Shapes());
            // The stored best was 10, so 11 on both texts, in PlayerPrefs and on the leaderboard
            // means a new best was recorded, and save.index 0 means the round's save was cleared.
            Assert.Equal("11", Text(controller.screens.finish.texts.score));
            Assert.Equal("11", Text(controller.screens.finish.texts.best));
            Assert.Equal(11, PlayerPrefs.GetInt("counter.values.score.best"));
            Assert.Equal(11, Social.scores[GPGSIds.leaderboard_score_rank]);
            Assert.Equal(0, PlayerPrefs.GetInt("save.index"));
        }

        [Fact]
        public void FinishContinuesOnceByVideo()
        {
            GameOver();
            Assert.True(Shown("finish.continue"));

            // After continuing, play resumes and no shape with value 50 remains.
            Play("tap finish.continue", "wait 1");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.DoesNotContain(Shapes(), s => s.value == 50);
            Assert.False(controller.reset);
        }

        [Fact]
        public void FinishButtonsCancelFreeShareStoreAndPlay()
        {
            GameOver();
            Play("tap finish.cancel", "wait 1");
            Assert.False(Shown("finish.continue"));
            Assert.True(Shown("finish.play"));

            Play("tap finish.free");
            Assert.Equal(200, controller.counter.values.currency);
            Assert.Equal(200, PlayerPrefs.GetInt("counter.values.currency"));

            Play("tap finish.share");
            // 0x89 is the first byte of the PNG signature, so this only checks that a PNG file was
            // written.
            byte[] picture = File.ReadAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, "share.picture.png"));
            Assert.Equal(0x89, picture[0]);

            Play("tap finish.store", "wait 1");
            Assert.Equal(Controller.State.STORE, controller.state);
            Assert.True(controller.screens.store.states.create);

            Play("tap store.back", "wait 1", "tap finish.play", "wait 2");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.Equal(0, controller.counter.values.score.current);
            Assert.Equal(2, controller.generator.Index);
            Assert.NotEmpty(Shapes());
            Assert.DoesNotContain(Shapes(), s => s.value == 50);
        }

        [Fact]
        public void AnUnfinishedRoundComesBackAfterARestart()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 2", "press 300", "release", "wait 8");
            string board = Board();
            int score = controller.counter.values.score.current;
            int balls = controller.counter.values.balls;
            Assert.True(score > 0);
            Assert.NotEqual("", board);

            // Start runs again on the same world, so the board, score and balls can only match
            // through what the first session saved.
            Start();
            Play("wait 1", "tap button.play", "wait 1");
            Assert.Equal(board, Board());
            Assert.Equal(score, controller.counter.values.score.current);
            Assert.Equal(balls, controller.counter.values.balls);
        }

        [Fact]
        public void BoostsCostCoinsOrOpenTheStore()
        {
            Saved(1, "circle 0 300 3", "circle 300 330 3", "circle 0 0 9");
            PlayerPrefs.SetInt("counter.values.currency", 60);
            Play("wait 1", "tap button.play", "wait 1", "tap button.bomb");
            // 60 coins drop to 10, so the bomb costs 50; it removes both value-3 circles and
            // leaves the 9.
            Assert.Equal(10, controller.counter.values.currency);
            Assert.Equal(new[] { 9 }, Shapes().Select(s => s.value));

            Play("press 540", "release", "wait 0.2", "tap button.speed");
            // Speed costs 5 coins (10 to 5) and doubles Time.timeScale.
            Assert.Equal(5, controller.counter.values.currency);
            Assert.Equal(2f, Time.timeScale);

            // With 5 coins left the bomb cannot be paid, so the coins stay at 5 and the store
            // opens instead.
            Play("wait 6", "tap button.bomb", "wait 0.5");
            Assert.Equal(5, controller.counter.values.currency);
            Assert.True(controller.screens.store.states.create);

            Play("tap store.back", "wait 1", "tap button.freeCoin", "tap button.freeBall");
            // 5 plus 50 from the free coin button gives 55, saved at once.
            Assert.Equal(55, controller.counter.values.currency);
            Assert.Equal(55, PlayerPrefs.GetInt("counter.values.currency"));
            Assert.Equal(2, controller.counter.values.balls);
        }

        [Fact]
        public void AShapeNearTheLineOffersToEliminateTheTopRow()
        {
            Saved(1, "circle 200 450 9", "circle 0 0 9");
            Play("wait 1", "tap button.play", "wait 0.7");
            // The text counts down: 5 after 0.7 s, 4 one second later.
            Assert.Equal("5", Text(controller.screens.game.txtEliminateCount));
            Play("wait 1");
            Assert.Equal("4", Text(controller.screens.game.txtEliminateCount));

            Play("tap button.eliminate", "wait 0.5");
            Assert.Equal(new[] { 0f }, Shapes().Select(s => s.transform.position.y));
        }

        [Fact]
        public void TheBombTutorialThenTheSpeedTutorialFollowTheSecondTurn()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 2");
            Assert.False(Shown("tutorial.bomb"));

            Play("press 300", "release", "wait 8");
            // While the bomb tutorial shows, Time.timeScale is 0; tapping it leaves 100 coins and
            // restores 1.
            Assert.True(Shown("tutorial.bomb"));
            Assert.Equal(0f, Time.timeScale);

            Play("tap button.tutorial.bomb");
            Assert.Equal(100, controller.counter.values.currency);
            Assert.Equal(1f, Time.timeScale);

            Play("press 300", "release", "wait 0.1");
            Assert.True(Shown("tutorial.speed"));
            Play("tap button.tutorial.speed");
            // The speed tutorial charges 5 coins (100 to 95) and sets the game to double speed.
            Assert.Equal(95, controller.counter.values.currency);
            Assert.Equal(2f, Time.timeScale);
            Assert.Equal(2, controller.counter.values.tutorial);

            // With fewer than 5 coins the speed tutorial closes on the time it stopped.
            controller.counter.values.currency = 3;
            controller.screens.game.ShowSpeedTutorial();
            Play("tap button.tutorial.speed");
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void TwoIdleMinutesShowAnInterstitial()
        {
            Seen();
            // No interstitial after 100 s but one after 125 s, so the idle threshold lies between
            // those two times.
            Play("wait 1", "tap button.play", "wait 100");
            Assert.DoesNotContain("Ads: interstitial", printed.ToString());
            Play("wait 25");
            Assert.Contains("Ads: interstitial", printed.ToString());
        }
    }
}
