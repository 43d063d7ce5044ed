/*
 * Assembles the game's scene in code and returns its Controller, which Player in Program.cs then
 * drives. Build makes an inactive root, keeps it and the Controller in static fields, and calls
 * the BuildX methods in turn. Each of those creates objects through the helpers at the end, which
 * put new objects under that root unless given a parent, and hand the shared Controller to
 * components made through Entity and Screen. Every reference a component needs is set directly as
 * a field, and the root is activated only once all of them are in place.
 */
using System.Collections.Generic;
using Telretor;
using Telretor.Application;
using Telretor.Application.Entities;
using Telretor.Application.Screens;
using Telretor.Application.UI.Store;
using UnityEngine;
using UnityEngine.UI;
using Button = Telretor.Entities.Button;
using Text = Telretor.Entities.Text;
using StoreElement = Telretor.Application.UI.Store.Element;
using PromotionElement = Telretor.Application.UI.Promotion.Element;

namespace Example
{
    /// <summary>
    /// The game's scene, as the editor would hold it: every object the scripts reference, wired
    /// field by field, screens and pool prefabs inactive, blank sprites and empty sounds for the
    /// missing art. It is built under an inactive root and woken at the end, as a scene loads.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Set by Build before anything else runs; Make uses it as the default parent, so any
        /// helper called before Build would parent objects under null.
        /// </summary>
        static Transform root;
        /// <summary>
        /// Shared with Entity and Screen, which copy it into each component they create, so it must
        /// be assigned before the first of them runs.
        /// </summary>
        static Controller controller;

        /// <summary>
        /// The order matters: the root and controller come first because every helper reads them,
        /// and the screens come after the pools and parts but need nothing from them here.
        /// </summary>
        public static Controller Build()
        {
            GameObject scene = new GameObject("scene");
            // Unity defers Awake and OnEnable for components added to an inactive object, so none
            // of the scripts start before their fields are wired.
            scene.SetActive(false);
            root = scene.transform;

            controller = Add<Controller>(Make("controller"));
            // Done by hand because the controller is made with Add rather than Entity, which would
            // otherwise set this link.
            controller.controller = controller;

            // Plain values copied into the controller's fields; where a Max and a Min pair are
            // given the same number, such as 1200 and 1200, the two fields simply hold equal
            // values.
            controller.startPositionX = 0;
            controller.startPositionY = 760;
            controller.finishPositionY = 620;
            controller.ballsStartImpulseX = 2400;
            controller.ballsStartImpulseY = 2400;
            controller.ballsPinballStartImpulseX = 1500;
            controller.ballsPinballStartImpulseY = 1500;
            controller.ballsVelocityMaxX = 1200;
            controller.ballsVelocityMinX = 1200;
            controller.ballsVelocityMaxY = 3000;
            controller.ballsVelocityMinY = 3000;
            controller.ballsShapeCollisionVelocityX = 600;
            controller.ballsShapeCollisionVelocityY = 1600;
            controller.coinsVelocityMaxX = 600;
            controller.coinsVelocityMinX = 600;
            controller.coinsVelocityMaxY = 1500;
            controller.coinsVelocityMinY = 1500;
            controller.coinsShapeCollisionVelocityX = 300;
            controller.coinsShapeCollisionVelocityY = 800;
            // Each sound gets its own object, named "audio.game" and "audio.finish", so each
            // clip's name matches its object.
            controller.audio.game = Sound(Make("audio.game"));
            controller.audio.finish = Sound(Make("audio.finish"));

            BuildCameras();
            BuildParts();
            BuildField();
            BuildPools();

            // The holder itself is active, but Screen makes each screen inactive, so no screen
            // runs until something activates it.
            Transform screens = Make("screens").transform;
            controller.screens.menu = BuildMenu(screens);
            controller.screens.game = BuildGame(screens);
            controller.screens.finish = BuildFinish(screens);
            controller.screens.pause = BuildPause(screens);
            controller.screens.store = BuildStore(screens);
            controller.screens.pinball = BuildPinball(screens);
            controller.screens.promotion = BuildPromotion(screens);
            controller.screens.msgUi = BuildMsg(screens);
            // Built inline with Screen and Buttons; the actions give buttons named
            // "removead.removeAd", "removead.restore" and "removead.close", all sending to this
            // screen.
            controller.screens.removeAdUi = Screen<RemoveAd>("removead", screens);
            Buttons(controller.screens.removeAdUi, "removead.", "OnRemoveAd", "OnRestore", "OnClose");

            // PurchaseManager and OcMessage share the object named "PurchaseManager"; the ad
            // component sits apart on "admob".
            GameObject purchases = Make("PurchaseManager");
            Add<PurchaseManager>(purchases).gameController = controller;
            Add<OcMessage>(purchases);
            Add<AdmobAd>(Make("admob"));

            // Wakes every object that is active itself and has only active parents; screens, pool
            // prefabs and anything made with active set to false stay asleep.
            scene.SetActive(true);
            return controller;
        }

