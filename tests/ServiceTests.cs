/*
 * xUnit facts on the banner, rewarded video and leaderboard, driven through Play and read back
 * from the banner flag, the controller, Social and the printed log.
 */
using Telretor.Application;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServiceTests : World
    {
        [Fact]
        public void TheBannerShowsOnlyInTheGameAndAFailedVideoGivesNothing()
        {
            Seen();
            // The banner is up in the game and down in the store and menu; a failed video adds no
            // coins and shows a not-ready message.
            Play("wait 1", "tap button.play", "wait 2");
            Assert.True(com.unity3d.player.z.banner);

            com.unity3d.player.z.fail = true;
            Play("tap button.freeCoin", "wait 0.5");
            Assert.Equal(150, controller.counter.values.currency);
            Assert.Equal("Reward based video ad is not ready yet", Text(controller.screens.msgUi.txtMsg));

            Play("tap button.shop", "wait 0.5");
            Assert.False(com.unity3d.player.z.banner);
            Play("tap store.back", "wait 0.5");
            Assert.True(com.unity3d.player.z.banner);

            Play("tap button.pause", "wait 0.5", "tap pause.menu", "wait 1");
            Assert.False(com.unity3d.player.z.banner);
        }

        [Fact]
        public void ANewBestGoesToTheLeaderboardWhichShowsIt()
        {
            Seen();
            // A shot followed by eight seconds sets a best above 0, which is posted to the score
            // leaderboard and shown from the pause screen.
            Play("wait 1", "tap button.play", "wait 2", "press 300", "release", "wait 8");
            int best = controller.counter.values.score.best;
            Assert.True(best > 0);
            Assert.True(Social.localUser.authenticated);
            Assert.Equal(best, Social.scores[GPGSIds.leaderboard_score_rank]);

            Play("tap button.pause", "wait 0.5", "tap pause.services");
            Assert.Contains("Leaderboard " + GPGSIds.leaderboard_score_rank + ": " + best, printed.ToString());
        }
    }
}
