/*
 * Runs the game as a state machine and holds the scene references, pools and tuning values that
 * the rest of the game reads. ChangeState records the previous state and dispatches to one On
 * handler per state. Each handler shows a screen, notifies the counter and environment and, for
 * GAME and PINBALL, sets the global 2D gravity. Update calls the matching per-state update on the
 * environment and counter every frame. OnMenu and OnPinball call Reset first, which clears tweens,
 * pools, counter and generator. The class also renders a share picture to disk, gives the camera
 * bounds and removes the top row of shapes.
 */
using System.IO;
using DG.Tweening;
using Telretor;
using Telretor.Platform;
using Firebase = Telretor.Platform.Firebase;
using System;
using UnityEngine;

namespace Telretor.Application
{
    public class Controller : Entities.Entity
    {
        /// <summary>
        /// NONE is the starting value of state and previousState. ChangeState treats it as a
        /// request to return to previousState.
        /// </summary>
        public enum State
        {
            NONE,
            MENU,
            GAME,
            PAUSE,
            FINISH,
            STORE,
            PINBALL,
            PROMOTION,
        }

        [Header("Controller references")]
        public Cameras cameras;
        public Counter counter;
        public Environment environment;
        public Generator generator;
        public Elements elements;
        public Screens screens;
        public Control control;
        public Scheme scheme;
        public Save save;

        /// <summary>
        /// Static shortcuts to three screens, assigned in OnStart; they stay null until then.
        /// </summary>
        static public Application.Screens.Store Store;
        static public Application.Screens.Pinball Pinball;
        static public Application.Screens.Promotion Promotion;

        /// <summary>
        /// Limits ShowEliminate to one call until HideEliminate clears it.
        /// </summary>
        bool hasShowEliminate;

        [HideInInspector]
        public State state;
        /// <summary>
        /// Written only by ChangeState. OnFinish reads it to pick the delayed or the immediate
        /// path.
        /// </summary>
        [HideInInspector]
        public State previousState;
        [HideInInspector]
        public bool reset;

        [Header("Controller settings")]
        public bool clearStorage;

        [Space]

        public float startPositionX;
        /// <summary>
        /// Control aims from (0, startPositionY) toward a point 200 units lower.
        /// </summary>
        public float startPositionY;

        [Space]

        public float finishPositionY;

        /// <summary>
        /// Launch speeds for GAME. Control.FinishInteractions multiplies them by the normalized
        /// aim, and so does each ball spawned after it.
        /// </summary>
        [Space]

        public float ballsStartImpulseX;
        public float ballsStartImpulseY;

        /// <summary>
        /// The same per-axis launch speeds, used instead when the state is PINBALL.
        /// </summary>
        [Space]

        public float ballsPinballStartImpulseX;
        public float ballsPinballStartImpulseY;

        [Space]

        public float ballsVelocityMaxX;
        public float ballsVelocityMinX;
        public float ballsVelocityMaxY;
        public float ballsVelocityMinY;

        [Space]

        public float ballsShapeCollisionVelocityX;
        public float ballsShapeCollisionVelocityY;

        [Space]

        public float coinsVelocityMaxX;
        public float coinsVelocityMinX;
        public float coinsVelocityMaxY;
        public float coinsVelocityMinY;

        [Space]

        public float coinsShapeCollisionVelocityX;
        public float coinsShapeCollisionVelocityY;

        [Header("Controller audio references")]
        public Audio audio;

        /// <summary>
        /// Filled with the best score just before the share camera renders.
        /// </summary>
        public Telretor.Entities.Text test;

        [Serializable]
        public class Screens
        {
            public Application.Screens.Menu menu;
            public Application.Screens.Game game;
            public Application.Screens.Finish finish;
            public Application.Screens.Pause pause;
            public Application.Screens.Store store;
            public Application.Screens.Pinball pinball;
            public Application.Screens.Promotion promotion;
            public Application.Screens.Msg msgUi;
            public Application.Screens.RemoveAd removeAdUi;
        }

        [Serializable]
        public class Cameras
        {
            public Node main;
            public Node share;
        }

        [Serializable]
        public class Elements
        {
            public Entities.Control controls;

            public Pool triangle;
            public Pool square;
            public Pool circle;