        #region Parts

        static void BuildCameras()
        {
            GameObject main = Make("camera.main");
            // An orthographic size of 960 makes the view 1920 units tall, from y -960 to 960.
            Add<Camera>(main).orthographicSize = 960;
            controller.cameras.main = Add<Node>(main);

            GameObject share = Make("camera.share");
            Camera camera = Add<Camera>(share);
            camera.orthographicSize = 960;
            // This camera draws into a 540 by 960 texture instead of the screen, half the 1080 by
            // 1920 field in each direction.
            camera.targetTexture = new RenderTexture(540, 960, 24);
            controller.cameras.share = Add<Node>(share);

            // The label sits under the share camera, so it moves with that object rather than with
            // any screen.
            controller.test = Label("share.best", share.transform);
        }

        static void BuildParts()
        {
            // The counter's four labels are its own children, so they are active whenever the
            // counter is.
            Counter counter = controller.counter = Entity<Counter>(Make("counter"));
            counter.texts.currency = Label("counter.currency", counter.transform);
            counter.texts.score = Label("counter.score", counter.transform);
            counter.texts.best = Label("counter.best", counter.transform);
            counter.texts.balls = Label("counter.balls", counter.transform);

            controller.environment = Entity<Telretor.Application.Environment>(Make("environment"));
            controller.save = Entity<Save>(Make("save"));

            Generator generator = controller.generator = Entity<Generator>(Make("generator"));
            // Copied straight into the generator; nothing here derives one value from another.
            generator.shapeWidth = 100;
            generator.shapeHeight = 100;
            generator.shapeSpaceX = 40;
            generator.shapeSpaceY = 50;
            generator.startHorizontalCount = 3;
            generator.minHorizontalCount = 1;
            generator.maxHorizontalCount = 1;
            generator.minVerticalCount = 2;
            generator.maxVerticalCount = 4;

            Scheme scheme = controller.scheme = Add<Scheme>(Make("scheme"));
            // Each scheme gets a background and a text colour; Colors spreads them over the named
            // colour fields.
            Colors(scheme.Dark.Colors, new Color(0.1f, 0.1f, 0.15f), new Color(1, 1, 1));
            scheme.Dark.staturation = 0.6f;
            scheme.Dark.value = 0.9f;
            scheme.Dark.staturationCorrected = 0.5f;
            scheme.Dark.valueCorrected = 0.8f;
            Colors(scheme.Bright.Colors, new Color(0.95f, 0.95f, 0.9f), new Color(0.2f, 0.2f, 0.25f));
            scheme.Bright.staturation = 0.7f;
            scheme.Bright.value = 1f;
            scheme.Bright.staturationCorrected = 0.6f;
            scheme.Bright.valueCorrected = 0.9f;

            // The pointer panel over the play field; the pointer events reach Control here.
            GameObject panel = Make("panel");
            // Player's pointer commands find this object by the name "panel" with GameObject.Find,
            // which sees only active objects, so it must keep that name and stay active.
            Telretor.Application.Control control = controller.control = Entity<Telretor.Application.Control>(panel);

            GameObject aim = Make("aim", panel.transform);
            Telretor.Application.Entities.Control marker = Entity<Telretor.Application.Entities.Control>(aim);
            Art(aim, 20, 60);
            marker.decoration = Plain(Make("aim.decoration", aim.transform), 40, 40);
            // The same marker is held both by Control and by the controller's elements, so both
            // read one object.
            control.control = marker;
            controller.elements.controls = marker;
        }

        /// <summary>
        /// Walls around the play field, and the pinball board below it.
        /// </summary>
        static void BuildField()
        {
            // The side walls are 40 wide at x -560 and 560, so their inner faces sit at -540 and
            // 540, the edges of the 1080 wide panels.
            Wall("wall.left", -560, 0, 40, 4000);
            Wall("wall.right", 560, 0, 40, 4000);
            // Centred at y 980 and 40 tall, its lower face is at 960, the top of the main camera's
            // view; only three walls are built, so the bottom is open.
            Wall("wall.top", 0, 980, 1200, 40);
        }

