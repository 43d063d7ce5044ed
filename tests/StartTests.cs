/*
 * Checks the first run: with no promotion time saved, the state is NONE at 0.05 s and PROMOTION by
 * 0.15 s, and dismissing the promotion creates the menu.
 */
using Telretor.Application;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : World
    {
        [Fact]
        public void FirstRunShowsThePromotionThenTheMenu()
        {
            Play("wait 0.05");
            Assert.Equal(Controller.State.NONE, controller.state);

            Play("wait 0.1");
            Assert.Equal(Controller.State.PROMOTION, controller.state);

            Play("wait 4", "tap promotion.back", "wait 1");
            Assert.Equal(Controller.State.MENU, controller.state);
            Assert.True(controller.screens.menu.states.create);
        }
    }
}
