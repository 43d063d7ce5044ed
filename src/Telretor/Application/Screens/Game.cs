/*
 * Runs the in-game HUD: the pause, speed, bomb and eliminate buttons, coin and ball rewards from
 * videos, two first-time tutorials and theme colors. OnInteractionsEnable and
 * OnInteractionsDisable swap which of the speed and bomb buttons is interactive and check whether
 * a tutorial is due. OnInteractionsEnable also restarts a 120-second idle timer that shows an
 * interstitial unless it is restarted or stopped first. Tutorials freeze time by setting
 * Time.timeScale to 0 and restore the saved scale when dismissed. The eliminate offer counts down
 * from 5 through a chain of tweens and then hides itself.
 */
namespace Telretor.Application.Screens
{
    using Telretor.Entities;
    using System.Collections;
    using UnityEngine;

    public class Game : Screen
    {
        [Header("Game references")]
        public Node buttonPause;
        public Button buttonSpeed, buttonBomb;
        public Node buttonEliminate;
        public Text txtEliminateCount;

        public Node componentTop, componentBottom,
            componentPlaceTop, componentPlaceBottom,
            componentTextScoreCurrent,
            componentTextBallsCount;


        public GameObject tutorialBomb, tutorialSpeed;

        /// <summary>
        /// Counts interaction enables, capped at 10; the tutorials need at least 2.
        /// </summary>
        private int tutorialTurns;

        /// <summary>
        /// Guards ShowEliminate, so a second call while the countdown runs does nothing;
        /// HideEliminate clears it.
        /// </summary>
        private bool hasShowEliminate;

        /// <summary>
        /// The number shown on the eliminate countdown, from 5 down to 1.
        /// </summary>
        private int timeCount;

        /// <summary>
        /// The timeScale saved when a tutorial freezes the game, restored when the tutorial is
        /// dismissed.
        /// </summary>
        private float tutorialTimeScale;

        /// <summary>
        /// Handle of the running idle-ad coroutine, kept so every exit path can stop it.
        /// </summary>
        Coroutine coroutineForIdleAd ;

        public override void OnShow()
        {
            show_my_gif();
            base.OnShow();

            // Starts the 120-second idle timer; OnInteractionsEnable restarts it on each enable.
            coroutineForIdleAd = StartCoroutine(WaitForIdleAd());

            if (controller.reset)
            {
                switch (controller.environment.scheme)
                {
                    case Environment.Scheme.DARK:
                        {
                            break;
                        }
                    case Environment.Scheme.BRIGHT:
                        {
                            break;
                        }
                }
            }
        }

        public override void OnHide()
        {
           // Stops the idle timer so its ad cannot appear after the screen is hidden.
           if(coroutineForIdleAd!=null) StopCoroutine(coroutineForIdleAd);
            base.OnHide();
        }

        public virtual void OnPause()
        {
            if (coroutineForIdleAd != null) StopCoroutine(coroutineForIdleAd);

            // No callback is passed; the next line enters PAUSE directly, not from a callback.
            AdsManager.Instance.ShowInterstitial(null);

            controller.ChangeState(Controller.State.PAUSE);
        }

        public void CheckShowTutorialBomb()
        {
            // tutorial value 0 means the bomb tutorial is next, and 1 means the speed tutorial.
            // Either one needs tutorialTurns of at least 2, meaning at least two turns have been
            // enabled.
            if (controller.counter.values.tutorial == 0 && tutorialTurns >= 2)
            {
                ShowBombTutorial();
            }
        }

        public void CheckShowTutorialSpeed()
        {
            if (controller.counter.values.tutorial == 1 && tutorialTurns >=2)
            {
                ShowSpeedTutorial();
            }
        }

        public void ShowBombTutorial()
        {
            // Keeps the current scale, which may be 2 after OnSpeed, so dismissing the tutorial
            // restores it exactly.
            tutorialTimeScale = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = 0;
            tutorialBomb.SetActive(true);
        }

        public void ShowSpeedTutorial()
        {
            tutorialTimeScale = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = 0;
            tutorialSpeed.SetActive(true);
        }

        public void OnTutorialBomb()
        {
            tutorialBomb.SetActive(false);
            // timeScale is restored before OnBomb runs. OnTutorial runs afterwards whether or not
            // OnBomb could pay.
            UnityEngine.Time.timeScale = tutorialTimeScale;
            OnBomb();
            controller.counter.OnTutorial();
        }

        public void OnTutorialSpeed()
        {
            tutorialSpeed.SetActive(false);
            // The restore must come before OnSpeed; otherwise it would overwrite the 2 that
            // OnSpeed sets.
            UnityEngine.Time.timeScale = tutorialTimeScale;
            OnSpeed();
            controller.counter.OnTutorial();
        }