        static void Wall(string name, float x, float y, float width, float height)
        {
            GameObject wall = Make(name);
            // All three walls carry the tag "SCREEN".
            wall.tag = "SCREEN";
            wall.transform.localPosition = new Vector3(x, y, 0);
            Add<BoxCollider2D>(wall).size = new Vector2(width, height);
        }

        static void BuildPools()
        {
            Controller.Elements elements = controller.elements;

            // The prefab object is named "ball" under "pool.ball"; its five AudioSources all sit
            // on it, each with a clip named "ball".
            elements.ball = Pool("ball", prefab =>
            {
                prefab.tag = "BALL";
                Ball ball = Entity<Ball>(prefab);
                Art(prefab, 40, 40);
                // A collider radius of 20 matches the 40 by 40 art; Body adds a Rigidbody2D with
                // default settings besides the collider.
                Body(prefab, 20, false);
                Add<TrailRenderer>(prefab);
                ball.audioCoinCollect = Sound(prefab);
                ball.audioBallCollect = Sound(prefab);
                ball.audioShapeDestroy = Sound(prefab);
                ball.audioCollision = Sound(prefab);
                ball.audioCollision2 = Sound(prefab);
                return ball;
            });

            // Circles and triangles get a circle collider of radius 50 and squares a 100 by 100
            // box, both matching the 100 by 100 art.
            elements.circle = Pool("circle", prefab => Shape<Circle>(prefab, true));
            elements.square = Pool("square", prefab => Shape<Square>(prefab, false));
            elements.triangle = Pool("triangle", prefab => Shape<Triangle>(prefab, true));

            elements.coin = Pool("coin", prefab =>
            {
                prefab.tag = "COIN";
                Coin coin = Entity<Coin>(prefab);
                Art(prefab, 50, 50);
                Body(prefab, 25, false);
                Add<TrailRenderer>(prefab);
                coin.maxVelocityX = 600;
                coin.minVelocityX = 200;
                coin.maxVelocityY = 1500;
                coin.minVelocityY = 800;
                return coin;
            });

            // The same BonusBall builder serves the pool prefab and the two bonus balls on the
            // pinball screen.
            elements.bonusBall = Pool("bonusball", prefab => BonusBall(prefab));

            elements.text = Pool("text", prefab => Label(prefab));
            // The event prefab is a bare Node with a UI Text already reading "+1".
            elements.events = Pool("event", prefab =>
            {
                Add<UnityEngine.UI.Text>(prefab).text = "+1";
                return Add<Node>(prefab);
            });
            elements.control = Pool("ghost", prefab => Plain(prefab, 20, 20));
            elements.shapeDestroyDecoration1 = Pool("burst.ring", prefab => Plain(prefab, 100, 100));
            elements.shapeDestroyDecoration2 = Pool("burst.shard", prefab => Plain(prefab, 10, 30));
        }

        /// <summary>
        /// The constraint to Shape lets Look in Program.cs cast circles, squares and triangles to
        /// Shape and read their value.
        /// </summary>
        static T Shape<T>(GameObject prefab, bool round) where T : Shape
        {
            prefab.tag = "SHAPE";
            T shape = Entity<T>(prefab);
            Art(prefab, 100, 100);

            if (round)
            {
                Add<CircleCollider2D>(prefab).radius = 50;
            }
            else
            {
                Add<BoxCollider2D>(prefab).size = new Vector2(100, 100);
            }

            return shape;
        }

        static BonusBall BonusBall(GameObject prefab)
        {
            prefab.tag = "BONUS_BALL";
            BonusBall bonus = Entity<BonusBall>(prefab);
            // The trigger collider is fetched back with GetComponent to set its radius; 30 matches
            // the 60 by 60 decoration.
            Add<CircleCollider2D>(prefab).isTrigger = true;
            prefab.GetComponent<CircleCollider2D>().radius = 30;
            bonus.decoration = Plain(Make("decoration", prefab.transform), 60, 60);
            bonus.newBallMaxVelocityX = 800;
            bonus.newBallMinVelocityX = 300;
            bonus.newBallMaxVelocityY = 1200;
            bonus.newBallMinVelocityY = 600;
            bonus.audioAction = Sound(prefab);
            return bonus;
        }

