/*
 * Checks the game's scoring, food, shop, jump, pause, leaderboard and pool rules. Each test sets
 * GameManagerController statics directly, places pooled objects at fixed points and advances time
 * with "wait" commands. Every test begins with Running, NewStart, or Seed followed by
 * NewStart(true), so the static reset in NewStart keeps tests apart. Crash is the shared way to
 * end a run.
 */
using System.Linq;
using GameStart;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>The rules and branches the jobs rest on.</summary>
    public class RuleTests
    {
        private static void Crash()
        {
            // y -1.2 is the raccoon's resting height asserted in the jump test, so the stone lies
            // in its path.
            Put("Stone", 0.6f, -1.2f);
            Do("wait 0.05");
            Assert.True(GameManagerController.dead);
        }

        /// <summary>
        /// Each pair sits just below and at a band edge, 490/500 and 1490/1500.
        /// </summary>
        [Theory]
        [InlineData(490, "Achievement1")]
        [InlineData(500, "Achievement2")]
        [InlineData(1490, "Achievement3")]
        [InlineData(1500, "Achievement4")]
        public void ResultArtFollowsTheScoreBand(float score, string art)
        {
            // A record of 100000 means the score is never a new record, so the name board must
            // stay hidden.
            var gm = Running(("record0", 100000f));
            GameManagerController.score = score;
            Crash();
            Do("wait 2.1");
            Assert.Equal(art, gm.achive.sprite.name);
            Assert.False(gm.InputNameBoard.activeSelf);
        }

        [Fact]
        public void JunkFoodKeepsTheSpeedFloorAndTheFourthKills()
        {
            Running();
            // Starting at 3.1, one JunkFood must leave the speed between 3 and 3.006. The 0.006
            // allows for change during the 0.01 wait.
            GameManagerController.speed = 3.1f;
            Put("JunkFood", 0.3f, -0.8f);
            Do("wait 0.01");
            Assert.InRange(GameManagerController.speed, 3, 3.006f);
            GameManagerController.speed = 5;
            // At degree 3 the fourth JunkFood ends the run, and the degree stays at 3.
            GameManagerController.degreeOfObesity = 3;
            Put("JunkFood", 0.3f, -0.8f);
            Do("wait 0.01");
            Assert.True(GameManagerController.dead);
            Assert.Equal(3, GameManagerController.degreeOfObesity);
        }

        [Fact]
        public void GoodFoodMultiplierRules()
        {
            Running();
            // An Apple taken at Mult 3 must leave Mult at 3.
            GameManagerController.Mult = 3;
            Put("Apple", 0.3f, -0.8f);
            Do("wait 0.01");
            Assert.Equal(3, GameManagerController.Mult);
            GameManagerController.degreeOfObesity = 1;
            GameManagerController.Mult = 1;
            // A Carrot at degree 1 and Mult 1 must clear the degree and leave Mult at 1.
            Put("Carrot", 0.3f, -0.8f);
            Do("wait 0.01");
            Assert.Equal((1f, 0f), (GameManagerController.Mult, GameManagerController.degreeOfObesity));
            GameManagerController.degreeOfObesity = 2;
            GameManagerController.Mult = 2;
            var score = GameManagerController.score;
            Put("Gold_Shaker", 0.3f, -0.8f);
            Do("wait 0.01");
            // At Mult 2 the Gold_Shaker must add 300. Up to 2 more is allowed for points scored
            // during the wait.
            Assert.InRange(GameManagerController.score - score, 300, 302);
            // Afterwards Mult must be 2.5, the degree 0 and ShakerScore 5.
            Assert.Equal((2.5f, 0f, 5f), (GameManagerController.Mult, GameManagerController.degreeOfObesity, GameManagerController.ShakerScore));
        }

        [Fact]
        public void ShownScoreCatchesUpByTensWhenFarBehind()
        {
            var gm = Running();
            // The shown score starts at 0. One short wait with the real score 300 far ahead must
            // show 10.
            GameManagerController.score = 300;
            Do("wait 0.01");
            Assert.Equal("10", gm.v_score.text);
        }

        [Fact]
        public void BlankNamesAreRefusedAndANewRecordGoesOnTop()
        {
            // Five records running from 50 down to 10, so a score of 60 beats them all.
            Seed(("record0", 50f), ("player0", "A"), ("record1", 40f), ("player1", "B"), ("record2", 30f), ("player2", "C"),
                 ("record3", 20f), ("player3", "D"), ("record4", 10f), ("player4", "E"), ("showTutorial", 1));
            var gm = NewStart(true);
            Do("wait 0.1", "click Play", "wait 0.6");
            GameManagerController.score = 60;
            Crash();
            // The first Confirm is pressed with nothing typed and the second after typing only
            // spaces. The board must stay up after both.
            Do("wait 2.1", "click Confirm", "type    ", "click Confirm");
            Assert.True(Program.Shown(gm.InputNameBoard));
            Do("type zed", "click Confirm");
            Assert.False(gm.InputNameBoard.activeSelf);
            // The new score goes first, the old ones shift down a place and the lowest (10, E)
            // drops off. The typed "zed" is stored as "ZED".
            Assert.Equal(new[] { GameManagerController.score, 50, 40, 30, 20 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetFloat("record" + i)));
            Assert.Equal(new[] { "ZED", "A", "B", "C", "D" }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetString("player" + i)));
        }

        [Fact]
        public void PoolGrowsWhenItRunsOut()
        {
            NewStart();
            Do("wait 0.1");
            var pool = PoolManager.objectsParent.transform;
            // Pooled copies are children of the pool parent named "Effect". The start holds 2.
            int Copies() => Enumerable.Range(0, pool.childCount).Count(i => pool.GetChild(i).name == "Effect");
            Assert.Equal(2, Copies());
            // A third request while both copies are in use must add one, giving 3 distinct active
            // objects.
            var effects = new[] { Put("Effect", 5, 5), Put("Effect", 5, 5), Put("Effect", 5, 5) };
            Assert.Equal(3, Copies());
            Assert.Equal(3, effects.Distinct().Count());
            Assert.All(effects, e => Assert.True(e.activeSelf));
        }

        [Fact]
        public void ShopWrapsBackwardsAndRefusesWhatTheShakersCannotPay()
        {
            Seed(("shaker_score", 10f));
            var gm = NewStart(true);
            var shop = gm.shop.GetComponent<ShopController>();
            // Prev on the first shop page wraps round to Crown.
            Do("wait 0.1", "click Shop", "click Prev");
            Assert.Equal("Crown", shop.hatImage.sprite.name);
            Assert.Equal("Buy is locked", Do("click Buy"));
            // Calling BuyOrPutOn directly, past the locked button, must still leave 10 shakers,
            // entry 2 of isBuy at 0 and no hat worn.
            shop.BuyOrPutOn();
            Assert.Equal((10f, 0), (GameManagerController.ShakerScore, shop.isBuy[2]));
            Assert.Equal("NoHat", Hat());
        }

        [Fact]
        public void NoJumpInTheMenuInTheAirOrFromAButton()
        {
            NewStart();
            Do("wait 0.1", "tap", "wait 0.2");
            // A tap in the menu must not lift the raccoon off y -1.2, checked to 3 decimals.
            Assert.Equal(-1.2f, Raccoon.position.y, 3);
            Running();
            var body = GameScene.Raccoon.GetComponent<Rigidbody2D>();
            Do("tap", "wait 0.1");
            var rising = body.velocity.y;
            // A second tap 0.1 s after the first must not boost the rise, so vertical speed drops.
            Do("tap", "wait 0.01");
            Assert.True(body.velocity.y < rising);
            // Clicking Pause and unpausing must not count as a jump tap, so the raccoon stays on
            // the ground.
            Do("wait 1", "click Pause", "wait 0.5", "click Pause", "wait 0.2");
            Assert.Equal(-1.2f, Raccoon.position.y, 3);
        }

        [Fact]
        public void NoPauseAfterDeath()
        {
            var gm = Running();
            Crash();
            Assert.Equal("no button Pause on the screen", Do("click Pause"));
            // After death, the Pause button is gone and calling Pause directly must also leave the
            // game unpaused.
            gm.Pause();
            Assert.False(GameManagerController.paused);
        }

        [Fact]
        public void InfoButtonOpensTheTutorialFromTheMenu()
        {
            var gm = NewStart();
            // The tutorial opened from Settings hides the Play button. Closing it returns to the
            // logo and Settings with the run not begun.
            Do("wait 0.1", "click Settings", "click Info");
            Assert.True(Program.Shown(gm.tutorial));
            Assert.Equal("no button Play on the screen", Do("click Play"));
            Do("click CloseTutorial");
            Assert.True(Program.Shown(gm.logo) && Program.Shown(gm.buttonSettings));
            Assert.False(GameManagerController.begin);
        }
    }
}