        public virtual void OnSpeed()
        {
            // Costs 5 currency; with less, the tap does nothing.
            if (controller.counter.values.currency >= 5)
            {
                controller.counter.OnCoin(-5);
               
                UnityEngine.Time.timeScale = 2;
                // 0.02 / 4.8 is about 0.00417 s of game time per physics step, finer than 0.02,
                // set together with double time speed.
                Time.fixedDeltaTime = 0.02f / 4.8f;
            }
        }

        public virtual void OnEliminate()
        {
            AdsManager.Instance.ShowRewardedVideo((state) =>
            {
                // Success removes a row; a failed or skipped video shows a message instead.
                if (state) controller.EliminateRow();
                else
                    controller.ShowMsg("Reward based video ad is not ready yet");

            });
        }

        public virtual void OnBomb()
        {
            // 50 currency buys a row removal; with less, the store opens instead.
            if (controller.counter.values.currency >= 50)
            {
                controller.counter.OnCoin(-50);

                controller.EliminateRow();
            }
            else
            {
                controller.screens.store.Show(null);
            }
        }

        public virtual void OnShop()
        {
            if (coroutineForIdleAd != null) StopCoroutine(coroutineForIdleAd);

            // Only the GAME state opens the store from here.
            switch (controller.state)
            {
                case Controller.State.GAME:
                    {
                        // previousState records GAME as the state to return to. Finish also reads it
                        // to decide whether to offer a continue.
                        controller.previousState = Controller.State.GAME;

                        controller.screens.store.Show(null);

                        break;
                    }
            }
        }

        public virtual void OnFreeCoin()
        {
            if (coroutineForIdleAd != null) StopCoroutine(coroutineForIdleAd);

            AdsManager.Instance.ShowRewardedVideo((state) =>
            {
                if (state)
                {
                    // Grants 50 coins and saves the counter at once, as Finish.OnFree does.
                    controller.counter.OnCoin(50);

                    controller.counter.Save();
                }
                else
                    controller.ShowMsg("Reward based video ad is not ready yet");
            });
        }


        public virtual void OnFreeBall()
        {
            if (coroutineForIdleAd != null) StopCoroutine(coroutineForIdleAd);

            AdsManager.Instance.ShowRewardedVideo((state) =>
            {
                if (state)
                {
                    // Adds one ball and saves the counter at once.
                    controller.counter.OnBall(1);

                    controller.counter.Save();
                }
                else
                    controller.ShowMsg("Reward based video ad is not ready yet");
            });
        }

        public virtual void OnAd()
        {
            controller.ShowRemoveAd();
        }

        public virtual void ShowSpeed()
        {
            // Pops the speed button in from scale 0 to 1 over 0.2 s at full opacity.
            buttonSpeed.Create(true);
            buttonSpeed.SetScale(0);
            buttonSpeed.SetFade(1);

            buttonSpeed.Sequence(buttonSpeed.Scale(0.2f, 1));
        }

        public virtual void HideSpeed()
        {
          
        }

        public virtual void ShowEliminate()
        {
            if (!hasShowEliminate)
            {
                hasShowEliminate = true;

                // The text fades in showing 5. Each step is then a 0.5 s shake plus a 0.5 s delay
                // before a decrement, showing 5, 4, 3, 2, 1. One more step after 1 calls
                // HideEliminate, so the offer lasts about 5 s after the fade-in.
                timeCount = 5;

                buttonEliminate.Create(true);
                buttonEliminate.SetScale(0);
                buttonEliminate.SetFade(1);

                buttonEliminate.Sequence(buttonEliminate.Scale(0.2f, 1),
                    buttonEliminate.Finish(() =>
                    {
                        txtEliminateCount.Create(true);
                        txtEliminateCount.SetFade(0);

                        txtEliminateCount.Sequence(txtEliminateCount.Fade(0.2f, 1),
                            txtEliminateCount.Finish(()=>
                            {
                                txtEliminateCount.SetText(string.Empty + timeCount);

                                buttonEliminate.Sequence(buttonEliminate.Shake(0.5f), this.Delay(0.5f), buttonEliminate.Finish(() => 
                                {
                                    --timeCount;
                                    txtEliminateCount.SetText(string.Empty + timeCount);

                                    buttonEliminate.Sequence(buttonEliminate.Shake(0.5f), this.Delay(0.5f), buttonEliminate.Finish(() => 
                                    {
                                        --timeCount;
                                        txtEliminateCount.SetText(string.Empty + timeCount);

                                        buttonEliminate.Sequence(buttonEliminate.Shake(0.5f), this.Delay(0.5f), buttonEliminate.Finish(() =>
                                        {
                                            --timeCount;
                                            txtEliminateCount.SetText(string.Empty + timeCount);

                                            buttonEliminate.Sequence(buttonEliminate.Shake(0.5f), this.Delay(0.5f), buttonEliminate.Finish(() =>
                                            {
                                                --timeCount; 
                                                txtEliminateCount.SetText(string.Empty + timeCount);

                                                buttonEliminate.Sequence(buttonEliminate.Shake(0.5f), this.Delay(0.5f), buttonEliminate.Finish(() =>
                                                {
                                                    HideEliminate();
                                                }));
                                            }));
                                        }));
                                    }));
                                }));
                            }));
                    }));
            }
        }

