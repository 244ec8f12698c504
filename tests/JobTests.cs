/*
 * Plays the game end to end, one test per job: each test may seed stored values with Seed, builds
 * a start with NewStart or Running, drives it with text commands such as "wait 0.1", "click Play",
 * "tap" and "type" through Do or Program.Run, and then asserts on scene objects, sounds, sprites
 * and stored records. Every Seed call comes before the start it is meant for. Much of what is
 * checked sits in static members such as GameManagerController.speed, score and begin, Host.Active
 * and PlayerPrefs, which all tests in the process share. xUnit runs the facts of one class one
 * after another, so two tests never drive these statics at once.
 */
using System;
using System.IO;
using System.Linq;
using GameStart;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>One test a job of the game, played through the start.</summary>
    public class JobTests
    {
        /// <summary>
        /// Read anew on each use, so after the reloads in Job14 it gives the
        /// GameManagerController.instance of that moment, not an object held from before.
        /// </summary>
        private static GameManagerController Gm => GameManagerController.instance;

        [Fact]
        public void Job01_StartShowsMenuWorldRaccoonHatMusicAndShakers()
        {
            // A stored shaker count of 7 must show as the text "7", and the hat index 2 with Crown
            // set to 1 must put the crown on.
            Seed(("shaker_score", 7f), ("current_hat", 2), ("Crown", 1));
            var gm = NewStart(true);
            Do("wait 0.2");
            foreach (var item in new[] { gm.logo, gm.buttonPlay, gm.buttonLeaderboard, gm.buttonSettings, gm.shopButton, gm.buttonExit })
                Assert.True(Program.Shown(item), item.name);
            // The expected x values step by 6.625, the gap Job04 checks: -6.25 + 6.625 = 0.375 and
            // 0.375 + 6.625 = 7, which is where the third entry must sit.
            var platforms = Platforms().Select(p => (p.name, p.transform.position.x, p.transform.position.y)).ToList();
            Assert.Contains(("Block1_upg", -6.25f, -1.7f), platforms);
            Assert.Contains(("Block1_upg", 0.375f, -1.7f), platforms);
            Assert.Equal((7f, -1.7f), (platforms[2].x, platforms[2].y));
            // To 3 decimals the raccoon stands at -1.2, half a unit above the platforms' y of
            // -1.7; Job06 and Job10 compare against this height.
            Assert.Equal(-1.2f, Raccoon.position.y, 3);
            Assert.Equal("Crown", Hat());
            Assert.Equal("Music", Sound(Camera.main));
            Assert.Equal("7", gm.shakerCounter.text);
        }

        [Fact]
        public void Job02_PlaySlidesTheMenuAwayAndStartsTheRun()
        {
            Seed(("showTutorial", 1));
            var gm = NewStart(true);
            Do("wait 0.1");
            var logoY = gm.logo.transform.position.y;
            Do("click Play", "wait 0.3");
            Assert.True(gm.logo.activeSelf);
            // 20 * 30 = 600 units: 0.3 s after the click the logo must be that far up yet still
            // active, and the run not yet begun; by 0.5 s the menu is hidden.
            Assert.True(gm.logo.transform.position.y > logoY + 20 * 30);
            Assert.False(GameManagerController.begin);
            Do("wait 0.2");
            Assert.False(gm.logo.activeSelf || gm.buttonPlay.activeSelf || gm.buttonSettings.activeSelf);
            Assert.True(GameManagerController.begin);
            // A run starts at speed 3; with speed = 3 + 0.005 * score (Job05), the 0.01 margin
            // allows up to 2 points of score by now.
            Assert.InRange(GameManagerController.speed, 3, 3.01f);
            Assert.True(gm.pause.activeSelf && gm.v_score.gameObject.activeSelf && gm.v_multipl.activeSelf && gm.shakerImage.activeSelf);
            Assert.True(gm.butter.isPlaying);
        }

        [Fact]
        public void Job03_FirstPlayShowsTheTutorialOnce()
        {
            // Nothing is seeded, so with no showTutorial stored the first Play must open the
            // tutorial and hold speed at 0; other tests seed showTutorial as 1 to skip it.
            var gm = NewStart();
            Do("wait 0.1", "click Play", "wait 1");
            Assert.True(Program.Shown(gm.tutorial));
            Assert.False(GameManagerController.begin);
            Assert.Equal(0, GameManagerController.speed);
            Do("click CloseTutorial", "wait 0.1");
            Assert.True(GameManagerController.begin);
            // A new start after the tutorial was closed must go straight into the run.
            gm = NewStart(true);
            Do("wait 0.1", "click Play", "wait 1");
            Assert.False(gm.tutorial.activeSelf);
            Assert.True(GameManagerController.begin);
        }

        [Fact]
        public void Job04_TrackScrollsSpawnsDecoratesAndRecyclesPlatforms()
        {
            Seed(("showTutorial", 1));
            NewStart(true);
            // [0] takes the first active generator; keeping only its second prefab makes every
            // platform Block2_upg, so one gap holds between all of them.
            var generator = Host.Active<GeneratorOfPlatforms>()[0];
            generator.platforms = new[] { generator.platforms[1] };
            // The raccoon is switched off before Play, so it plays no part in the 10 s run.
            GameScene.Raccoon.SetActive(false);
            Do("wait 0.1", "click Play", "wait 10");
            var platforms = Platforms();
            Assert.All(platforms, p => Assert.Equal("Block2_upg", p.name));
            for (var i = 1; i < platforms.Count; i++)
                Assert.Equal(6.625f, platforms[i].transform.position.x - platforms[i - 1].transform.position.x, 2);
            // Platforms that have scrolled past must be off the track before their x falls below
            // -15.1.
            Assert.True(platforms[0].transform.position.x >= -15.1f);
            foreach (var platform in platforms)
            {
                // The platform is itself a PoolObject and is filtered out; what is left must be
                // exactly one item, hung under a BonusPoint or TrapPoint child.
                var items = platform.GetComponentsInChildren<PoolObject>().Where(o => o.gameObject != platform).ToList();
                var item = Assert.Single(items);
                Assert.Contains(item.transform.parent.name, new[] { "BonusPoint", "TrapPoint" });
                Assert.Contains(item.tag, new[] { "GoodEat", "BadEat", "trap" });
            }
            var pool = PoolManager.objectsParent.transform;
            var copies = Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(t => t.name == "Block2_upg").ToList();
            Assert.True(copies.Count > 2);
            // More than two copies exist, and at least one inactive copy must rest at x 7, the x
            // of the third platform in Job01.
            Assert.Contains(copies, t => !t.gameObject.activeSelf && t.position.x == 7);
            // Out of copies, the pool grows from its prefab: the items on a live copy do not come along.
            foreach (var copy in copies) if (!copy.gameObject.activeSelf) Put("Block2_upg", 20, -1.7f);
            // A live platform whose only PoolObject is its own gets a JunkFood under the first
            // child of its bonus, so no live copy is left without an item.
            foreach (var platform in Platforms())
                if (platform.GetComponentsInChildren<PoolObject>().Length == 1)
                    Put("JunkFood", 0, 0).transform.SetParent(platform.GetComponent<PlatformScroller>().bonus.transform.GetChild(0));
            // Assert.Single counts the platform's own PoolObject, so one entry means this copy
            // carries no item.
            Assert.Single(Put("Block2_upg", 20, -1.7f).GetComponentsInChildren<PoolObject>());
            // 13.25 is twice the platform gap of 6.625: the three background pieces must lie that
            // far apart, the leftmost no further left than -13.5.
            var pieces = GameScene.Background.GetComponent<BackGround_Changer>().children.Select(t => t.position.x).OrderBy(x => x).ToList();
            Assert.Equal(13.25f, pieces[1] - pieces[0], 2);
            Assert.Equal(13.25f, pieces[2] - pieces[1], 2);
            Assert.True(pieces[0] >= -13.5f);
        }

        [Fact]
        public void Job05_ScoreAndSpeedGrowWithTheFrames()
        {
            var gm = Running();
            Do("wait 1");
            var score = GameManagerController.score;
            // After 1 s the score must be 5 to 8, and speed must equal 3 + 0.005 * score to 3
            // decimals: 6 points give 3.03.
            Assert.InRange(score, 5, 8);
            Assert.Equal(3 + 0.005f * score, GameManagerController.speed, 3);
            Assert.Equal(score.ToString(), gm.v_score.text);
        }

        [Fact]
        public void Job06_TapJumpsAndTheRaccoonLandsAgain()
        {
            Running();
            Do("tap", "wait 0.1");
            // 0.1 s after the tap the raccoon must be above -0.7, more than 0.5 over its resting
            // -1.2; after another second it is back at -1.2.
            Assert.True(Raccoon.position.y > -0.7f);
            Assert.Equal("Jump", Sound(Raccoon));
            Do("wait 1");
            Assert.Equal(-1.2f, Raccoon.position.y, 3);
        }

        [Fact]
        public void Job07_GoodFoodFeedsScoreShakersSpeedAndMultiplier()
        {
            var gm = Running();
            float score = GameManagerController.score, speed = GameManagerController.speed;
            Put("Apple", 0.3f, -0.8f);
            Do("wait 0.01");
            // One apple adds 50 points and 0.25 speed; the extra 1 and 0.006 leave room for the
            // 0.01 s of normal growth, where one point adds 0.005 speed.
            Assert.InRange(GameManagerController.score - score, 50, 51);
            Assert.InRange(GameManagerController.speed - speed, 0.25f, 0.256f);
            Assert.Equal(1, GameManagerController.ShakerScore);
            // One good food must leave the shaker count at 1 and the multiplier at 1.5.
            Assert.Equal(1.5f, GameManagerController.Mult);
            Assert.Equal("Eat", Sound(gm));
            // Exactly one effect is active right after the pick-up and none 0.35 s later, so it
            // lives less than that.
            Assert.Single(Host.Active<Effect_To_Pool>());
            Do("wait 0.35");
            Assert.Empty(Host.Active<Effect_To_Pool>());
        }

        [Fact]
        public void Job08_JunkFoodSlowsFattensAndResetsTheMultiplier()
        {
            var gm = Running();
            // Multiplier 2 and speed 4 are set by hand so the junk food's effects show: speed must
            // drop by 0.25 to 3.75, plus at most 0.006 of growth, and the multiplier fall to 1.
            GameManagerController.Mult = 2;
            GameManagerController.speed = 4;
            var junk = Put("JunkFood", 0.3f, -0.8f);
            // Burger is the junk sprite before any biome change; Job15 expects Fries once the
            // candy biome starts.
            Assert.Equal("Burger", junk.GetComponent<SpriteRenderer>().sprite.name);
            Do("wait 0.01");
            Assert.InRange(GameManagerController.speed, 3.75f, 3.756f);
            Assert.Equal(1, GameManagerController.degreeOfObesity);
            Assert.Equal(1, GameManagerController.Mult);
            Assert.Equal("Hit", Sound(gm));
            Assert.False(junk.activeSelf);
        }

        [Fact]
        public void Job09_StoneEndsTheRunWithAKnockback()
        {
            Running();
            // The stone is put at the raccoon's resting height of -1.2.
            Put("Stone", 0.6f, -1.2f);
            Do("wait 0.1");
            Assert.True(GameManagerController.dead);
            // Speed -2 is the knockback; 0.1 s in, the raccoon must already be above -1.1, and 0.8
            // s later speed must be back at 0.
            Assert.Equal(-2, GameManagerController.speed);
            Assert.True(Raccoon.position.y > -1.1f);
            Assert.Equal("Hit1", Sound(GameScene.Raccoon.GetComponent<RaccoonController>().sideChecker));
            Do("wait 0.8");
            Assert.Equal(0, GameManagerController.speed);
        }

        [Fact]
        public void Job10_HoleSwallowsTheRaccoon()
        {
            Running();
            Put("Hole", 0.2f, -1.2f);
            Do("wait 0.06");
            Assert.True(GameManagerController.dead2);
            // Unlike the stone, the hole stops the track at once (speed 0) and must hold the
            // raccoon at the hole's x of 0.2 to 3 decimals.
            Assert.Equal(0, GameManagerController.speed);
            Assert.Equal(0.2f, Raccoon.position.x, 3);
            Do("wait 0.95");
            Assert.Equal("Falling", Sound(Raccoon));
            // By 0.06 + 0.95 + 2.2 = 3.21 s after the hole was put, the raccoon must be at y -3.
            Do("wait 2.2");
            Assert.Equal(-3, Raccoon.position.y, 3);
        }

        [Fact]
        public void Job11_ANewRecordAsksForTheNameThenShowsTheResult()
        {
            var gm = Running();
            Do("wait 0.5");
            Put("Stone", 0.6f, -1.2f);
            Do("wait 0.1");
            Assert.False(gm.pause.activeSelf);
            Do("wait 1.8");
            // The name board must still be hidden 0.1 + 1.8 = 1.9 s after the stone and shown by
            // 2.1 s.
            Assert.False(gm.InputNameBoard.activeSelf);
            Do("wait 0.2");
            Assert.True(Program.Shown(gm.InputNameBoard));
            // Fourteen letters are typed but only the first 10 stay; Confirm must save them
            // upper-cased as player0, with the score as record0.
            Do("type abcdefghijklmn");
            Assert.Equal("abcdefghij", gm.InputText.text);
            Do("click Confirm", "wait 1.5");
            Assert.False(gm.InputNameBoard.activeSelf);
            Assert.True(Program.Shown(gm.endGametable));
            // The result table's localPosition y must be under 10 by 1.5 s after Confirm.
            Assert.True(gm.endGametable.transform.localPosition.y < 10);
            Assert.Equal(GameManagerController.score.ToString(), gm.endGameCurrentScore.text);
            Assert.Equal("ABCDEFGHIJ", PlayerPrefs.GetString("player0"));
            Assert.Equal(GameManagerController.score, PlayerPrefs.GetFloat("record0"));
        }

        [Fact]
        public void Job12_LeaderboardShowsTheSavedRecords()
        {
            // Two records are seeded in slots 0 and 1; the third row must show "---" for an empty
            // slot.
            Seed(("record0", 300f), ("player0", "BOB"), ("record1", 100f), ("player1", "AL"));
            var gm = NewStart(true);
            Do("wait 0.1", "click Leaderboard");
            Assert.False(gm.logo.activeSelf);
            Assert.Equal(new[] { "300", "100", "---" }, gm.leaderBoardScores.Take(3).Select(t => t.text));
            Assert.Equal(new[] { "BOB", "AL", "---" }, gm.leaderBoardNames.Take(3).Select(t => t.text));
            Do("click CloseLeaderboard");
            Assert.False(gm.leaderBoardImage.activeSelf);
            Assert.True(gm.logo.activeSelf);
        }

        [Fact]
        public void Job13_PauseFreezesTheRunAndShowsTheScores()
        {
            var gm = Running(("record0", 2000f));
            Do("click Pause");
            Assert.Equal(0, Time.timeScale);
            // Do returns the start's reply as text; a second Pause straight after the first must
            // be refused with this message, while the one after 1 s is accepted.
            Assert.Equal("Pause is locked", Do("click Pause"));
            var score = GameManagerController.score;
            var x = Platforms()[0].transform.position.x;
            Do("wait 1");
            Assert.Equal(score, GameManagerController.score);
            // With time scale 0 neither the score nor the first platform's x may change over a
            // full second.
            Assert.Equal(x, Platforms()[0].transform.position.x);
            Assert.Equal(score.ToString(), gm.pauseCurrentScore.text);
            // The better score shows the seeded record0 of 2000, while the current one shows the
            // frozen score.
            Assert.Equal("2000", gm.pauseBetterScore.text);
            Assert.True(gm.pauseMenu.transform.localPosition.y < 10);
            Do("click Pause", "wait 1");
            Assert.Equal(1, Time.timeScale);
            Assert.False(gm.pauseMenu.activeSelf);
            Assert.True(GameManagerController.score > score);
        }

        [Fact]
        public void Job14_RestartAndMenuReloadTheSceneKeepingTheCamera()
        {
            Running();
            // The camera is kept across the restart: the same instance, only one active, and its
            // music still playing.
            var camera = CameraController.instance;
            Do("click Pause", "wait 0.5", "click Restart", "wait 0.2");
            Assert.Same(camera, CameraController.instance);
            Assert.Single(Host.Active<CameraController>());
            Assert.Equal("Music", Sound(camera));
            // The restarted scene must skip the menu and wait at speed 0 until a tap begins the
            // run at about 3.
            Assert.False(Gm.logo.activeSelf);
            Assert.Equal(0, GameManagerController.speed);
            Do("tap", "wait 0.1");
            Assert.True(GameManagerController.begin);
            Assert.InRange(GameManagerController.speed, 3, 3.01f);
            // Menu, unlike Restart, must bring the logo and Play button back and leave the run not
            // begun.
            Do("click Pause", "wait 0.5", "click Menu", "wait 0.1");
            Assert.True(Program.Shown(Gm.logo) && Program.Shown(Gm.buttonPlay));
            Assert.False(GameManagerController.begin);
        }

        [Fact]
        public void Job15_ScoreMilestonesChangeTheBiome()
        {
            var gm = Running();
            // The score is set directly; one 0.01 s step must be enough for 1000 to switch to
            // forestToCandy with its music, art and animator flags.
            GameManagerController.score = 1000;
            Do("wait 0.01");
            Assert.Equal(Biom.forestToCandy, GameManagerController.biom);
            Assert.False(gm.butter.isPlaying);
            Assert.True(gm.straw.isPlaying);
            Assert.Equal("Background_candy", GameScene.Background.GetComponent<BackgroundSpriteChange>().bg2[0].sprite.name);
            Assert.True(GameScene.Background.GetComponent<Animator>().GetBool("bg1ToBg2"));
            Assert.True(Camera.main.GetComponent<Animator>().GetBool("forestToCandy"));
            Assert.Equal("Block_candy", Platforms()[1].GetComponent<PlatformScroller>().sprRendBlock2.sprite.name);
            Assert.Equal("Fries", Put("JunkFood", 5, 5).GetComponent<SpriteRenderer>().sprite.name);
            // 2500 moves on to candyToSpace, where the star music replaces the straw and the stone
            // shows Rock_space.
            GameManagerController.score = 2500;
            Do("wait 0.01");
            Assert.Equal(Biom.candyToSpace, GameManagerController.biom);
            Assert.True(gm.star.isPlaying && !gm.straw.isPlaying);
            Assert.Equal("Rock_space", Put("Stone", 5, 5).GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void Job16_ButterfliesFollowTheSpeed()
        {
            var gm = Running();
            Do("wait 0.32");
            var range = gm.butter.velocityOverLifetime.x;
            // The butterflies' x range must run from -(speed - 1) to -speed, to 1 decimal: at
            // speed 3.01 that is -2.01 to -3.01.
            Assert.Equal(-(GameManagerController.speed - 1), range.constantMin, 1);
            Assert.Equal(-GameManagerController.speed, range.constantMax, 1);
            Put("Stone", 0.6f, -1.2f);
            Do("wait 0.35");
            range = gm.butter.velocityOverLifetime.x;
            // 0.35 s after the stone, the range must be the fixed -0.5 to 0.5.
            Assert.Equal((-0.5f, 0.5f), (range.constantMin, range.constantMax));
        }

        [Fact]
        public void Job17_ShopSellsHatsThatStayBought()
        {
            Seed(("shaker_score", 10f));
            var gm = NewStart(true);
            var shop = gm.shop.GetComponent<ShopController>();
            var buy = shop.confirm.GetComponent<Button>();
            Do("wait 0.1", "click Shop");
            Assert.True(Program.Shown(gm.shop));
            Assert.Equal("10", gm.shakerCounter.text);
            Do("click Next");
            // With 10 shakers the Cap at 5 can be bought, so Buy is usable; the Crown at 20 is
            // not.
            Assert.Equal(("Cap", "5", "Buy_en", true), (shop.hatImage.sprite.name, shop.price.text, shop.confirm.sprite.name, buy.interactable));
            Do("click Next");
            Assert.Equal(("Crown", "20", false), (shop.hatImage.sprite.name, shop.price.text, buy.interactable));
            Do("click Next");
            // The third Next reaches NoHat, where the confirm button is hidden.
            Assert.Equal("NoHat", shop.hatImage.sprite.name);
            Assert.False(shop.confirm.gameObject.activeSelf);
            // Two Prevs return to the Cap; buying it leaves 10 - 5 = 5 shakers and puts it on,
            // hiding the confirm button.
            Do("click Prev", "click Prev", "click Buy");
            Assert.Equal(5, GameManagerController.ShakerScore);
            Assert.Equal("Cap", Hat());
            Assert.False(shop.confirm.gameObject.activeSelf);
            Do("click Prev");
            // One more Prev from the worn Cap must show PutOn_en, usable, instead of Buy.
            Assert.Equal(("PutOn_en", true), (shop.confirm.sprite.name, buy.interactable));
            Do("click CloseShop");
            Assert.True(gm.logo.activeSelf && !gm.shop.activeSelf);
            gm = NewStart(true);
            Do("wait 0.1");
            Assert.Equal("Cap", Hat());
            Assert.Equal("5", gm.shakerCounter.text);
            // After a new start the Cap is still worn, 5 shakers remain and the bought flag at
            // slot 1 is still 1.
            Assert.Equal(1, gm.shop.GetComponent<ShopController>().isBuy[1]);
        }

        [Fact]
        public void Job18_SettingsTurnTheSoundOffForGood()
        {
            var gm = NewStart();
            Do("wait 0.1", "click Settings");
            Assert.True(Program.Shown(gm.setAndInfo));
            // Opening settings must play Click while sound is on; after Volume, neither the
            // camera's music nor a second Settings click makes a sound.
            Assert.Equal("Click", Sound(gm));
            Do("click Volume");
            Assert.False(CameraController.audioEnabled);
            Assert.Null(Sound(Camera.main));
            var volume = gm.setAndInfo.transform.GetChild(0).GetComponent<Image>();
            Assert.Equal("VolumeOff", volume.sprite.name);
            // A tap must close settings; the 0.6 s wait comes before Settings is clicked again.
            Do("tap");
            Assert.False(gm.setAndInfo.activeSelf);
            Do("wait 0.6", "click Settings");
            Assert.Null(Sound(gm));
            gm = NewStart(true);
            Do("wait 0.1");
            // The sound stays off after a new start, with the volume image still on VolumeOff.
            Assert.Null(Sound(Camera.main));
            Assert.Equal("VolumeOff", gm.setAndInfo.transform.GetChild(0).GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void Job19_RussianSystemLanguageShowsRussianArt()
        {
            // The old LANG is saved so the finally block can put it back even when an assert
            // fails; restoring null removes the variable.
            var lang = Environment.GetEnvironmentVariable("LANG");
            try
            {
                // A Russian LANG must switch Play and Buy to their _ru art; an English LANG on the
                // next start must bring back Play_en.
                Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
                Seed(("shaker_score", 10f));
                var gm = NewStart(true);
                Do("wait 0.1", "click Shop", "click Next");
                Assert.Equal("Play_ru", gm.buttonPlay.GetComponent<Image>().sprite.name);
                Assert.Equal("Buy_ru", gm.shop.GetComponent<ShopController>().confirm.sprite.name);
                Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
                gm = NewStart();
                Do("wait 0.1");
                Assert.Equal("Play_en", gm.buttonPlay.GetComponent<Image>().sprite.name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", lang);
            }
        }

        [Fact]
        public void Job20_ExitQuitsTheGame()
        {
            NewStart();
            var output = new StringWriter();
            // Program.Run reads its commands from this reader and writes to output, so the test
            // can read back everything the run printed.
            Program.Run(new StringReader("click Exit\ntap\n"), output);
            Assert.True(Host.quitting);
            Assert.EndsWith("the game has quit", output.ToString().Trim());
            // Splitting on "== " and skipping the text before the first marker leaves one piece
            // per marker, so exactly one marker may appear.
            Assert.Single(output.ToString().Split("== ").Skip(1));
        }
    }
}
