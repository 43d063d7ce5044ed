/*
 * xUnit facts that run the game through the helpers inherited from World and check its rules: row
 * generation, the counter, round saving, state changes, hits, coins, pinball pockets, the daily
 * promotion, store references, texts, the leaderboard, purchases and ads. Play takes scripted
 * steps such as "wait 1", "tap button.play", "press 540" and "release", and each fact then reads
 * the shared controller, PlayerPrefs or the printed log. Facts that need a stored round call Saved
 * with one string per element giving its type, position and value, while several others begin with
 * Seen before playing.
 */
using System.Collections.Generic;
using System.Linq;
using Telretor;
using Telretor.Application;
using Telretor.Application.Entities;
using Telretor.Application.Screens;
using Telretor.Application.UI.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each fact reads game state through the controller inherited from World, so checks go against
    /// the running game.
    /// </summary>
    public class RuleTests : World
    {
        [Fact]
        public void GeneratorMakesTwoFirstRowsThenBonusAndTriangleRowsByItsCounters()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 2");
            Generator generator = controller.generator;
            // Two seconds after play the generator has made its two opening rows, so Index is 2,
            // and the four counters read 5, 3, 4 and 9 in the order squares, triangles, bonus,
            // coins.
            Assert.Equal(2, generator.Index);
            Assert.Equal(new[] { 5, 3, 4, 9 }, new[] { generator.squaresCounter, generator.trianglesCounter, generator.bonusCounter, generator.coinsCounter });
            // The opening rows sit at y -470 and -320, 150 apart; Distinct collapses the shapes of
            // each row to a single y per row.
            Assert.Equal(new[] { -470f, -320f }, Shapes().Select(s => s.transform.position.y).Distinct().OrderBy(y => y));
            // Those two rows hold one square of value 2, circles of value 1 and one coin, with no
            // triangle and no bonus ball yet.
            Assert.Equal(2, controller.elements.square.Element().GetComponent<Square>().value);
            Assert.All(Shapes().OfType<Circle>(), c => Assert.Equal(1, c.value));
            Assert.Equal(1, controller.elements.square.Count());
            Assert.Equal(0, controller.elements.triangle.Count());
            Assert.Equal(1, controller.elements.coin.Count());
            Assert.Equal(0, controller.elements.bonusBall.Count());

            // Four more rows, each given half a second to settle, bring in the first triangle and
            // the first bonus ball, and over them the coins counter goes from 9 to 5.
            for (int i = 0; i < 4; i++)
            {
                generator.Create();
                Play("wait 0.5");
            }
            Assert.Equal(1, controller.elements.triangle.Count());
            Assert.Equal(1, controller.elements.bonusBall.Count());
            Assert.Equal(new[] { 3, 5, 6, 5 }, new[] { generator.squaresCounter, generator.trianglesCounter, generator.bonusCounter, generator.coinsCounter });
            Assert.Equal(1, generator.BBC);

            // A shape bursting as the board starts its move: the shake's sideways offset is gone.
            float y = controller.environment.GetPositionY();
            Shapes().First().DestoryByBall();
            generator.Create();
            Play("wait 0.5");
            Assert.Equal(0f, controller.environment.GetPositionX());
            // Each new row lifts the board by 150, the same step as between the two opening rows.
            Assert.Equal(y + 150, controller.environment.GetPositionY());
        }

        [Fact]
        public void CounterStartsWith150CoinsAndOneBallKeepsTheBestAndCapsStartingBalls()
        {
            // A fresh start gives 150 coins and one starting ball, and the ball count follows
            // initBalls.
            Play("wait 0.05");
            Counter counter = controller.counter;
            Assert.Equal(150, counter.values.currency);
            Assert.Equal(1, counter.values.initBalls);
            Assert.Equal(1, counter.values.balls);

            // With a stored best of 2, OnCount(2) brings the current score level with it, which
            // already sets the best flag; OnCount(1) then takes current to 3, best follows to 3,
            // and the best text shows "3".
            PlayerPrefs.SetInt("counter.values.score.best", 2);
            counter.Reset();
            counter.OnCount(2);
            Assert.True(counter.values.best);
            Assert.Equal(2, counter.values.score.best);
            counter.OnCount(1);
            Assert.Equal(3, counter.values.score.best);
            Assert.Equal("3", Text(counter.texts.best));

            // Asking for 10 starting balls is capped at 5.
            counter.OnInitBall(10);
            Assert.Equal(5, counter.values.initBalls);

            // After adding 7 coins, marking the tutorial and setting games and actions, Save then
            // Reset reads back 150 + 7 = 157 coins, 5 initBalls, best 3, 4 games, 6 actions and
            // tutorial 1, and balls restarts at initBalls.
            counter.OnCoin(7);
            counter.OnTutorial();
            counter.values.games = 4;
            counter.values.actions = 6;
            counter.Save();
            counter.Reset();
            Assert.Equal(new[] { 157, 5, 3, 4, 6, 1 }, new[] { counter.values.currency, counter.values.initBalls, counter.values.score.best, counter.values.games, counter.values.actions, counter.values.tutorial });
            Assert.Equal(5, counter.values.balls);
        }

        [Fact]
        public void SaveWritesSlotsFromOneClearsStaleFlagsAndReadsARoundBack()
        {
            Seen();
            // Slots 1 to 12 are flagged before play so the fact can see which of them the game
            // rewrites.
            for (int i = 1; i <= 12; i++)
            {
                PlayerPrefs.SetInt("save.circle." + i, 1);
            }
            Play("wait 1", "tap button.play", "wait 2");
            List<Shape> circles = Shapes().OfType<Circle>().Cast<Shape>().ToList();
            // Writing the round keeps slot i at 1 only while i is within the circle count,
            // counting from 1, and resets every higher slot to 0; with 4 circles, for example,
            // slots 1 to 4 read 1 and 5 to 12 read 0.
            for (int i = 1; i <= 12; i++)
            {
                Assert.Equal(i <= circles.Count ? 1 : 0, PlayerPrefs.GetInt("save.circle." + i));
            }
            // Slot 1 also stores the first circle's local y, truncated to int, and its value.
            Assert.Equal((int)circles[0].transform.localPosition.y, PlayerPrefs.GetInt("save.circle.1y"));
            Assert.Equal(circles[0].value, PlayerPrefs.GetInt("save.circle.1value"));

            // A saved index of 1 reads back as no round to resume: state stays false, though the
            // index itself is still loaded.
            PlayerPrefs.SetInt("save.index", 1);
            controller.save.Read();
            Assert.False(controller.save.parameters.state);
            Assert.Equal(1, controller.save.parameters.index);

            // With index 3 the saved round counts: Read sets state and loads index 3 and position
            // 300 into the parameters, and score 12 and 4 balls into the counter.
            PlayerPrefs.SetInt("save.index", 3);
            PlayerPrefs.SetInt("save.score", 12);
            PlayerPrefs.SetInt("save.balls", 4);
            PlayerPrefs.SetInt("save.parameters.position", 300);
            controller.save.Read();
            Assert.True(controller.save.parameters.state);
            Assert.Equal(new[] { 3, 300, 12, 4 }, new[] { controller.save.parameters.index, controller.save.parameters.position, controller.counter.values.score.current, controller.counter.values.balls });

            // Writing straight after Read leaves index 3 in prefs.
            controller.save.Write();
            Assert.Equal(3, PlayerPrefs.GetInt("save.index"));
        }

        [Fact]
        public void ChangeStateToNoneGoesBackAndToTheSameStateDoesNothing()
        {
            Seen();
            Play("wait 1");
            // Going from MENU to STORE records MENU as the previous state.
            controller.ChangeState(Controller.State.STORE);
            Assert.Equal(Controller.State.MENU, controller.previousState);

            // With no argument the controller returns to the previous state, and the state it
            // leaves becomes the new previous one, so MENU and STORE swap.
            controller.ChangeState();
            Assert.Equal(Controller.State.MENU, controller.state);
            Assert.Equal(Controller.State.STORE, controller.previousState);

            // Asking for the state already active changes nothing: the score set to 7 is not reset
            // and previousState stays STORE.
            controller.counter.values.score.current = 7;
            controller.ChangeState(Controller.State.MENU);
            Assert.Equal(7, controller.counter.values.score.current);
            Assert.Equal(Controller.State.STORE, controller.previousState);
        }

        [Fact]
        public void EliminateRowRemovesTheShapesWithin80OfTheTop()
        {
            // Each string is type, x, y and value; Shapes does not list the coin and the ball at y
            // 400, and EliminateRow leaves them in place.
            Saved(1, "circle -300 300 9", "square 0 230 9", "triangle 300 210 9", "circle -300 -100 9", "circle 300 -300 9", "coin 200 400 3", "ball -100 400 0");
            Play("wait 1", "tap button.play", "wait 0.5");
            // The top shape is at 300, so the first call removes it and the square at 230, 70
            // below, but keeps the triangle at 210, 90 below; each removed shape adds one to the
            // score, giving 2.
            controller.EliminateRow();
            Assert.Equal(new[] { -300f, -100f, 210f }, Shapes().Select(s => s.transform.position.y).OrderBy(y => y));
            Assert.Equal(2, controller.counter.values.score.current);

            // The next two calls take the new top rows, 210 and then -100, leaving only the circle
            // at -300 while the coin and bonus ball remain.
            controller.EliminateRow();
            controller.EliminateRow();
            Assert.Equal(new[] { -300f }, Shapes().Select(s => s.transform.position.y));
            Assert.Equal(1, controller.elements.coin.Count());
            Assert.Equal(1, controller.elements.bonusBall.Count());
        }

        [Fact]
        public void AHitTakesOneFromAShapeAndZeroBurstsIt()
        {
            // The circle starts at value 2, so it takes two hits to burst.
            Saved(1, "circle 0 0 2");
            Play("wait 1", "tap button.play", "wait 1");
            Ball ball = controller.elements.ball.Element().GetComponent<Ball>();
            Shape circle = Shapes().Single();
            int vibrations = Handheld.vibrations;
            // The first hit, 0.4 s after release, takes it to 1, updates its text, plays one of
            // the two collision sounds and vibrates once.
            Play("press 540", "release", "wait 0.4");
            Assert.Equal(1, circle.value);
            Assert.Equal("1", Text(controller.elements.text.Element()));
            Assert.Equal(1, ball.audioCollision.playCount + ball.audioCollision2.playCount);
            Assert.Equal(vibrations + 1, Handheld.vibrations);

            // The second hit brings it to 0: the circle is destroyed, the score gains 1, the
            // destroy sound plays once and a second vibration follows.
            Play("wait 0.8");
            Assert.False(circle.states.create);
            Assert.Equal(1, controller.counter.values.score.current);
            Assert.Equal(1, ball.audioShapeDestroy.playCount);
            Assert.Equal(vibrations + 2, Handheld.vibrations);
        }

        [Fact]
        public void AStaticCoinPaysAndSpillsADynamicCoinThatFallsOut()
        {
            Saved(1, "coin 0 0 5", "coin 300 700 5");
            Play("wait 1", "tap button.play", "wait 1");
            Assert.Equal(1, controller.elements.coin.Count());

            // Hitting the static coin adds 1 to the 150 coins and spawns exactly one live coin
            // with a dynamic body.
            Play("press 540", "release", "wait 0.4");
            Assert.Equal(151, controller.counter.values.currency);
            Assert.Single(controller.elements.coin.GetElements(), c => c.states.create && c.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic);

            Play("wait 1");
            // A second later no live dynamic coin is left below y -960, so the spilled coin is
            // gone once it has fallen past that line.
            Assert.Equal(0, controller.elements.coin.GetElements().Count(c => c.states.create && c.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic && c.transform.position.y < -960));
        }

        [Fact]
        public void PinballPocketsPayZeroTwentyFortyHundredFortyTwentyZero()
        {
            Seen();
            Play("wait 1");
            controller.ChangeState(Controller.State.PINBALL);
            Play("wait 2");
            List<int> paid = new List<int>();
            // Each pocket is tested alone: a fresh ball is placed on it with no speed, the payout
            // is the currency change after 0.05 s, the pinball Index must stay 0, and the ball is
            // cleared before the next pocket.
            for (int i = 1; i <= 7; i++)
            {
                int coins = controller.counter.values.currency;
                Node ball = controller.elements.ball.Create();
                ball.transform.position = GameObject.Find("pocket" + i).transform.position;
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                Play("wait 0.05");
                paid.Add(controller.counter.values.currency - coins);
                Assert.Equal(0, controller.screens.pinball.Index);
                controller.elements.ball.Clear();
            }
            // Payouts are symmetric about the middle pocket: 0, 20, 40, 100, 40, 20, 0 for pockets
            // 1 to 7.
            Assert.Equal(new[] { 0, 20, 40, 100, 40, 20, 0 }, paid);

            // A ball on bonus1 instead moves the pinball screen to Index 1, raises balls to 2 and
            // leaves the ball unsimulated.
            Node bonus = controller.elements.ball.Create();
            bonus.transform.position = controller.screens.pinball.bonus1.transform.position;
            Play("wait 0.3");
            Assert.Equal(1, controller.screens.pinball.Index);
            Assert.Equal(2, controller.counter.values.balls);
            Assert.False(controller.elements.ball.Element().GetComponent<Rigidbody2D>().simulated);
        }

        [Fact]
        public void PromotionStepsTwoToSevenAndIsAvailableADayAfterItWasSeen()
        {
            // With no stored time the promotion is available; it becomes available again exactly
            // 86400 s after promotion.time, and one second earlier it is not.
            Promotion promotion = controller.screens.promotion;
            Assert.True(promotion.Available());
            PlayerPrefs.SetInt("promotion.time", Times.Now() - 86399);
            Assert.False(promotion.Available());
            PlayerPrefs.SetInt("promotion.time", Times.Now() - 86400);
            Assert.True(promotion.Available());

            // Each pass stores an index and a time, restarts and reads the tile shown: 0 goes to
            // 2, 7 wraps back to 2, 3 seen two days ago also restarts at 2, and 6 seen one day ago
            // moves on to 7.
            int[] stored = { 0, 7, 3, 6 };
            int[] index = { 2, 2, 2, 7 };
            for (int i = 0; i < stored.Length; i++)
            {
                PlayerPrefs.SetInt("promotion.index", stored[i]);
                PlayerPrefs.SetInt("promotion.time", Times.Now() - (i == 2 ? 2 : 1) * 86400);
                Start();
                Play("wait 0.2");
                Assert.Equal(index[i], controller.screens.promotion.Index);
            }

            // Once tile 7 has paid out, store reference 1061 is selected and 1001 is back to
            // NORMAL.
            Play("wait 1.5");
            Assert.Equal(Reference.State.SELECTED, controller.screens.store.GetReferenceByIndex(1061).state);
            Assert.Equal(Reference.State.NORMAL, controller.screens.store.GetReferenceByIndex(1001).state);
        }

        [Fact]
        public void AReferenceSelectedAloneIsSavedAndResetReadsItBack()
        {
            // Selecting 1002 deselects 1001, and both states are written to prefs under
            // store.element.<index>.state.
            Play("wait 0.05");
            Store store = controller.screens.store;
            store.GetReferenceByIndex(1002).SetState(Reference.State.SELECTED);
            Assert.Equal(Reference.State.NORMAL, store.GetReferenceByIndex(1001).state);
            Assert.Equal((int)Reference.State.SELECTED, PlayerPrefs.GetInt("store.element.1002.state"));
            Assert.Equal((int)Reference.State.NORMAL, PlayerPrefs.GetInt("store.element.1001.state"));

            // Reset reloads states from prefs: 1004 takes its stored NORMAL, 1001 drops the
            // in-memory SELECTED for its stored NORMAL, and 1003, not stored by this fact, reads
            // LOCKED.
            PlayerPrefs.SetInt("store.element.1004.state", (int)Reference.State.NORMAL);
            store.GetReferenceByIndex(1001).state = Reference.State.SELECTED;
            store.Reset();
            Assert.Equal(Reference.State.NORMAL, store.GetReferenceByIndex(1004).state);
            Assert.Equal(Reference.State.NORMAL, store.GetReferenceByIndex(1001).state);
            Assert.Equal(Reference.State.LOCKED, store.GetReferenceByIndex(1003).state);
        }

        [Fact]
        public void TextsByLanguageAndAnUnknownKeyGivesTheKey()
        {
            // A new I18NManager is built after each change of LANG because the language follows
            // the variable at creation; the old value is put back in finally so later facts see
            // the same environment.
            string lang = System.Environment.GetEnvironmentVariable("LANG");
            try
            {
                System.Environment.SetEnvironmentVariable("LANG", "zh_CN.UTF-8");
                Assert.Equal("开始", new I18NManager().GetValue("play"));
                System.Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
                Assert.Equal("Play", new I18NManager().GetValue("play"));
                // A key missing from the texts comes back unchanged.
                Assert.Equal("no.such.key", new I18NManager().GetValue("no.such.key"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("LANG", lang);
            }
        }

        [Fact]
        public void UpdateLeaderboardSignsInAndReportsTheScore()
        {
            // The callback receives true, the local user ends up signed in and the score 42 is
            // stored under the score leaderboard id.
            bool reported = false;
            Galdalia.Services.UpdateLeaderboard(3, 42, state => reported = state);
            Assert.True(reported);
            Assert.True(Social.localUser.authenticated);
            Assert.Equal(42, Social.scores[GPGSIds.leaderboard_score_rank]);
        }

        [Fact]
        public void PurchasesGrantCoinsOrRemoveAdsByProduct()
        {
            Seen();
            Play("wait 1");
            // ProcessPurchase completes a coin product; buyCoin1, buyCoin3 and the unknown id
            // together raise 150 coins to 1250, and none of them removes ads.
            PurchaseManager purchases = PurchaseManager.GetInstance();
            Assert.Equal(PurchaseProcessingResult.Complete, purchases.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("buyCoin1")))));
            purchases.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("buyCoin3"))));
            purchases.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("other"))));
            Assert.Equal(1250, controller.counter.values.currency);
            Assert.False(AdsManager.Instance.HasRemoveAd());

            // The three buy_success codes together add 1000 more, and the total of 2250 is saved
            // to prefs as well.
            purchases.buy_success("2");
            purchases.buy_success("21");
            purchases.buy_success("4");
            Assert.Equal(2250, controller.counter.values.currency);
            Assert.Equal(2250, PlayerPrefs.GetInt("counter.values.currency"));

            // The removeAd product turns on HasRemoveAd.
            purchases.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("removeAd"))));
            Assert.True(AdsManager.Instance.HasRemoveAd());
        }

        [Fact]
        public void AdsAnswerEachRequestOnceAndNothingShowsOnceRemoved()
        {
            Play("wait 0.05");
            // Answers are collected in order: the rewarded video answers true once the
            // videoCallBack message arrives, and the interstitial requested next answers false.
            List<bool> answers = new List<bool>();
            AdsManager.Instance.ShowRewardedVideo(answers.Add);
            GameObject.Find("PurchaseManager").SendMessage("videoCallBack");
            com.unity3d.player.z.fail = true;
            AdsManager.Instance.ShowInterstitial(answers.Add);
            Assert.Equal(new[] { true, false }, answers);

            // After BuyRemoveAd no banner shows and the interstitial answers false; the printed
            // log holds a single interstitial line, from the request made before removal.
            AdsManager.Instance.BuyRemoveAd();
            com.unity3d.player.z.fail = false;
            AdsManager.Instance.ShowBanner();
            AdsManager.Instance.ShowInterstitial(answers.Add);
            Assert.False(com.unity3d.player.z.banner);
            Assert.Equal(new[] { true, false, false }, answers);
            Assert.Single(printed.ToString().Split('\n'), line => line.StartsWith("Ads: interstitial"));
        }
    }
}
