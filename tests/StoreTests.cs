/*
 * Scripts store visits through the inherited Play commands and checks skin states, the currency
 * and starting-ball counters, and their PlayerPrefs copies. Tap and State find a skin by its
 * reference index. Seen sends the start to the menu, and Start rebuilds the scene on the kept
 * prefs to check what persists.
 */
using System.Linq;
using Telretor.Application;
using Telretor.Application.UI.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StoreTests : World
    {
        private void Tap(int skin)
        {
            // Single throws unless exactly one Element in the scene carries this index, so a
            // missing or duplicated skin fails the test here.
            Host.Click(Object.FindObjectsOfType<Element>().Single(e => e.reference.Index == skin).gameObject);
        }

        private Reference.State State(int skin)
        {
            return controller.screens.store.GetReferenceByIndex(skin).state;
        }

        [Fact]
        public void SkinsAreSelectedBoughtOrRefusedAndKept()
        {
            Seen();
            PlayerPrefs.SetInt("counter.values.currency", 100);
            Play("wait 1", "tap button.store", "wait 1");
            Tap(1002);
            Assert.Equal(Reference.State.SELECTED, State(1002));
            Assert.Equal(Reference.State.NORMAL, State(1001));

            Tap(1003);
            Assert.Equal(Reference.State.SELECTED, State(1003));
            Assert.Equal(Reference.State.NORMAL, State(1002));
            // The 100 set above is fully spent by the time 1003 is selected, both in the counter
            // and in prefs.
            Assert.Equal(0, controller.counter.values.currency);
            Assert.Equal(0, PlayerPrefs.GetInt("counter.values.currency"));

            Tap(1004);
            Play("wait 0.5");
            // With 0 currency, 1004 stays locked and the message screen shows the shortage text
            // after the short wait.
            Assert.Equal(Reference.State.LOCKED, State(1004));
            Assert.Equal(0, controller.counter.values.currency);
            Assert.Equal("小闪电不够哦！", Text(controller.screens.msgUi.txtMsg));

            // Rebuilds the scene on the same prefs, so the selection and the locks must survive a
            // restart.
            Start();
            Play("wait 1");
            Assert.Equal(Reference.State.SELECTED, State(1003));
            Assert.Equal(Reference.State.NORMAL, State(1001));
            Assert.Equal(Reference.State.LOCKED, State(1004));
        }

        [Fact]
        public void StartingBallsCostFiveHundredEachUpToFive()
        {
            Seen();
            PlayerPrefs.SetInt("counter.values.currency", 7500);
            Play("wait 1", "tap button.store", "wait 1", "tap store.addball");
            Assert.Equal(7000, controller.counter.values.currency);
            Assert.Equal(2, controller.counter.values.initBalls);
            Assert.Equal("1000", Text(controller.screens.store.addBallPrice));

            // Each ball costs 500 more than the last: 500, then 1000, 1500 and 2000, so 7000 minus
            // 4500 leaves 2500 and initBalls reaches 5.
            Play("tap store.addball", "tap store.addball", "tap store.addball");
            Assert.Equal(2500, controller.counter.values.currency);
            Assert.Equal(5, PlayerPrefs.GetInt("counter.values.initBalls"));

            // A fifth tap past the cap leaves initBalls at 5.
            Play("tap store.addball");
            Assert.Equal(5, controller.counter.values.initBalls);
        }

        [Fact]
        public void StoreVideoGivesCoinsAndBackReturnsToTheGame()
        {
            Seen();
            Play("wait 1", "tap button.play", "wait 2", "tap button.shop", "wait 0.5", "tap store.video");
            Assert.Equal(200, controller.counter.values.currency);
            Assert.Equal(200, PlayerPrefs.GetInt("counter.values.currency"));

            Play("tap store.back", "wait 0.5");
            Assert.Equal(Controller.State.GAME, controller.state);
            Assert.False(controller.screens.store.states.create);
            Assert.True(controller.screens.game.states.create);
        }

        [Fact]
        public void CoinPacksAreGrantedOnlyWhenBillingReportsAPurchase()
        {
            Seen();
            Play("wait 1", "tap button.store", "wait 1", "tap button.coin1", "tap button.coin2", "tap button.coin3");
            Assert.Equal(150, controller.counter.values.currency);

            com.unity3d.player.z.pay = true;
            // The same three taps now add 1600, taking 150 to 1750, once z.pay is set.
            Play("tap button.coin1", "tap button.coin2", "tap button.coin3");
            Assert.Equal(1750, controller.counter.values.currency);
            Assert.Equal(1750, PlayerPrefs.GetInt("counter.values.currency"));

            Play("tap store.ad", "wait 0.5", "tap removead.removeAd");
            Assert.True(AdsManager.Instance.HasRemoveAd());
        }
    }
}