            public Pool ball;
            public Pool coin;

            public Pool control;
            public Pool text;
            public Pool events;

            public Pool bonusBall;

            public Pool shapeDestroyDecoration1;
            public Pool shapeDestroyDecoration2;

            /// <summary>
            /// Clears every pool except control.
            /// </summary>
            public void Reset()
            {
                triangle.Clear();
                square.Clear();
                circle.Clear();

                ball.Clear();
                coin.Clear();

                text.Clear();
                events.Clear();

                bonusBall.Clear();

                shapeDestroyDecoration1.Clear();
                shapeDestroyDecoration2.Clear();
            }

            /// <summary>
            /// Includes coins and bonus balls as well as the three shape pools. EliminateRow uses
            /// its own list without those two.
            /// </summary>
            public Pool[] GetShapes()
            {
                return new Pool[] { triangle, square, circle, coin, bonusBall };
            }
        }

        [Serializable]
        public struct Audio
        {
            public AudioSource game;
            public AudioSource finish;
        }

        /// <summary>
        /// Sets 60 fps and single touch, optionally wipes Storage, fills the static screen fields
        /// and resets the store. It then enters MENU 0.1 s later through a tween sequence.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            UnityEngine.Application.targetFrameRate = 60;
            Input.multiTouchEnabled = false;

            if (clearStorage)
            {
                Storage.Clear();
            }

            Store = screens.store;
            Promotion = screens.promotion;
            Pinball = screens.pinball;

            Store.Reset();

            this.Sequence(

                Tweener_Delay.Delay(this, 0.1f),

                Tweener_Misc.Finish(this, delegate ()
                {
                    ChangeState(State.MENU, 0);
                })

            );
        }

        /// <summary>
        /// Resets the round first. If a promotion is available, the nested ChangeState moves on to
        /// PROMOTION with previousState MENU, and the menu screen is never shown.
        /// </summary>
        public void OnMenu(int parameter)
        {
            Reset();

            if (screens.promotion.Available())
            {
                ChangeState(State.PROMOTION);
            }
            else
            {
                screens.menu.Show();

                counter.OnMenu();
                environment.OnMenu();

                AdsManager.Instance.HideBanner();

                Firebase.Events.Send("open_screen_menu");
            }
        }

        /// <summary>
        /// Does not call Reset. Coming back from PAUSE through ChangeState() runs it again, which
        /// replays the game sound, the banner call and the gravity setting.
        /// </summary>
        public void OnGame(int parameter = 0)
        {
            screens.game.Show();

            counter.OnGame();
            environment.OnGame();

            Sound.Play(audio.game);

            AdsManager.Instance.ShowBanner();

            // Gravity is global. GAME sets -5000 here and PINBALL sets -4000, so the mode entered
            // last decides.
            Physics2D.gravity = new Vector2(0, -5000);

            Firebase.Events.Send("open_screen_game");
        }

        public void OnPause(int parameter)
        {
            screens.pause.Show();
        }

        /// <summary>
        /// Promotion again takes priority. If FINISH is later entered from PROMOTION, the switch
        /// below treats it like GAME.
        /// </summary>
        public void OnFinish(int parameter)
        {
            if (screens.promotion.Available())
            {
                ChangeState(State.PROMOTION);
            }
            else
            {
                // After a game, or the promotion shown at its end, the finish sound and score
                // event fire at once. The finish screen appears after 2 s, once the game screen
                // has hidden and the elements are cleared.
                switch (previousState)
                {
                    case State.PROMOTION:
                    case State.GAME:
                    {
                        this.Sequence(

                            Tweener_Delay.Delay(this, 2f),

                            Tweener_Misc.Finish(this, delegate ()
                            {
                                screens.game.Hide(delegate ()
                                {
                                    elements.Reset();

                                    screens.finish.Show();

                                    counter.OnFinish();
                                    environment.OnFinish();
                                });
                            })

                        );

                        Sound.Play(audio.finish);

                        Firebase.Events.Send("open_screen_finish", "score", counter.values.score.current);

                        break;
                    }
                    // Any other previous state, such as PAUSE, shows the finish screen at once,
                    // with no sound, no score event and no element reset.
                    default:
                    {
                        screens.finish.Show();

                        counter.OnFinish();
                        environment.OnFinish();

                        break;
                    }
                }
            }
        }