        #endregion

        #region Screens

        static Menu BuildMenu(Transform parent)
        {
            Menu menu = Screen<Menu>("menu", parent);
            // Gives "button.play", "button.store", "button.rate", "button.more" and
            // "button.services", the names Player's tap command uses.
            Buttons(menu, "button.", "OnPlay", "OnStore", "OnRate", "OnMore", "OnServices");
            menu.buttonSound = Button("button.sound", menu.transform, menu, "OnSound");
            menu.spriteButtonSoundEnabled = Blank(80, 80, "sound.on");
            menu.spriteButtonSoundDisabled = Blank(80, 80, "sound.off");

            // Four labels, "label.play" to "label.more"; the services button gets no localized
            // label.
            foreach (string key in new[] { "play", "store", "rate", "more" })
            {
                Localized(key, menu.transform);
            }

            // A separate object under the menu holding the id "1" and bundle "com.example.other".
            Telretor.Application.Entities.Application other = Add<Telretor.Application.Entities.Application>(Make("button.app", menu.transform));
            other.id = "1";
            other.bundle = "com.example.other";

            BuildTitle(menu.transform);
            return menu;
        }

        /// <summary>
        /// The menu title: five letters, and the balls that fall over them.
        /// </summary>
        static void BuildTitle(Transform parent)
        {
            GameObject title = Make("title", parent);
            // FmMenu holds the letters and balls built below; both arrays are filled here, before
            // the root wakes.
            FmMenu menu = Add<FmMenu>(title);

            // Prefabs: active themselves, held under an inactive object, so only their copies run.
            Transform prefabs = Make("title.prefabs", title.transform, false).transform;
            GameObject burst = Make("title.burst", prefabs);
            Animator animator = Add<Animator>(burst);

            // The five letters sit at y 466 at the x values in places, set as world positions;
            // every parent above them sits at the origin, so local and world coincide.
            menu.latters = new FmLatter[5];
            float[] places = { -280, -140, 10, 110, 240 };
            for (int i = 0; i < 5; i++)
            {
                GameObject letter = Make("title.letter" + (i + 1), title.transform);
                letter.transform.position = new Vector3(places[i], 466, 0);
                FmLatter latter = menu.latters[i] = Add<FmLatter>(letter);
                Add<Image>(letter);
                // laterIndex runs from 1 to 5, one higher than the array slot, and all letters
                // share the single Animator on the burst prefab.
                latter.laterIndex = i + 1;
                latter.onHitSound = Sound(letter);
                latter.spNor = Blank(100, 120, "letter");
                latter.spHit = Blank(100, 120, "letter.hit");
                latter.baoza = animator;
            }

            // Six balls live under the inactive prefab holder, each with an Image, a Rigidbody2D
            // of gravity scale 60 and an Animation stored in ani.
            menu.fmBalls = new FmBall[6];
            for (int i = 0; i < 6; i++)
            {
                GameObject ball = Make("title.ball" + (i + 1), prefabs);
                FmBall fmBall = menu.fmBalls[i] = Add<FmBall>(ball);
                Add<Image>(ball).sprite = Blank(40, 40, "title.ball");
                Add<Rigidbody2D>(ball).gravityScale = 60;
                fmBall.ani = Add<Animation>(ball);
            }
        }