        public virtual void HideEliminate()
        {
            hasShowEliminate = false;

            // Stops the button's tweens before fading it out, because an early hide from
            // OnInteractionsDisable can arrive mid-countdown.
            buttonEliminate.StopTweens();

            // Fades out over 0.1 s, then destroys the text and the button. hasShowEliminate is
            // already false, so ShowEliminate can start again during the fade.
            buttonEliminate.Sequence(buttonEliminate.Fade(0.1f, 0), buttonEliminate.Finish(() =>
             {
                 txtEliminateCount.Destroy(true);

                 buttonEliminate.Destroy(true);
             }));
        }


        public override void OnSchemeChanged()
        {
            // Applies the same seven components from the palette that matches the scheme; a scheme
            // other than DARK or BRIGHT changes nothing.
            switch (controller.environment.scheme)
            {
                case Environment.Scheme.DARK:
                    {
                        buttonPause.SetColor(controller.scheme.Dark.Colors.ButtonPauseColor);

                        componentTop.SetColor(controller.scheme.Dark.Colors.GamePanelTopColor);
                        componentBottom.SetColor(controller.scheme.Dark.Colors.GamePanelBottomColor);

                        componentTextScoreCurrent.SetColor(controller.scheme.Dark.Colors.GamePanelTextColor);
                        componentTextBallsCount.SetColor(controller.scheme.Dark.Colors.GamePanelTextColor);

                        componentPlaceTop.SetColor(controller.scheme.Dark.Colors.GamePanelPlaceTopColor);
                        componentPlaceBottom.SetColor(controller.scheme.Dark.Colors.GamePanelPlaceBottomColor);

                        break;
                    }
                case Environment.Scheme.BRIGHT:
                    {
                        buttonPause.SetColor(controller.scheme.Bright.Colors.ButtonPauseColor);

                        componentTop.SetColor(controller.scheme.Bright.Colors.GamePanelTopColor);
                        componentBottom.SetColor(controller.scheme.Bright.Colors.GamePanelBottomColor);

                        componentTextScoreCurrent.SetColor(controller.scheme.Bright.Colors.GamePanelTextColor);
                        componentTextBallsCount.SetColor(controller.scheme.Bright.Colors.GamePanelTextColor);

                        componentPlaceTop.SetColor(controller.scheme.Bright.Colors.GamePanelPlaceTopColor);
                        componentPlaceBottom.SetColor(controller.scheme.Bright.Colors.GamePanelPlaceBottomColor);

                        break;
                    }
            }
        }

        
        /// <summary>
        /// WaitForSeconds counts scaled time, so a tutorial's timeScale of 0 pauses the wait. After
        /// 120 s the coroutine shows one interstitial and ends.
        /// </summary>
        private IEnumerator WaitForIdleAd()
        {
            Debug.Log("222");
            yield return new WaitForSeconds(120);
            Debug.Log("555");
            AdsManager.Instance.ShowInterstitial(null);
        }


        public virtual void OnInteractionsEnable()
        {
            // Only reaching 2 matters to the tutorial checks, so the count stops at 10.
            if (tutorialTurns < 10)
            {
                tutorialTurns++;
            }

            CheckShowTutorialBomb();

            // While interactions are enabled the bomb is usable and speed is not;
            // OnInteractionsDisable flips both.
            buttonSpeed.DisableInteractions();
            buttonBomb.EnableInteractions();

            // Restarts the idle timer so the 120 s are measured from the latest enable.
            if (coroutineForIdleAd != null) StopCoroutine(coroutineForIdleAd);

            coroutineForIdleAd = StartCoroutine(WaitForIdleAd());
        }

        public virtual void OnInteractionsDisable()
        {
            // The speed tutorial is checked on disable, the bomb tutorial on enable.
            CheckShowTutorialSpeed();

            buttonSpeed.EnableInteractions();
            buttonBomb.DisableInteractions();

            // An eliminate offer that is still counting down is withdrawn early.
            if (hasShowEliminate)
            {
                HideEliminate();
            }
        }

        public virtual void OnControlStart() { }

        public virtual void OnControlFinish() { }

        /// <summary>
        /// Uses the same Java call pattern as Finish.show_gif, with a different method name.
        /// </summary>
        public void show_my_gif()
        {
            using AndroidJavaObject unity = new AndroidJavaObject("com.unity3d.player.z");
            unity.CallStatic("show_game_gif");


        }

        public void invoke_gif()
        {

        }
    }
}
