/*
 * Defines the game's UI screens, all derived from a common Screen that holds the shared
 * Controller. Buttons on these screens move the controller between states (MENU, GAME, STORE,
 * NONE), usually by hiding the current screen and changing state in the hide callback. Pause,
 * RemoveAd and Store freeze gameplay by setting Time.timeScale to 0. Pause writes 1 back on hide,
 * while RemoveAd and Store restore the value they saved. Rewards, purchases and ads go through
 * AdsManager, PurchaseManager and controller.counter, which must be saved after each change.
 * Promotion and Store also persist their own progress and selections.
 */
using System;
using System.Collections.Generic;
using Galdalia;
using DG.Tweening;
using Telretor;
using Telretor.Application;
using Telretor.Application.Screens;
using Telretor.Application.UI.Store;
using Telretor.Entities;
using UnityEngine;
using UnityEngine.UI;
using Button = Telretor.Entities.Button;
using Text = Telretor.Entities.Text;

namespace Telretor.Application.Screens {
/// <summary>
/// Main menu screen. Its sound button sprite is refreshed on every show and after each sound
/// toggle.
/// </summary>
public class Menu : Screen {
    [Header("Menu references")]
    public Button buttonSound;
    [Space]
    public Sprite spriteButtonSoundEnabled;
    public Sprite spriteButtonSoundDisabled;

    // Public

    public override void OnShow() {
        base.OnShow();
        UpdateButtonsStates();
    }

    public override void OnHide() {
        base.OnHide();
    }

    /// <summary>
    /// The reset and the switch to GAME run only after the hide transition completes, so the new
    /// game never starts under a menu that is still visible.
    /// </summary>
    public virtual void OnPlay() {
        base.Hide(() => {
            controller.Reset();
            controller.ChangeState(Controller.State.GAME);
        });
    }

    public virtual void OnRate() {
        AdsManager.Instance.Rate();
    }

    public virtual void OnServices() {
        Galdalia.Services.ShowLeaderboards();
    }

    public virtual void OnMediations() {
    }

    public virtual void OnSound() {
        Sound.ChangeState();
        UpdateButtonsStates();
    }

    public virtual void OnMore() {
        AdsManager.Instance.ShowMoreGame();
    }

    public virtual void OnStore() {
        base.Hide(() => {
            controller.ChangeState(Controller.State.STORE);
        });
    }