        static Game BuildGame(Transform parent)
        {
            Game game = Screen<Game>("game", parent);
            game.buttonPause = Button("button.pause", game.transform, game, "OnPause");
            game.buttonSpeed = Button("button.speed", game.transform, game, "OnSpeed");
            game.buttonBomb = Button("button.bomb", game.transform, game, "OnBomb");
            // Gives "button.freeCoin", "button.freeBall", "button.shop" and "button.ad", all
            // sending to the game screen.
            Buttons(game, "button.", "OnFreeCoin", "OnFreeBall", "OnShop", "OnAd");

            Button eliminate = Button("button.eliminate", game.transform, game, "OnEliminate");
            // The eliminate button and its count label start inactive, so neither is tappable
            // until activated.
            eliminate.gameObject.SetActive(false);
            game.buttonEliminate = eliminate;
            game.txtEliminateCount = Label("eliminate.count", eliminate.transform);
            game.txtEliminateCount.gameObject.SetActive(false);

            game.componentTop = Plain(Make("panel.top", game.transform), 1080, 200);
            game.componentBottom = Plain(Make("panel.bottom", game.transform), 1080, 200);
            game.componentPlaceTop = Plain(Make("place.top", game.transform), 1080, 20);
            game.componentPlaceBottom = Plain(Make("place.bottom", game.transform), 1080, 20);
            game.componentTextScoreCurrent = Label("game.score", game.transform);
            game.componentTextBallsCount = Label("game.balls", game.transform);

            // Each tutorial is an inactive holder with a localized label and a button that sends
            // to the game screen.
            game.tutorialBomb = Make("tutorial.bomb", game.transform, false);
            Localized("tutorial.bomb", game.tutorialBomb.transform);
            Button("button.tutorial.bomb", game.tutorialBomb.transform, game, "OnTutorialBomb");
            game.tutorialSpeed = Make("tutorial.speed", game.transform, false);
            Localized("tutorial.speed", game.tutorialSpeed.transform);
            Button("button.tutorial.speed", game.tutorialSpeed.transform, game, "OnTutorialSpeed");
            return game;
        }

        static Finish BuildFinish(Transform parent)
        {
            Finish finish = Screen<Finish>("finish", parent);
            finish.texts.score = Label("finish.score", finish.transform);
            finish.texts.best = Label("finish.best", finish.transform);

            // The button panel starts inactive; its buttons sit under it but send to the finish
            // screen, giving names like "finish.play" and "finish.pinball".
            finish.componentButtons = Plain(Make("finish.panel.buttons", finish.transform, false), 1080, 600);
            Buttons(finish, "finish.", finish.componentButtons.transform, "OnPlay", "OnRate", "OnFree", "OnShare", "OnMore", "OnStore", "OnPinball");

            // The continue panel and its two variants start inactive; the progress bar under it is
            // active itself and shows once the panel is.
            finish.componentContinue = Plain(Make("finish.panel.continue", finish.transform, false), 1080, 600);
            Buttons(finish, "finish.", finish.componentContinue.transform, "OnContinue", "OnCancel");
            finish.componentContinueProgress = Plain(Make("finish.progress", finish.componentContinue.transform), 600, 20);
            finish.variants = new List<Node>
            {
                Plain(Make("finish.variant1", finish.componentContinue.transform, false), 600, 100),
                Plain(Make("finish.variant2", finish.componentContinue.transform, false), 600, 100)
            };
            return finish;
        }

        static Pause BuildPause(Transform parent)
        {
            Pause pause = Screen<Pause>("pause", parent);
            // The first two characters are dropped whatever their case, so "onContinue" gives
            // "pause.continue" while the action keeps its lower-case name.
            Buttons(pause, "pause.", "onContinue", "onRestart", "onMenu", "OnVibration", "OnScheme", "OnControlNormal", "OnControlReverse", "OnShop", "OnAd", "OnFree", "OnServices");
            pause.buttonSound = Button("pause.sound", pause.transform, pause, "OnSound");
            pause.spriteButtonSoundEnabled = Blank(80, 80, "sound.on");
            pause.spriteButtonSoundDisabled = Blank(80, 80, "sound.off");
            return pause;
        }

        static Store BuildStore(Transform parent)
        {
            Store store = Screen<Store>("store", parent);
            // The ScrollRect sits on the screen object itself rather than on a child.
            store.scroll = Add<ScrollRect>(store.gameObject);
            store.background = Plain(Make("store.background", store.transform), 1080, 2400);

            store.buttons.back = Button("store.back", store.transform, store, "OnBack");
            store.buttons.btnAd = Button("store.ad", store.transform, store, "OnAd");
            store.buttons.btnCoin1 = Button("button.coin1", store.transform, store, "OnCoin1");
            store.buttons.btnCoin2 = Button("button.coin2", store.transform, store, "OnCoin2");
            store.buttons.btnCoin3 = Button("button.coin3", store.transform, store, "OnCoin3");
            store.buttons.btnAddBall = Button("store.addball", store.transform, store, "OnBuyInitBall");
            Button("store.video", store.transform, store, "OnVideo");

            // Five empty objects named "store.ball1" to "store.ball5", with no components of their
            // own.
            store.addedBalls = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                store.addedBalls[i] = Make("store.ball" + (i + 1), store.transform);
            }
            store.addBallPrice = Label("store.addball.price", store.transform);

