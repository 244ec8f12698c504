/*
 * Builds the Game scene in code: Register hands Build to SceneManager, and every load of the scene
 * runs Build again. Build empties the shared tables, then makes the camera, the manager, the event
 * system, the UI under Canvas and the world, and sets each script's fields as each object is made.
 * Wire records every button's action in Clicks, and the three full-screen panels go into Overlays.
 * Program reads both tables, plus the static Canvas, Raccoon, Background and Butterflies handles,
 * to find buttons and print the screen. Pooled objects are built as inactive prefabs and handed to
 * PoolSetup through a non-public field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// The game's scene, built in code as the engine would load it: every object the scripts use,
    /// their fields set as the scene file would set them. Art and sounds are named blank placeholders.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Register files Build under this key, and Program.Boot passes the same name to Host.Boot
        /// to load it.
        /// </summary>
        public const string Name = "Game";
        /// <summary>
        /// Layer numbers become masks by shifting. Ground objects sit on layer 8, which gives the
        /// raccoon's ground mask 1 &lt;&lt; 8 = 256. The raccoon sits on layer 9, which gives
        /// food's player mask 1 &lt;&lt; 9 = 512.
        /// </summary>
        public const int GroundLayer = 8, PlayerLayer = 9;
        /// <summary>
        /// These are half of a 1080 by 1920 canvas placed at the origin. Program.Shown counts a UI
        /// object as off-screen when its world x goes past 540 or its world y goes past 960, either
        /// way.
        /// </summary>
        public const float CanvasHalfWidth = 540, CanvasHalfHeight = 960;

        // What the buttons' click events call, as wired in the scene.
        public static readonly Dictionary<Button, Action> Clicks = new Dictionary<Button, Action>();
        // Full-screen panels: they hide what the canvas draws before them.
        public static readonly List<GameObject> Overlays = new List<GameObject>();
        /// <summary>
        /// Handles for the text screen, replaced on every build: Canvas roots the UI walk, Raccoon
        /// gives the position and hat, and Background gives its pieces.
        /// </summary>
        public static GameObject Canvas, Raccoon, Background, Butterflies;

        /// <summary>
        /// This must run before Host.Boot loads Name, because the loader looks up the builder by
        /// that name; Program.Boot calls it first.
        /// </summary>
        public static void Register()
        {
            SceneManager.Register(Name, Build);
        }

        private static void Build()
        {
            // Build runs on every load, including a reload, so both tables are emptied first.
            // Otherwise the last load's buttons and panels would stay listed beside the new ones.
            Clicks.Clear();
            Overlays.Clear();

            var camera = Make("Main Camera", null, 0, 0);
            // The tag lets Camera.main find this camera; the camera's own AudioSource loops the
            // Music clip.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<Animator>();
            var music = camera.AddComponent<AudioSource>();
            music.clip = Clip("Music");
            music.loop = true;
            camera.AddComponent<CameraController>();

            var managerObject = Make("GameManager", null, 0, 0);
            managerObject.AddComponent<AudioSource>();
            var gm = managerObject.AddComponent<GameManagerController>();
            // The clip order sets the indices: Eat is 0, Hit is 1 and Click is 2. Wire plays index
            // 2 after each click.
            gm.clips = new[] { Clip("Eat"), Clip("Hit"), Clip("Click") };

            Make("EventSystem", null, 0, 0).AddComponent<EventSystem>();

            // BuildUi must come first. BuildWorld gives the raccoon's hat renderer to the
            // ShopController that BuildUi adds to gm.shop, and gm.shop would still be unset
            // otherwise.
            BuildUi(gm);
            BuildWorld(gm);
        }

        private static void BuildUi(GameManagerController gm)
        {
            // Every UI object is made under this canvas, which sits at the origin. Program.Shown
            // and the screen print both start from its children.
            Canvas = Make("Canvas", null, 0, 0, true);
            gm.logo = Picture("Logo", Canvas, 0, 500);
            // Exit hangs under the logo, so it shows and hides with it. Its offset of (380, 250)
            // from the logo at (0, 500) puts it at (380, 750).
            gm.buttonExit = Wire(Picture("Exit", gm.logo, 380, 250), gm, gm.ExitGame);
            gm.buttonPlay = Wire(Picture("Play", Canvas, 0, 0), gm, gm.Play);
            gm.buttonLeaderboard = Wire(Picture("Leaderboard", Canvas, 0, -200), gm, gm.LeaderBoardSetScore);
            // Settings is wired further down, once its SettingButtonController exists, because its
            // click action is that controller's Changer.
            gm.buttonSettings = Picture("Settings", Canvas, 0, -400);
            gm.shopButton = Wire(Picture("Shop", Canvas, 0, -600), gm, gm.ShowShop);

            // The settings panel starts hidden, beside the Settings button at (0, -400), and the
            // controller's buttons field points at it.
            gm.setAndInfo = Picture("SettingsPanel", Canvas, 250, -400, false);
            var settings = gm.buttonSettings.AddComponent<SettingButtonController>();
            Wire(gm.buttonSettings, gm, settings.Changer);
            settings.buttons = gm.setAndInfo;
            settings.volOn = Art("VolumeOn");
            settings.volOff = Art("VolumeOff");
            // Volume and Info sit 60 either side of the panel's centre, so their world x values
            // are 190 and 310.
            settings.volumeOnOff = Wire(Picture("Volume", gm.setAndInfo, -60, 0), gm, settings.Volume);
            Wire(Picture("Info", gm.setAndInfo, 60, 0), gm, gm.ShowTutorial);

            // The pause and result panels share the spot (0, 155), start hidden, and each gets its
            // own Restart and Menu buttons. Because those names repeat, the click command takes
            // the first one that is shown.
            gm.pauseMenu = Picture("PausePanel", Canvas, 0, 155, false);
            gm.pauseCurrentScore = Label("PauseScore", gm.pauseMenu, 0, 100, "");
            gm.pauseBetterScore = Label("PauseBest", gm.pauseMenu, 0, 0, "");
            RestartAndMenu(gm, gm.pauseMenu);

            gm.endGametable = Picture("ResultTable", Canvas, 0, 155, false);
            gm.endGameCurrentScore = Label("ResultScore", gm.endGametable, 0, 100, "");
            // achive is the Image on this picture, and achiveSprites lists four sprites kept for
            // it.
            gm.achive = Picture("Achievement", gm.endGametable, 0, 0).GetComponent<Image>();
            gm.achiveSprites = new[] { Art("Achievement1"), Art("Achievement2"), Art("Achievement3"), Art("Achievement4") };
            RestartAndMenu(gm, gm.endGametable);

            gm.InputNameBoard = Picture("NameBoard", Canvas, 0, 0, false);
            // The field is active itself, so it is seen only while NameBoard is shown; the type
            // command checks exactly that.
            gm.InputText = Make("NameField", gm.InputNameBoard, 0, 50, true).AddComponent<InputField>();
            Wire(Picture("Confirm", gm.InputNameBoard, 0, -150), gm, gm.ConfirmName);

            gm.leaderBoardImage = Picture("LeaderboardPanel", Canvas, 0, 0, false);
            gm.leaderBoardScores = new Text[5];
            gm.leaderBoardNames = new Text[5];
            // There are five rows. y = 300 - 100 * i gives 300, 200, 100, 0 and -100. Scores sit
            // at x -150 and names at x 150, and all start as ---.
            for (var i = 0; i < 5; i++)
            {
                gm.leaderBoardScores[i] = Label("Score" + (i + 1), gm.leaderBoardImage, -150, 300 - 100 * i, "---");
                gm.leaderBoardNames[i] = Label("Name" + (i + 1), gm.leaderBoardImage, 150, 300 - 100 * i, "---");
            }
            Wire(Picture("CloseLeaderboard", gm.leaderBoardImage, 0, -300), gm, gm.CloseLeaderBoard);

            gm.shop = Picture("ShopPanel", Canvas, 0, 0, false);
            var shop = gm.shop.AddComponent<ShopController>();
            // Each hat's index equals its place in the array: NoHat is 0 at price 0, Cap is 1 at
            // price 5, and Crown is 2 at price 20.
            shop.hatItems = new[] { Hat("NoHat", 0, 0), Hat("Cap", 1, 5), Hat("Crown", 2, 20) };
            shop.hatImage = Picture("HatPicture", gm.shop, 0, 200).GetComponent<Image>();
            shop.price = Label("Price", gm.shop, 0, 50, "");
            // shop.confirm keeps the Buy button's Image rather than its object. The four sprites
            // below are the Russian and English buy and put-on pictures kept beside it.
            shop.confirm = Wire(Picture("Buy", gm.shop, 0, -100), gm, shop.BuyOrPutOn).GetComponent<Image>();
            shop.buyRu = Art("Buy_ru");
            shop.putOnRu = Art("PutOn_ru");
            shop.buyEn = Art("Buy_en");
            shop.putOnEn = Art("PutOn_en");
            // Prev and Next flank the hat picture at x -300 and 300, level with its y of 200.
            Wire(Picture("Prev", gm.shop, -300, 200), gm, shop.PrevHat);
            Wire(Picture("Next", gm.shop, 300, 200), gm, shop.NextHat);
            Wire(Picture("CloseShop", gm.shop, 0, -300), gm, gm.CloseShop);

            gm.tutorial = Picture("Tutorial", Canvas, 0, 0, false);
            Wire(Picture("CloseTutorial", gm.tutorial, 0, -300), gm, gm.CloseTutorial);

            // The counters are drawn above the full-screen panels: the shop shows the shakers.
            gm.v_score = Label("Score", Canvas, 0, 880, "0");
            // Label makes the score active, so it is switched off here to start hidden like the
            // other counters.
            gm.v_score.gameObject.SetActive(false);
            gm.v_multipl = Picture("Multiplier", Canvas, 250, 880, false);
            gm.v_multipl.AddComponent<Animator>();
            // The icon starts hidden. The Shakers label is its child 80 to the right, so it shows
            // only with the icon.
            gm.shakerImage = Picture("ShakerIcon", Canvas, -300, 880, false);
            gm.shakerCounter = Label("Shakers", gm.shakerImage, 80, 0, "0");
            gm.pauseSpr = Art("PauseIcon");
            gm.resumeSpr = Art("ResumeIcon");
            gm.pause = Wire(Picture("Pause", Canvas, 460, 880, false), gm, gm.Pause);
            // Picture gave Pause the sprite named Pause; this replaces it with pauseSpr, the
            // PauseIcon sprite.
            gm.pause.GetComponent<Image>().sprite = gm.pauseSpr;
            // Only these three panels hide anything, and each hides the canvas children made
            // before it. The menu and the settings, pause, result and name panels count as hidden
            // under any of them. The later ones also cover the earlier: tutorial over shop, and
            // shop over leaderboard.
            Overlays.AddRange(new[] { gm.leaderBoardImage, gm.shop, gm.tutorial });

            // Each LangItem pairs a menu button's Image with sprites named after the button, such
            // as Play_ru and Play_en for Play.
            gm.langItems = new[] { Lang(gm.buttonPlay), Lang(gm.buttonLeaderboard), Lang(gm.buttonSettings), Lang(gm.shopButton) };
        }

        private static void BuildWorld(GameManagerController gm)
        {
            // The arguments are name, high and anchors. Block1 is low and plain, Block2 is low
            // with bonus and trap points, and Block3 is high and plain.
            var block1 = Platform("Block1_upg", false, false);
            var block2 = Platform("Block2_upg", false, true);
            var block3 = Platform("Block3_upg", true, false);
            // goodEat keeps this order: Apple, Carrot, Berry, Gold_Shaker. The pool list below
            // picks them by index.
            var goodEat = new[] { Food("Apple"), Food("Carrot"), Food("Berry"), Food("Gold_Shaker") };
            var badEat = Junk();
            var hole = Prefab("Hole", "trap");
            // A thin trigger box, 0.8 by 0.2, reports overlaps with the hole without blocking
            // movement.
            var holeBox = hole.AddComponent<BoxCollider2D>();
            holeBox.isTrigger = true;
            holeBox.size = new Vector2(0.8f, 0.2f);
            hole.AddComponent<HoleScript>();
            var stone = Stone();
            var effect = Prefab("Effect", "Effect");
            effect.AddComponent<Effect_To_Pool>();

            var pools = new List<PoolManager.PoolPart>();
            // There are eleven pools, one per prefab. Each is built from the prefab's PoolObject
            // with count 2, and Prefab adds that PoolObject to every one of them.
            foreach (var prefab in new[] { block1, block2, block3, goodEat[0], goodEat[1], goodEat[2], goodEat[3], badEat, hole, stone, effect })
                pools.Add(new PoolManager.PoolPart { prefab = prefab.GetComponent<PoolObject>(), count = 2 });
            var setup = Make("PoolSetup", null, 0, 0).AddComponent<PoolSetup>();
            // pools is a non-public instance field of PoolSetup, so it is set by reflection. If
            // the field is renamed or made public, GetField finds nothing and SetValue throws.
            typeof(PoolSetup).GetField("pools", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setup, pools.ToArray());

            // The generator stands at x 7, right of the raccoon at x 0. It gets the same prefabs
            // that the pools copy.
            var generator = Make("Generator", null, 7, -1.7f).AddComponent<GeneratorOfPlatforms>();
            generator.platforms = new[] { block1, block2, block3 };
            generator.goodEat = goodEat;
            generator.badEat = badEat;
            generator.hole = hole;
            generator.stone = stone;

            Raccoon = Make("Raccoon", null, 0, -1.2f);
            // The Player tag and PlayerLayer are what food's maskPlayer selects.
            Raccoon.tag = "Player";
            Raccoon.layer = PlayerLayer;
            var body = Raccoon.AddComponent<Rigidbody2D>();
            body.gravityScale = 3;
            body.mass = 0.2f;
            var capsule = Raccoon.AddComponent<CapsuleCollider2D>();
            // The 0.8-high capsule is raised by 0.4, half its height. Its bottom therefore sits at
            // the raccoon's origin and its top at 0.8.
            capsule.size = new Vector2(0.5f, 0.8f);
            capsule.offset = new Vector2(0, 0.4f);
            Raccoon.AddComponent<Animator>();
            Raccoon.AddComponent<AudioSource>();
            var raccoon = Raccoon.AddComponent<RaccoonController>();
            // 1 << 8 = 256 selects only GroundLayer, which holds the platforms and stones.
            raccoon.whatIsGround = 1 << GroundLayer;
            raccoon.falling = Clip("Falling");
            raccoon.jumping = Clip("Jump");
            raccoon.hit1 = Clip("Hit1");
            raccoon.hit2 = Clip("Hit2");
            // SideChecker is the raccoon's first child, 0.35 ahead and 0.3 up, with its own
            // AudioSource.
            var sideChecker = Make("SideChecker", Raccoon, 0.35f, 0.3f);
            sideChecker.AddComponent<AudioSource>();
            raccoon.sideChecker = sideChecker.transform;
            // Hat is made second, so it is child 1, which Program.Screen reads for the hat's
            // sprite. At y 0.9 it sits just above the capsule's top of 0.8.
            gm.shop.GetComponent<ShopController>().characterHat = Make("Hat", Raccoon, 0, 0.9f).AddComponent<SpriteRenderer>();

            Background = Make("Background", null, 0, 0);
            Background.AddComponent<Animator>();
            var changer = Background.AddComponent<BackGround_Changer>();
            var sprites = Background.AddComponent<BackgroundSpriteChange>();
            sprites.forest = Art("Background_forest");
            sprites.candy = Art("Background_candy");
            sprites.space = Art("Background_space");
            changer.children = new Transform[3];
            sprites.bg1 = new SpriteRenderer[3];
            sprites.bg2 = new SpriteRenderer[3];
            // Three pieces stand side by side at x 0, 13.25 and 26.5. Each has a gravity-free
            // body, a Back renderer starting on the forest sprite, and a Front renderer with an
            // Animator and no sprite yet.
            for (var i = 0; i < 3; i++)
            {
                var piece = Make("Background" + i, Background, 13.25f * i, 0);
                piece.AddComponent<Rigidbody2D>().gravityScale = 0;
                changer.children[i] = piece.transform;
                sprites.bg1[i] = Make("Back", piece, 0, 0).AddComponent<SpriteRenderer>();
                sprites.bg1[i].sprite = sprites.forest;
                var front = Make("Front", piece, 0, 0);
                sprites.bg2[i] = front.AddComponent<SpriteRenderer>();
                front.AddComponent<Animator>();
            }

            Butterflies = Make("Butterflies", null, 0, 2);
            // All three particle systems start at y 2. The manager keeps them as butter, straw and
            // star, and the screen lists those that are playing.
            gm.butter = Butterflies.AddComponent<ParticleSystem>();
            Butterflies.AddComponent<ButterFlyController>();
            gm.straw = Make("Straws", null, 0, 2).AddComponent<ParticleSystem>();
            gm.star = Make("Stars", null, 0, 2).AddComponent<ParticleSystem>();
        }

        private static GameObject Platform(string name, bool high, bool anchors)
        {
            // Platforms stay Untagged; the ground mask finds them by GroundLayer.
            var platform = Prefab(name, "Untagged");
            platform.layer = GroundLayer;
            platform.AddComponent<Rigidbody2D>().gravityScale = 0;
            platform.AddComponent<Animator>();
            var box = platform.AddComponent<BoxCollider2D>();
            // Every platform is 6.625 wide. A low one has height 1 centred on the origin, spanning
            // -0.5 to 0.5. A high one has height 2 raised by 0.5, spanning -0.5 to 1.5, so both
            // share a bottom edge.
            box.size = new Vector2(6.625f, high ? 2 : 1);
            box.offset = new Vector2(0, high ? 0.5f : 0);
            var scroller = platform.AddComponent<PlatformScroller>();
            // The prefab's own renderer, added by Prefab, is block 1; the other three renderers
            // are children.
            scroller.sprRendBlock1 = platform.GetComponent<SpriteRenderer>();
            scroller.sprRendBlock2 = Make("Block2", platform, 0, 0).AddComponent<SpriteRenderer>();
            scroller.sprRenChildBlock1 = Make("Ground1", platform, 0, 0).AddComponent<SpriteRenderer>();
            scroller.sprRenChildBlock2 = Make("Ground2", platform, 0, 0).AddComponent<SpriteRenderer>();
            // There is a block sprite and a ground sprite for each of three themes: forest, candy
            // and space.
            scroller.forest = Art("Block_forest");
            scroller.candy = Art("Block_candy");
            scroller.space = Art("Block_space");
            scroller.forest2 = Art("Ground_forest");
            scroller.candy2 = Art("Ground_candy");
            scroller.space2 = Art("Ground_space");
            if (anchors)
            {
                // top is the box's upper edge: 1.5 when high, 0.5 when low. Bonus points float 0.4
                // above it at x -2, 0 and 2, and trap points sit on it at x -1.5 and 1.5. Only
                // Block2 gets them, which puts bonus points at y 0.9 and trap points at y 0.5.
                var top = high ? 1.5f : 0.5f;
                scroller.bonus = Make("Bonus", platform, 0, 0);
                scroller.trap = Make("Trap", platform, 0, 0);
                foreach (var x in new[] { -2f, 0, 2 }) Make("BonusPoint", scroller.bonus, x, top + 0.4f);
                foreach (var x in new[] { -1.5f, 1.5f }) Make("TrapPoint", scroller.trap, x, top);
            }
            return platform;
        }

        private static GameObject Food(string name)
        {
            var food = Prefab(name, "GoodEat");
            // maskPlayer is the player layer's mask, 1 << 9 = 512.
            food.AddComponent<GoodEat>().maskPlayer = 1 << PlayerLayer;
            return food;
        }

        private static GameObject Junk()
        {
            var junk = Prefab("JunkFood", "BadEat");
            junk.AddComponent<Animator>();
            var eat = junk.AddComponent<BadEat>();
            eat.maskPlayer = 1 << PlayerLayer;
            // eat1 is the prefab's own renderer and eat2 is a child renderer. Burger, fries and
            // cake are the sprites kept beside them.
            eat.eat1 = junk.GetComponent<SpriteRenderer>();
            eat.eat2 = Make("Eat2", junk, 0, 0).AddComponent<SpriteRenderer>();
            eat.burger = Art("Burger");
            eat.frie = Art("Fries");
            eat.cake = Art("Cake");
            return junk;
        }

        private static GameObject Stone()
        {
            // The stone is tagged trap like the hole but sits on GroundLayer, so the raccoon's
            // ground mask also includes stones.
            var stone = Prefab("Stone", "trap");
            stone.layer = GroundLayer;
            stone.AddComponent<Animator>();
            var box = stone.AddComponent<BoxCollider2D>();
            // A 0.5 box raised by 0.25 rests on the stone's origin.
            box.size = new Vector2(0.5f, 0.5f);
            box.offset = new Vector2(0, 0.25f);
            var rock = stone.AddComponent<StoneChangeSprite>();
            rock.rock1 = stone.GetComponent<SpriteRenderer>();
            rock.rock2 = Make("Rock2", stone, 0, 0).AddComponent<SpriteRenderer>();
            rock.forest = Art("Rock_forest");
            rock.candy = Art("Rock_candy");
            rock.space = Art("Rock_space");
            return stone;
        }

        // A prefab is built inactive; the pools copy it.
        private static GameObject Prefab(string name, string tag)
        {
            var prefab = Make(name, null, 0, 0);
            // The prefab is switched off before its components are added, so loading the scene
            // does not start its scripts. Each prefab's sprite is named like the prefab, as in
            // Apple.
            prefab.SetActive(false);
            prefab.tag = tag;
            prefab.AddComponent<PoolObject>();
            prefab.AddComponent<SpriteRenderer>().sprite = Art(name);
            return prefab;
        }

        private static GameObject Make(string name, GameObject parent, float x, float y, bool ui = false)
        {
            // When ui is true the object gets a RectTransform for the canvas; otherwise it gets a
            // plain Transform.
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent?.transform);
            // The position is set after parenting, so x and y are offsets from the parent, or
            // world coordinates for a root object.
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        private static GameObject Picture(string name, GameObject parent, float x, float y, bool active = true)
        {
            var go = Make(name, parent, x, y, true);
            // The Image's sprite is named after the object, and the active flag is applied last,
            // after the Image exists.
            go.AddComponent<Image>().sprite = Art(name);
            go.SetActive(active);
            return go;
        }

        private static Text Label(string name, GameObject parent, float x, float y, string text)
        {
            var label = Make(name, parent, x, y, true).AddComponent<Text>();
            label.text = text;
            return label;
        }

        // A button's click event: the script's method, then the click sound.
        private static GameObject Wire(GameObject go, GameManagerController gm, Action click)
        {
            // The new Button is the key the click command looks up. Its action runs the script's
            // method first and then the manager's sound 2, the Click clip.
            Clicks[go.AddComponent<Button>()] = () =>
            {
                click();
                gm.PlayButtonAudio(2);
            };
            return go;
        }

        private static void RestartAndMenu(GameManagerController gm, GameObject panel)
        {
            // Restart goes on the left and Menu on the right, 150 either side of the panel's
            // centre and 200 below it.
            Wire(Picture("Restart", panel, -150, -200), gm, gm.RestartLevel);
            Wire(Picture("Menu", panel, 150, -200), gm, gm.ReloadGame);
        }

        /// <summary>
        /// The two sprite names follow the button's name, so renaming a button changes which
        /// sprites it gets.
        /// </summary>
        private static GameManagerController.LangItem Lang(GameObject button) => new GameManagerController.LangItem
        {
            Item = button.GetComponent<Image>(), ruItem = Art(button.name + "_ru"), engItem = Art(button.name + "_en")
        };

        /// <summary>
        /// number_in_array is given apart from the array place, so each Hat call must pass the
        /// index it is put at.
        /// </summary>
        private static ShopItem Hat(string name, int index, float price) =>
            new ShopItem { name = name, spr = Art(name), number_in_array = index, price = price };

        /// <summary>
        /// Only the name is set; the screen print shows a sprite by this name.
        /// </summary>
        private static Sprite Art(string name) => new Sprite { name = name };

        /// <summary>
        /// Likewise only a name is set, and the screen lists a playing sound by it.
        /// </summary>
        private static AudioClip Clip(string name) => new AudioClip { name = name };
    }
}