        public void OnStore(int parameter)
        {
            screens.store.Show();

            counter.OnStore();
            environment.OnStore();
        }

        /// <summary>
        /// Resets the round first, like OnMenu, but has no promotion check.
        /// </summary>
        public void OnPinball(int parameter)
        {
            Reset();

            screens.pinball.Show();

            counter.OnPinball();
            environment.OnPinball();

            Physics2D.gravity = new Vector2(0, -4000F);
        }

        public void OnPromotion(int parameter)
        {
            screens.promotion.Show();

            counter.OnPromotion();
            environment.OnPromotion();
        }

        /// <summary>
        /// Renders the share camera into its target texture and copies that into a readable
        /// Texture2D through RenderTexture.active. It then writes the result as a PNG under the
        /// persistent data path, overwriting any earlier picture.
        /// </summary>
        public void OnShare(Action<Share.State, Share.Service> action = null)
        {
            // Set before Render so that the picture shows the current best score.
            test.SetData(counter.values.score.best);

            cameras.share.GetComponent<Camera>().Render();

            var renderTexture = cameras.share.GetComponent<Camera>().targetTexture;

            var texture2d = new Texture2D(renderTexture.width, renderTexture.height);
            // ReadPixels copies from the active render texture, so this assignment must come
            // before the read.
            RenderTexture.active = renderTexture;

            texture2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture2d.Apply();

            var path = UnityEngine.Application.persistentDataPath + "/share.picture.png";

            File.WriteAllBytes(path, texture2d.EncodeToPNG());
            // The PNG bytes are already on disk, so the temporary texture is destroyed.
            UnityEngine.Object.Destroy(texture2d);

            this.Sequence(

                Tweener_Delay.Delay(this, 1),

                Tweener_Misc.Finish(this, delegate ()
                {
                })

            );
        }

        /// <summary>
        /// Assumes an orthographic main camera and centers the box on the origin, not on the camera
        /// position. For example, orthographic size 640 on a 720×1280 screen gives a 720×1280 box,
        /// so GetWidth and GetHeight return 720 and 1280.
        /// </summary>
        public virtual Bounds GetCameraBounds()
        {
            // The float cast keeps the ratio fractional; integer division of 720 by 1280 would
            // give 0.
            var ratio = Screen.width / (float) Screen.height;
            var height = cameras.main.GetComponent<Camera>().orthographicSize * 2;

            var bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(height * ratio, height, 0));