            // The skin pool sits under the store, so its object stays inactive until the store
            // screen is shown.
            store.elements = Pool("skin", prefab =>
            {
                StoreElement element = Entity<StoreElement>(prefab);
                // The tile's Button sends "OnAction" to the tile itself, where the Element
                // component lives.
                Add<Button>(prefab).receiver = prefab;
                prefab.GetComponent<Button>().action = "OnAction";
                element.element = Plain(Make("skin.image", prefab.transform), 120, 120);
                element.hide = Plain(Make("skin.lock", prefab.transform), 120, 120);
                element.actions.price.element = Plain(Make("skin.price", prefab.transform), 120, 40);
                element.actions.price.text = Label("skin.price.text", element.actions.price.element.transform);
                element.audio_select = Sound(prefab);
                element.audio_error = Sound(prefab);
                return element;
            }, store.transform);

            // Six skins: 1001 to 1004 are NORMAL and 1061 and 1062 EPIC, with only 1001 SELECTED;
            // Look prints a price only for LOCKED ones, such as 100 for 1003.
            store.references = new List<Reference>
            {
                Skin(1001, Reference.Category.NORMAL, Reference.State.SELECTED, 0),
                Skin(1002, Reference.Category.NORMAL, Reference.State.NORMAL, 0),
                Skin(1003, Reference.Category.NORMAL, Reference.State.LOCKED, 100),
                Skin(1004, Reference.Category.NORMAL, Reference.State.LOCKED, 1000),
                Skin(1061, Reference.Category.EPIC, Reference.State.LOCKED, 0),
                Skin(1062, Reference.Category.EPIC, Reference.State.LOCKED, 0)
            };
            return store;
        }

        static Reference Skin(int index, Reference.Category category, Reference.State state, int price)
        {
            // Index 1003 gives a sprite "skin.1003" and clips "hit.1003" and "hit2.1003".
            return new Reference
            {
                Index = index,
                category = category,
                state = state,
                price = price,
                sprite = Blank(40, 40, "skin." + index),
                sound = new AudioClip { name = "hit." + index },
                sound_2 = new AudioClip { name = "hit2." + index }
            };
        }

        static Pinball BuildPinball(Transform parent)
        {
            Pinball pinball = Screen<Pinball>("pinball", parent);
            pinball.tutorial = Label("pinball.tutorial", pinball.transform);
            pinball.buttons.back = Button("pinball.back", pinball.transform, pinball, "OnBack");
            pinball.buttons.video = Button("pinball.video", pinball.transform, pinball, "OnVideo");
            // The video button starts inactive, unlike the back button.
            pinball.buttons.video.gameObject.SetActive(false);

            pinball.componentTop = Plain(Make("pinball.top", pinball.transform), 1080, 200);
            pinball.componentBottom = Plain(Make("pinball.bottom", pinball.transform), 1080, 200);
            pinball.componentLeft = Plain(Make("pinball.left", pinball.transform), 40, 1920);
            pinball.componentRight = Plain(Make("pinball.right", pinball.transform), 40, 1920);
            pinball.componentPlaceTop = Plain(Make("pinball.place.top", pinball.transform), 1080, 20);
            pinball.componentPlaceBottom = Plain(Make("pinball.place.bottom", pinball.transform), 1080, 20);

            // Rows of pins, then seven pockets across the bottom with walls between them, down
            // past the bottom, so a ball pays one pocket. The walls come first, so a ball is
            // pushed off a wall before the pockets see where it is.
            for (int row = 0; row < 6; row++)
            {
                // Even rows run columns 0 to 6, x -450 to 450 in steps of 150; odd rows run
                // columns 1 to 6 shifted left 75, x -375 to 375, so they fall between pins. Six
                // rows at y 300, 140, -20, -180, -340 and -500 give 39 pins, all named "pin".
                for (int column = row % 2; column < 7; column++)
                {
                    GameObject pin = Make("pin", pinball.transform);
                    pin.tag = "PIN";
                    pin.transform.localPosition = new Vector3(-450 + column * 150 - (row % 2) * 75, 300 - row * 160, 0);
                    Add<CircleCollider2D>(pin).radius = 15;
                    Plain(pin, 30, 30);
                }
            }

            for (int i = 1; i < 7; i++)
            {
                GameObject wall = Make("pocket.wall", pinball.transform);
                // Walls stand at x = -540 + 1080/7 times i for i 1 to 6, so i 1 gives about
                // -385.7; each is 280 tall around y -860, from -1000 to -720.
                wall.transform.localPosition = new Vector3(-540 + 1080 / 7f * i, -860, 0);
                Add<BoxCollider2D>(wall).size = new Vector2(20, 280);
            }

            for (int i = 0; i < 7; i++)
            {
                GameObject pocket = Make("pocket" + (i + 1), pinball.transform);
                pocket.tag = "POCKET_" + (i + 1);
                // Pocket i is centred halfway between two wall places, so pocket 1 sits at about
                // -462.9, 1080/7 wide, from y -850 to -750; tags run "POCKET_1" to "POCKET_7".
                pocket.transform.localPosition = new Vector3(-540 + 1080 / 7f * (i + 0.5f), -800, 0);
                BoxCollider2D box = Add<BoxCollider2D>(pocket);
                box.size = new Vector2(1080 / 7f, 100);
                box.isTrigger = true;
            }

            // The bonus balls start inactive at x -450 and 450 on the y 140 row, where odd rows,
            // spanning -375 to 375, leave room.
            pinball.bonus1 = BonusBall(Make("pinball.bonus1", pinball.transform, false));
            pinball.bonus1.transform.localPosition = new Vector3(-450, 140, 0);
            pinball.bonus2 = BonusBall(Make("pinball.bonus2", pinball.transform, false));
            pinball.bonus2.transform.localPosition = new Vector3(450, 140, 0);
            return pinball;
        }

        static Promotion BuildPromotion(Transform parent)
        {
            Promotion promotion = Screen<Promotion>("promotion", parent);
            promotion.buttons.back = Button("promotion.back", promotion.transform, promotion, "OnBack");

            // Six tiles, Index 1 to 6, each inactive with its coin and epic parts also inactive;
            // only the decoration is active within its tile.
            promotion.elements = new List<PromotionElement>();
            for (int i = 1; i <= 6; i++)
            {
                GameObject tile = Make("promotion.tile" + i, promotion.transform, false);
                PromotionElement element = Entity<PromotionElement>(tile);
                Art(tile, 300, 300);
                element.Index = i;
                element.currencies.normal.node = Label("promotion.coins" + i, tile.transform, false);
                element.currencies.normal.icon = Plain(Make("promotion.coin" + i, tile.transform, false), 60, 60);
                element.currencies.epic.node = Label("promotion.epic" + i, tile.transform, false);
                element.currencies.epic.icon = Plain(Make("promotion.skin" + i, tile.transform, false), 60, 60);
                element.active = Plain(Make("promotion.active" + i, tile.transform, false), 300, 300);
                element.complete = Plain(Make("promotion.complete" + i, tile.transform, false), 300, 300);
                element.decoration = Plain(Make("promotion.decoration" + i, tile.transform), 300, 300);
                element.sound = Sound(tile);
                promotion.elements.Add(element);
            }
            return promotion;
        }

        static Msg BuildMsg(Transform parent)
        {
            Msg msg = Screen<Msg>("msg", parent);
            msg.imgBg = Plain(Make("msg.background", msg.transform), 800, 300);
            msg.txtMsg = Label("msg.text", msg.transform);
            // The close button sends "Hide" to the message screen.
            Button("msg.close", msg.transform, msg, "Hide");
            return msg;
        }

        #endregion

        #region Building blocks

        static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            GameObject gameObject = new GameObject(name);
            // Passing false to SetParent keeps the new local position at zero, so each object
            // starts at its parent's origin.
            gameObject.transform.SetParent(parent == null ? root : parent, false);
            gameObject.SetActive(active);
            return gameObject;
        }

        static T Add<T>(GameObject gameObject) where T : Component
        {
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Every entity made here gets the shared controller; components added with Add alone do
        /// not.
        /// </summary>
        static T Entity<T>(GameObject gameObject) where T : Telretor.Application.Entities.Entity
        {
            T entity = Add<T>(gameObject);
            entity.controller = controller;
            return entity;
        }

        static T Screen<T>(string name, Transform parent) where T : Telretor.Application.Screens.Screen
        {
            // Screens are made inactive with an Image and the screen component on one object, and
            // get the controller as entities do.
            GameObject gameObject = Make(name, parent, false);
            Add<Image>(gameObject);
            T screen = Add<T>(gameObject);
            screen.controller = controller;
            return screen;
        }

        /// <summary>
        /// A pool under the scene, or under the given parent, with its prefab held inactive.
        /// </summary>
        static Pool Pool(string name, System.Func<GameObject, Node> prefab, Transform parent = null)
        {
            Pool pool = Add<Pool>(Make("pool." + name, parent));
            // The builder receives an inactive child named after the pool without "pool.", such as
            // "ball" under "pool.ball", and its returned Node becomes the prefab.
            pool.prefab = prefab(Make(name, pool.transform, false));
            return pool;
        }

        static Button Button(string name, Transform parent, Component receiver, string action)
        {
            GameObject gameObject = Make(name, parent);
            // Each button draws a blank 200 by 100 sprite named after itself.
            Add<Image>(gameObject).sprite = Blank(200, 100, name);
            Button button = Add<Button>(gameObject);
            // Stores the receiver's GameObject, not the component, alongside the action name.
            button.receiver = receiver.gameObject;
            button.action = action;
            return button;
        }

        /// <summary>
        /// A button for each action of the screen, named after it: OnPlay gives prefix + "play".
        /// </summary>
        static void Buttons(Component screen, string prefix, params string[] actions)
        {
            Buttons(screen, prefix, screen.transform, actions);
        }

        static void Buttons(Component screen, string prefix, Transform parent, params string[] actions)
        {
            foreach (string action in actions)
            {
                // Drops the first two characters and lowers the next, so "OnFreeCoin" gives
                // "freeCoin"; an action of two or fewer characters leaves no character to lower
                // and throws.
                string name = action.Substring(2);
                Button(prefix + char.ToLowerInvariant(name[0]) + name.Substring(1), parent, screen, action);
            }
        }

        static Text Label(string name, Transform parent, bool active = true)
        {
            return Label(Make(name, parent, active));
        }

        /// <summary>
        /// Both text components go on the same object; Look reads the UnityEngine one.
        /// </summary>
        static Text Label(GameObject gameObject)
        {
            Add<UnityEngine.UI.Text>(gameObject);
            return Add<Text>(gameObject);
        }

        static void Localized(string key, Transform parent)
        {
            // The object is named "label." plus the key, such as "label.play".
            GameObject label = Make("label." + key, parent);
            Add<UnityEngine.UI.Text>(label);
            Add<LocalizationText>(label).key = key;
        }

        static Node Plain(GameObject gameObject, int width, int height)
        {
            Art(gameObject, width, height);
            return Add<Node>(gameObject);
        }

        static void Art(GameObject gameObject, int width, int height)
        {
            // The sprite takes the object's name, so names seen by Look match the art.
            Add<SpriteRenderer>(gameObject).sprite = Blank(width, height, gameObject.name);
        }

        static void Body(GameObject gameObject, float radius, bool trigger)
        {
            Add<Rigidbody2D>(gameObject);
            CircleCollider2D collider = Add<CircleCollider2D>(gameObject);
            collider.radius = radius;
            collider.isTrigger = trigger;
        }

        static AudioSource Sound(GameObject gameObject)
        {
            AudioSource source = Add<AudioSource>(gameObject);
            // Each source gets a fresh empty clip named after the object, so several sounds on one
            // object share that name.
            source.clip = new AudioClip { name = gameObject.name };
            return source;
        }

        static Sprite Blank(int width, int height, string name)
        {
            // The sprite covers the whole new texture, with its pivot at the centre.
            Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Taken as dynamic, so the field names are resolved at run time and a wrong name fails
        /// only when Build runs.
        /// </summary>
        static void Colors(dynamic colors, Color background, Color text)
        {
            colors.BackgroundColor = background;
            colors.GamePanelTopColor = background;
            colors.GamePanelBottomColor = background;
            colors.GamePanelPlaceTopColor = text;
            colors.GamePanelPlaceBottomColor = text;
            colors.GamePanelTextColor = text;
            colors.ButtonPauseColor = text;
            colors.ButtonSchemeColor = text;
            colors.BallColor = text;
            // The trail uses the text colour at half opacity, while the bonus ball colour is the
            // same in both schemes.
            colors.BallTrailColor = new Color(text.r, text.g, text.b, 0.5f);
            colors.BonusBallColor = new Color(0.3f, 0.9f, 0.4f);
            colors.ShapesDestroyDecorationColor = text;
            colors.ControlColor = text;
            colors.TextPlusColor = text;
        }

        #endregion
    }
}