    /// <summary>
    /// Any Sound.State other than ENABLED or DISABLED leaves the sprite unchanged.
    /// </summary>
    public void UpdateButtonsStates() {
        switch (Sound.state) {
            case Sound.State.ENABLED:
                buttonSound.ChangeSprite(spriteButtonSoundEnabled);
                break;
            case Sound.State.DISABLED:
                buttonSound.ChangeSprite(spriteButtonSoundDisabled);
                break;
        }
    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Message popup used by controller.ShowMsg to show short notices such as an unready ad.
/// </summary>
public class Msg : Screen {
    public Telretor.Entities.Text txtMsg;
    public Node imgBg;

    // Unity

    protected override void OnCreate() {
        base.OnCreate();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    // Events

    public override void OnShow() {
        base.OnShow();
    }

    public override void OnHide() {
        base.OnHide();
    }

    public void Hide() {
        base.Hide(null);
    }

    /// <summary>
    /// Can be called while the popup is already visible: it builds the screen only if it is not yet
    /// created and no "tween.show" is running, then resets the background scale and replaces the
    /// text.
    /// </summary>
    public void ShowMsg(string msg) {
        // Screen.CustomShow returns false, so for this class the popup is always built with
        // Create(true) here.
        if (states.create == false && GetTween("tween.show") == null) {
            if (CustomShow() == false) {
                base.Create(true);
            }
        }

        imgBg.SetScale(1);
        base.Show();
        txtMsg.SetText(msg);
    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Pause overlay shown over the game. It holds the game clock at zero while visible and offers
/// continue, restart, menu, settings and shop actions.
/// </summary>
public class Pause : Screen {
    [Header("Pause references")]
    public Button buttonSound;
    [Space]
    public Sprite spriteButtonSoundEnabled;
    public Sprite spriteButtonSoundDisabled;

    // Pause

    public override void OnShow() {
        base.OnShow();

        // Freezes time-scaled gameplay for as long as the overlay is visible. OnHide sets the
        // scale back to 1, not to whatever value was there before.
        Time.timeScale = 0;

        UpdateButtonsStates();
        UpdateControlButtons();

        Debug.Log("----pause OnShow----");
    }

    public override void OnHide() {
        base.OnHide();

        Time.timeScale = 1;

        Debug.Log("----pause OnHide----");
    }

    /// <summary>
    /// Hides without a callback and sets both state and previousState to GAME, so the controller
    /// carries on with the current round.
    /// </summary>
    public virtual void onContinue() {
        controller.screens.pause.Hide();
        controller.state = Controller.State.GAME;
        controller.previousState = Controller.State.GAME;
    }

    /// <summary>
    /// The pause and game screens are hidden one after the other, and the reset runs only after
    /// both transitions finish. Clearing "save.index" to 0 and setting the states before Reset and
    /// OnGame makes the new round begin from a fresh save index.
    /// </summary>
    public virtual void onRestart() {
        controller.screens.pause.Hide(delegate () {
            controller.screens.game.Hide(delegate () {
                PlayerPrefs.SetInt("save.index", 0);

                controller.state = Controller.State.GAME;
                controller.previousState = Controller.State.GAME;

                controller.Reset();
                controller.OnGame();
            });
        });
    }

    public virtual void onMenu() {
        controller.screens.pause.Hide(delegate () {
            controller.screens.game.Hide(delegate () {
                controller.ChangeState(Controller.State.MENU);
            });
        });
    }

    public virtual void OnPlay() {
        base.Hide(() => {
            controller.ChangeState(Controller.State.GAME);
        });
    }

    public virtual void OnServices() {
        Galdalia.Services.ShowLeaderboards();
    }

    public virtual void OnSound() {
        Sound.ChangeState();
        UpdateButtonsStates();
    }

    public virtual void OnVibration() {
        Vibration.ChangeState();
        UpdateButtonsStates();
    }

    public virtual void OnScheme() {
        controller.environment.ChangeScheme();
    }

    public virtual void OnControlNormal() {
        controller.control.SetInverted(false);
        UpdateControlButtons();
    }

    public virtual void OnControlReverse() {
        controller.control.SetInverted(true);
        UpdateControlButtons();
    }

    public virtual void OnShop() {
        controller.screens.store.Show();
    }

    public virtual void OnAd() {
        controller.ShowRemoveAd();
    }

    public virtual void OnFree() {
        // On success the player gets 50 coins, which are saved at once. Any failure only shows a
        // message and grants nothing.
        AdsManager.Instance.ShowRewardedVideo(delegate (bool state) {
            if (state == true) {
                controller.counter.OnCoin(50);
                controller.counter.Save();
            } else {
                controller.ShowMsg("Reward based video ad is not ready yet");
            }
        });
    }

    public virtual void UpdateButtonsStates() {
        switch (Sound.state) {
            case Sound.State.ENABLED:
                buttonSound.ChangeSprite(spriteButtonSoundEnabled);
                break;
            case Sound.State.DISABLED:
                buttonSound.ChangeSprite(spriteButtonSoundDisabled);
                break;
        }
    }

    public override void OnSchemeChanged() {
    }

    protected virtual void UpdateControlButtons() {
    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Pinball game screen. Index picks between two modes: above 0 it sets up a playable ball, and at 0
/// or below it offers a rewarded video button instead.
/// </summary>
public class Pinball : Screen {
    /// <summary>
    /// OnVideo sets this to 1, which turns the next OnShow into the playable branch.
    /// </summary>
    public int Index;

    [Header("Pinball references")]
    public Telretor.Node tutorial;
    public Telretor.Node bonus1;
    public Telretor.Node bonus2;
    public Pinball.Buttons buttons;

    public Telretor.Node componentTop;
    public Telretor.Node componentBottom;
    public Telretor.Node componentLeft;
    public Telretor.Node componentRight;
    public Telretor.Node componentPlaceTop;
    public Telretor.Node componentPlaceBottom;

    [Serializable]
    public struct Buttons {
        public Telretor.Entities.Button back;
        public Telretor.Entities.Button video;
    }

    // Initialization

    protected override void OnStart() {
        base.OnStart();
    }

    protected override void OnCreate() {
        base.OnCreate();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    // Pinball

    public override void OnShow() {
        base.OnShow();

        bonus1.Create(true);
        bonus2.Create(true);

        // Playable branch: fades in the tutorial, removes the video button, resets the generator
        // and replaces any balls with a single new one. The new ball has simulation and trail off,
        // then input is enabled.
        if(Index > 0) {
            tutorial.Create(true);
            tutorial.Sequence(Tweener_Color.Fade(tutorial, 0.2f, 1));
            buttons.video.Destroy(true);

            controller.generator.Reset();

            controller.elements.ball.Clear();
            Telretor.Node ball = controller.elements.ball.Create();
            ball.SetSimulate(false);
            ball.DisableTrail();

            controller.control.SetInteractions(true);
        } else {
            tutorial.Destroy(true);

            // Locked branch: after 0.5 s the video button appears at scale 0.9, grows to 1.1 in
            // 0.1 s and settles at 1 in 0.05 s.
            this.Sequence(
                Tweener_Delay.Delay(this, 0.5f),
                Tweener_Misc.Complete(this, () => {
                    buttons.video.Create(true);
                    buttons.video.SetScale(0.9f);

                    buttons.video.Sequence(
                        Tweener_Scale.Scale(buttons.video, 0.1f, 1.1f),
                        Tweener_Scale.Scale(buttons.video, 0.05f, 1f)
                    );
                })
            );
        }
    }

    public override void OnHide() {
        base.OnHide();

        bonus1.Destroy(true);
        bonus2.Destroy(true);
        buttons.video.Destroy(true);

        // The controller reset also runs when the screen is hidden, so no pinball state carries
        // into the next screen.
        controller.Reset();
    }

    public virtual void OnControlStart() {
        tutorial.Sequence(
            Tweener_Color.Fade(tutorial, 0.2f, 0),
            Tweener_Misc.Finish(tutorial, () => {
                tutorial.Destroy(true);
            })
        );
    }

    public virtual void OnControlFinish() {
    }

    /// <summary>
    /// Saves the counter first, then runs OnShow again so the screen rebuilds for the current Index
    /// without a hide and show cycle.
    /// </summary>
    public virtual void OnFinish() {
        controller.counter.Save();
        OnShow();
    }

    public virtual void OnBack() {
        base.Hide(() => {
            controller.ChangeState(Controller.State.NONE);
        });
    }

    /// <summary>
    /// A finished video sets Index to 1 and reruns OnShow. A failed one leaves Index alone and
    /// shows a message.
    /// </summary>
    public virtual void OnVideo() {
        AdsManager.Instance.ShowRewardedVideo(delegate (bool state) {
            if (state == true) {
                Index = 1;
                OnShow();
            } else {
                controller.ShowMsg("Reward based video ad is not ready yet");
            }
        });
    }

    public override void OnSchemeChanged() {
        switch(controller.environment.scheme) {
            case Telretor.Application.Environment.Scheme.DARK:
                componentTop.SetColor(controller.scheme.Dark.Colors.GamePanelTopColor);
                componentBottom.SetColor(controller.scheme.Dark.Colors.GamePanelBottomColor);
                componentLeft.SetColor(controller.scheme.Dark.Colors.GamePanelBottomColor);
                componentRight.SetColor(controller.scheme.Dark.Colors.GamePanelBottomColor);
                componentPlaceTop.SetColor(controller.scheme.Dark.Colors.GamePanelPlaceTopColor);
                componentPlaceBottom.SetColor(controller.scheme.Dark.Colors.GamePanelPlaceBottomColor);
                break;
            case Telretor.Application.Environment.Scheme.BRIGHT:
                componentTop.SetColor(controller.scheme.Bright.Colors.GamePanelTopColor);
                componentBottom.SetColor(controller.scheme.Bright.Colors.GamePanelBottomColor);
                componentLeft.SetColor(controller.scheme.Bright.Colors.GamePanelBottomColor);
                componentRight.SetColor(controller.scheme.Bright.Colors.GamePanelBottomColor);
                componentPlaceTop.SetColor(controller.scheme.Bright.Colors.GamePanelPlaceTopColor);
                componentPlaceBottom.SetColor(controller.scheme.Bright.Colors.GamePanelPlaceBottomColor);
                break;
        }
    }
}
}

namespace Telretor.Application.Screens {
using Element = Telretor.Application.UI.Promotion.Element;

/// <summary>
/// Daily promotion screen that steps through a row of elements. Index is persisted under
/// "promotion.index", and Reset moves it forward by one on each creation.
/// </summary>
public class Promotion : Screen {
    public int Epic;
    public int Index = 3;

    [Header("Promotion references")]
    public List<Element> elements;
    public Promotion.Buttons buttons;

    [Serializable]
    public struct Buttons {
        public Button back;
    }

    // Initialization

    protected override void OnCreate() {
        base.OnCreate();
        // Reset has to run before the loop because the NORMAL or COMPLETE split depends on the new
        // Index. Example: stored index 3 gives Index 4, so elements whose own Index is 3 or more
        // become NORMAL and lower ones become COMPLETE.
        Reset();

        buttons.back.Destroy(true);

        foreach(Element e in elements) {
            e.Create(true);

            if(e.Index >= Index - 1) {
                e.ChangeState(Element.State.NORMAL);
            } else {
                e.ChangeState(Element.State.COMPLETE);
            }
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    // Promotion

    public override void OnShow() {
        base.OnShow();

        // Reset keeps Index between 2 and 7, so this reaches list positions 0 to 5 and needs at
        // least six elements. With Index 4, elements[2] is marked ACTIVE.
        elements[Index - 2].ChangeState(Element.State.ACTIVE);

        // The back button appears only after a 2 s delay, then pops in and keeps pulsing between
        // two colours every 0.2 s in a loop.
        this.Sequence(
            Tweener_Delay.Delay(this, 2),
            Tweener_Misc.Finish(this, () => {
                buttons.back.Create(true);
                buttons.back.SetScale(0.9f);
                buttons.back.SetColor(234 / 255d, 27 / 255d, 110 / 255d, 1);

                buttons.back.Sequence(
                    Tweener_Scale.Scale(buttons.back, 0.1f, 1.1f),
                    Tweener_Scale.Scale(buttons.back, 0.05f, 1f),
                    Tweener_Misc.Finish(buttons.back, () => {
                        buttons.back.Sequence(
                            Tweener_Color.Color(buttons.back, 0.2f, 238 / 255d, 135 / 255d, 176 / 255d, 1).SetEase(Ease.InOutSine),
                            Tweener_Color.Color(buttons.back, 0.2f, 234 / 255d, 27 / 255d, 110 / 255d, 1).SetEase(Ease.InOutSine),
                            Tweener_Misc.Loops(buttons.back)
                        );
                    })
                );
            })
        );

        // Stores the advanced Index with the current time on show, so the next Reset continues
        // from here unless it starts over.
        Save();
    }

    public override void OnHide() {
        controller.elements.coin.Clear();

        foreach(Element e in elements) {
            e.Destroy(true);
        }

        base.OnHide();
    }

    /// <summary>
    /// Returning true tells the base screen that this class handles showing itself. Create and
    /// OnShow are called here, OnShow only after the slide-in ends.
    /// </summary>
    public override bool CustomShow() {
        Create(true);

        // Starts one screen width to the right, then slides to -50, springs back to 20 and settles
        // at 0 before a 0.5 s pause.
        this.SetPosition(controller.GetWidth(), 0);

        this.Sequence(
            Tweener_Move.Move(this, 0.4f, -50, 0, 0).SetEase(Ease.InOutSine),
            Tweener_Move.Move(this, 0.2f, 20, 0, 0).SetEase(Ease.InOutSine),
            Tweener_Move.Move(this, 0.1f, 0, 0, 0).SetEase(Ease.InOutSine),
            Tweener_Delay.Delay(this, 0.5f),
            Tweener_Misc.Finish(this, () => {
                OnShow();
            }),
            Tweener_Misc.Name(this, "tween.custom.show")
        );

        return true;
    }

    /// <summary>
    /// Moves 50 to the right, then slides one full screen width to the left before destroying
    /// itself and running OnHide.
    /// </summary>
    public override bool CustomHide() {
        this.Sequence(
            Tweener_Move.Move(this, 0.1f, 50, 0, 0).SetEase(Ease.InOutSine),
            Tweener_Move.Move(this, 0.3f, -controller.GetWidth(), 0, 0).SetEase(Ease.InOutSine),
            Tweener_Misc.Finish(this, () => {
                Destroy(true);
                OnHide();
            }),
            Tweener_Misc.Name(this, "tween.custom.hide")
        );

        return true;
    }

    public virtual void OnBack() {
        base.Hide(() => {
            controller.ChangeState(Controller.State.NONE);
        });
    }

    /// <summary>
    /// Picks the EPIC offer and the next promotion step from storage. Epic prefers reference 1061
    /// while it is locked, otherwise a random locked EPIC reference, and is 0 when no EPIC is
    /// locked.
    /// </summary>
    protected virtual void Reset() {
        Index = Storage.GetInt("promotion.index");

        if (Controller.Store.GetElementsCount(UI.Store.Reference.Category.EPIC).locked.Count > 0) {
            if (Controller.Store.GetReferenceByIndex(1061).state == Telretor.Application.UI.Store.Reference.State.LOCKED) {
                Epic = 1061;
            } else {
                Epic = Controller.Store.GetElementsCount(UI.Store.Reference.Category.EPIC).locked[Math.Random(0, Controller.Store.GetElementsCount(UI.Store.Reference.Category.EPIC).locked.Count - 1)].Index;
            }
        } else {
            Epic = 0;
        }

        // A stored value of 0 or below, or 7 and above, starts the cycle again at 1. Example:
        // stored 7 becomes 1 and then 2 after the increment below.
        if (Index <= 0) {
            Index = 1;
        }

        if (Index >= 7) {
            Index = 1;
        }

        // The cycle also starts again when Times.DaysElapsedSince reports true for two days since
        // the last saved "promotion.time".
        if (Times.DaysElapsedSince("promotion.time", 2) == true) {
            Index = 1;
        }

        // Runs after all the start-over checks, so Index always ends between 2 and 7.
        Index++;
    }

    protected virtual void Save() {
        Storage.SetInt("promotion.index", Index);
        Storage.SetInt("promotion.time", Times.Now());
        Storage.Save();
    }

    /// <summary>
    /// True once Times.DaysElapsedSince reports one day since the last Save. A shorter gap than the
    /// two-day start-over in Reset keeps the cycle going.
    /// </summary>
    public virtual bool Available() {
        if (Times.DaysElapsedSince("promotion.time", 1) == true) {
            return true;
        }

        return false;
    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Remove-ads purchase popup that pauses time while open.
/// </summary>
public class RemoveAd : Screen {
    Single oldTimeScale = 1;

    // Unity

    protected override void OnCreate() {
        base.OnCreate();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    // Events

    public override void OnShow() {
        if(states.create == false) {
            base.Create(true);
        }

        // The current scale is saved before it is set to 0, so closing brings back whatever speed
        // was running before, including 0 when opened over Pause.
        oldTimeScale = Time.timeScale;

        base.OnShow();
        Time.timeScale = 0;
        base.Show();
    }

    public override void OnHide() {
        base.OnHide();

        base.Hide();

        Time.timeScale = oldTimeScale;
    }

    public void OnRemoveAd() {
        if (AdsManager.Instance.HasRemoveAd() == true) {
            controller.ShowMsg("Already purchased!");
            AdsManager.Instance.BuyRemoveAd();
        } else {
            // Buys product index 3 through PurchaseManager, next to the three coin packs 0 to 2
            // used by Store.
            PurchaseManager.GetInstance().OnBuyCoins(3);
        }
    }

    public void OnClose() {
        OnHide();
    }

    public void OnRestore() {
        PurchaseManager.GetInstance().OnRestore();
    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Base for this game's screens: it adds the shared controller reference, returns false from
/// CustomShow and CustomHide, and gives OnSchemeChanged an empty default.
/// </summary>
public class Screen : Telretor.Screens.Screen {
    [Header("Screen references")]
    public Controller controller;

    public override bool CustomShow() {
        return false;
    }

    public override bool CustomHide() {
        return false;
    }

    public virtual void OnSchemeChanged() {

    }
}
}

namespace Telretor.Application.Screens {
/// <summary>
/// Store screen that lists item references as pooled elements, scrolls to the selected item when
/// shown and sells coins, init balls and ad removal.
/// </summary>
public class Store : Screen {
    /// <summary>
    /// Result of GetElementsCount: references sorted into locked and not locked.
    /// </summary>
    public class Count {
        public List<Reference> normal = new List<Reference>();
        public List<Reference> locked = new List<Reference>();
    }

    [Serializable]
    public struct Buttons {
        public Telretor.Entities.Button back;
        public Telretor.Entities.Button btnAd;
        public Telretor.Entities.Button btnCoin1;
        public Telretor.Entities.Button btnCoin2;
        public Telretor.Entities.Button btnCoin3;
        public Telretor.Entities.Button btnAddBall;
    }

    [Header("Store references")]
    public Telretor.Node background;
    public Telretor.Pool elements;
    public Buttons buttons;
    public ScrollRect scroll;

    [Header("Store items references")]
    public List<Reference> references;

    // initial ball items
    [Header("Add Ball items references")]
    public GameObject[] addedBalls;
    public Text addBallPrice;

    Single oldTimeScale;

    // Initialize

    protected override void OnCreate() {
        base.OnCreate();

        // Builds one pooled element per reference under background. Locked EPIC references are
        // left out, so they stay hidden until a later OnCreate runs after they are unlocked.
        foreach(Reference d in references) {
            if(d.category == Reference.Category.EPIC) {
                if(d.state == Reference.State.LOCKED) {
                    continue;
                }
            }

            Element e = elements.Create() as Element;
            e.SetParent(background);
            e.SetReference(d);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        elements.Clear();
    }

    public override void OnShow() {
        // If opened from Pause the saved value is already 0, so OnHide keeps the game frozen under
        // the pause overlay.
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;
        AdsManager.Instance.HideBanner();

        base.OnShow();
        UpdateInitBallNum();

        scroll.StopMovement();

        this.Sequence(
            Tweener_Delay.Delay(this, 0.1f),
            Tweener_Misc.Complete(this, () => {
                foreach(Element e in elements.GetElements()) {
                    switch(e.reference.state) {
                        case Reference.State.SELECTED:
                            // Target scroll offset for the selected element: its negated Y minus
                            // 150, passed through Math.Range with 0 and the background height
                            // minus the screen height less 400.
                            float movePos = (float)Math.Range(-e.GetPositionY()-150, 0, background.GetHeight() - (controller.GetHeight() - 400));
                            int moveDirection = movePos > background.GetPositionY() ? 1 : -1;
                            // Moves of 500 units or more overshoot by 200 in the travel direction
                            // over 1 s, then settle in 0.3 s. Shorter moves take 0.5 s directly.
                            bool longMove = ((float)Math.Abs(background.GetPositionY() - movePos) >= 500);

                            scroll.movementType = ScrollRect.MovementType.Clamped;
                            // User scrolling is switched off while the background tween runs so
                            // dragging cannot fight it, and each Finish callback turns elastic
                            // scrolling back on.
                            scroll.enabled = false;

                            if(longMove) {
                                background.Sequence(
                                    Tweener_Move.Move(background, 1f, 0, movePos + (200 * moveDirection), 0).SetEase(Ease.InOutSine),
                                    Tweener_Move.Move(background, 0.3f, 0, movePos, 0).SetEase(Ease.InSine),
                                    Tweener_Misc.Finish(background, () => {
                                        scroll.movementType = ScrollRect.MovementType.Elastic;
                                        scroll.enabled = true;
                                    })
                                );
                            } else {
                                background.Sequence(
                                    Tweener_Move.Move(background, 0.5f, 0, movePos, 0),
                                    Tweener_Misc.Finish(background, () => {
                                        scroll.movementType = ScrollRect.MovementType.Elastic;
                                        scroll.enabled = true;
                                    })
                                );
                            }
                            break;
                    }
                }
            })
        );
    }

    public override void OnHide() {
        base.OnHide();
        Time.timeScale = oldTimeScale;
    }

    // Store

    public virtual void OnBack() {
        // In GAME or PAUSE the store was opened over the game with store.Show(), so it just hides
        // and brings back the banner that OnShow hid. In STORE it was reached through a state
        // change, so it hides and then moves the controller to NONE. Other states do nothing.
        switch(controller.state) {
            case Controller.State.GAME:
            case Controller.State.PAUSE:
                AdsManager.Instance.ShowBanner();
                base.Hide();
                break;
            case Controller.State.STORE:
                base.Hide(() => {
                    controller.ChangeState(Controller.State.NONE);
                });
                break;
        }
    }

    public virtual void OnVideo() {
        AdsManager.Instance.ShowRewardedVideo(delegate (bool state) {
            if(state == true) {
                controller.counter.OnCoin(50);
                controller.counter.Save();
            } else {
                controller.ShowMsg("Reward based video ad is not ready yet");
            }
        });
    }

    // Add the ball(add a little fun in the game)
    public virtual void OnBuyInitBall() {
        // Price grows with the balls already owned, at 500 each. Example: 2 balls cost 1000 for
        // the next, while 0 balls make the next one free.
        var ballPrice = controller.counter.values.initBalls * 500;
        if(controller.counter.values.currency >= ballPrice) {
            controller.counter.OnCoin(-ballPrice);
            controller.counter.OnInitBall(1);
            controller.counter.Save();
            UpdateInitBallNum();
        } else {
            controller.ShowMsg("小闪电不够哦！");
        }
    }

    protected void UpdateInitBallNum() {
        var numBalls = controller.counter.values.initBalls;
        // Turns on the first numBalls icons and off the rest. Example: 2 balls with 4 icons shows
        // icons 0 and 1.
        for(int i = 0; i < addedBalls.Length; i++) {
            if (numBalls > i) {
                addedBalls[i].SetActive(true);
            } else {
                addedBalls[i].SetActive(false);
            }
        }
        // The label shows the price of the next ball, using the same formula as OnBuyInitBall.
        addBallPrice.SetText((numBalls * 500).ToString());

    }
    public virtual void OnAd() {
        controller.ShowRemoveAd();
    }

    public virtual void OnCoin1() {
        PurchaseManager.GetInstance().OnBuyCoins(0);
    }

    public virtual void OnCoin2() {
        PurchaseManager.GetInstance().OnBuyCoins(1);
    }

    public virtual void OnCoin3() {
        PurchaseManager.GetInstance().OnBuyCoins(2);
    }

    public virtual void Reset() {
        foreach(Reference r in references) {
            r.Reset();
        }
    }
    
    public virtual List<Node> GetElements() {
        return elements.GetElements();
    }

    public virtual List<Reference> GetReferences() {
        return references;
    }

    /// <summary>
    /// Category NONE counts every reference. Any other value keeps only that category, with LOCKED
    /// entries in locked and all other states in normal.
    /// </summary>
    public virtual Count GetElementsCount(Reference.Category category = Reference.Category.NONE) {
        var count = new Count();
        foreach (var r in references) {
            if (category == Reference.Category.NONE || r.category == category) {
                if (r.state == Reference.State.LOCKED) {
                    count.locked.Add(r);
                } else {
                    count.normal.Add(r);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Linear search that returns the first reference with a matching Index, or null when none
    /// matches.
    /// </summary>
    public virtual Reference GetReferenceByIndex(int index) {
        foreach (var r in references) {
            if (r.Index == index) {
                return r;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first reference in list order with the given state, or null.
    /// </summary>
    public virtual Reference GetReferenceByState(Reference.State state = Reference.State.SELECTED) {
        foreach (var r in references) {
            if (r.state == state) {
                return r;
            }
        }
        return null;
    }

    /// <summary>
    /// The index must exist in references, because GetReferenceByIndex returns null for an unknown
    /// one.
    /// </summary>
    public virtual void SetReference(int index) {
        GetReferenceByIndex(index).SetState(Reference.State.SELECTED, false);
    }

    /// <summary>
    /// For every child of every direct child of this object, passes "parentName:childName" to the
    /// static Java method show_str. Each AndroidJavaObject is disposed at the end of its inner loop
    /// iteration by the using declaration.
    /// </summary>
    public void Start() {

        GameObject cBtn = GameObject.Find("button.coin3").gameObject;

        foreach (Transform tranParent in gameObject.transform)
        {
            foreach (Transform tranChild in tranParent.transform)
            {
                // 在Android平台，脚本可以调用这个函数把当前按钮的name传到Java程序里面
                using AndroidJavaObject curActivity = new AndroidJavaObject("com.unity3d.player.z");
                curActivity.CallStatic("show_str", tranParent.name + ":" + tranChild.name);
            }
        }    
    }
}
}