            return bounds;
        }

        public virtual Vector2 GetBoundsMax()
        {
            return new Vector2(GetCameraBounds().max.x, GetCameraBounds().max.y);
        }

        public virtual Vector2 GetBoundsMin()
        {
            return new Vector2(GetCameraBounds().min.x, GetCameraBounds().min.y);
        }

        public virtual float GetWidth()
        {
            return GetCameraBounds().max.x * 2;
        }

        public virtual float GetHeight()
        {
            return GetCameraBounds().max.y * 2;
        }

        /// <summary>
        /// Returns raw screen pixels; callers such as Control convert them to world space.
        /// </summary>
        public virtual Vector2 GetMousePosition()
        {
            return Input.mousePosition;
        }

        public virtual bool GetMouseState()
        {
            return Input.GetMouseButton(0);
        }

        /// <summary>
        /// Called at the start of OnMenu and OnPinball. Each then begins with empty pools, a reset
        /// counter and generator, and this object's tweens stopped.
        /// </summary>
        public virtual void Reset()
        {
            reset = true;

            StopTweens();

            elements.Reset();

            counter.Reset();

            generator.Reset();
        }

        /// <summary>
        /// Calling it with no state returns to previousState. For example, from a PAUSE entered out
        /// of GAME, it runs OnGame again and previousState becomes PAUSE. A request for the current
        /// state does nothing, and its parameter is dropped.
        /// </summary>
        public virtual void ChangeState(State state = State.NONE, int parameter = 0)
        {
            if (state == State.NONE)
            {
                state = previousState;
            }

            // The old state is saved before the new one is set. A handler that calls ChangeState
            // again, as OnMenu and OnFinish do for PROMOTION, nests inside this call.
            if (this.state != state)
            {
                previousState = this.state;
                this.state = state;

                // NONE has no case. If previousState is NONE, ChangeState() switches to NONE and
                // no handler runs.
                switch (this.state)
                {
                    case State.MENU:
                        OnMenu(parameter);

                        break;
                    case State.GAME:
                        OnGame(parameter);

                        break;
                    case State.PAUSE:
                        OnPause(parameter);

                        break;
                    case State.FINISH:
                        OnFinish(parameter);

                        break;
                    case State.STORE:
                        OnStore(parameter);

                        break;
                    case State.PINBALL:
                        OnPinball(parameter);

                        break;
                    case State.PROMOTION:
                        OnPromotion(parameter);

                        break;
                }
            }
        }

        void UpdateMenu()
        {
            environment.UpdateMenu();
            counter.UpdateMenu();
        }

        void UpdateGame()
        {
            environment.UpdateGame();
            counter.UpdateGame();
        }

        void UpdateFinish()
        {
            environment.UpdateFinish();
            counter.UpdateFinish();
        }

        void UpdateStore()
        {
            environment.UpdateStore();
            counter.UpdateStore();
        }

        void UpdatePinball()
        {
            environment.UpdatePinball();
            counter.UpdatePinball();
        }
        void UpdatePromotion()
        {
            environment.UpdatePromotion();
            counter.UpdatePromotion();
        }

        /// <summary>
        /// PAUSE shares the game updates, so the environment and counter keep updating under the
        /// pause screen. NONE updates nothing.
        /// </summary>
        void UpdateStates()
        {
            switch (state)
            {
                case State.MENU:
                    UpdateMenu();

                    break;
                case State.GAME:
                case State.PAUSE:
                    UpdateGame();

                    break;
                case State.FINISH:
                    UpdateFinish();

                    break;
                case State.STORE:
                    UpdateStore();

                    break;
                case State.PINBALL:
                    UpdatePinball();

                    break;
                case State.PROMOTION:
                    UpdatePromotion();

                    break;
            }
        }

        protected override void Update()
        {
            UpdateStates();
        }

        /// <summary>
        /// The flag is set even outside GAME, so a call made then also blocks later calls until
        /// HideEliminate.
        /// </summary>
        public void ShowEliminate()
        {
            if (!hasShowEliminate)
            {
                hasShowEliminate = true;
                if (state == State.GAME)
                {
                    screens.game.ShowEliminate();
                }
            }
        }

        public void HideEliminate()
        {
            hasShowEliminate = false;
        }

        /// <summary>
        /// Removes the top band of triangles, squares and circles; coins and bonus balls are left
        /// alone.
        /// </summary>
        public void EliminateRow()
        {
            var pools = new Pool[] { elements.triangle, elements.square, elements.circle };
            // Starting below every position, the first created shape sets the top, and later ones
            // replace it only if they are higher.
            float highestPosY = float.MinValue;

            foreach (var pool in pools)
            {
                foreach (Entities.Shape item in pool.GetElements())
                {
                    if (item.states.create)
                    {
                        if (item.transform.position.y <= highestPosY) continue;
                        highestPosY = item.transform.position.y;
                    }
                }
            }

            // Everything within 80 units of the top is removed. For example, a top of 600 takes
            // every shape at y ≥ 520. With no shapes, nothing matches.
            highestPosY -= 80f;

            // Targets are gathered before any DestoryByBall call, so the pools are not walked
            // while elements are being destroyed.
            System.Collections.Generic.List<Entities.Shape> targetList = new System.Collections.Generic.List<Application.Entities.Shape>();
            foreach (var pool in pools)
            {
                foreach (Entities.Shape item in pool.GetElements())
                {
                    if (item.states.create && item.transform.position.y >= highestPosY)
                    {
                        targetList.Add(item);
                    }
                }
            }

            for (int i = 0; i < targetList.Count; i++)
            {
                targetList[i].DestoryByBall();
            }
        }

        public virtual void ShowMsg(string msg)
        {
            screens.msgUi.ShowMsg(msg);
        }

        public virtual void ShowRemoveAd()
        {
            screens.removeAdUi.OnShow();
        }
    }
}
