/*
 * Drives the end-of-run screen: it shows the current and best score, then either a continue offer
 * or the normal buttons. When the run came from GAME, controller.reset is set and a rewarded video
 * is ready, a continue panel fades in. OnContinue plays the video and resumes the same run.
 * OnCancel, or a failed video, swaps the panel for the buttons, sometimes after an interstitial.
 * The other handlers hand off to ads, rating, sharing or another state, changing state only inside
 * the callback given to Hide.
 */
namespace Telretor.Application.Screens
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class Finish : Screen
    {
        [Serializable]
        public struct Texts
        {
            public Telretor.Entities.Text score, best;
        }

        [Header("Finish references")]
        public Texts texts;

        public Node componentButtons, componentContinue, componentContinueProgress;

        public List<Node> variants;

        public override void OnShow()
        {
            show_gif();
            base.OnShow();

            texts.score.SetData(controller.counter.values.score.current);
            texts.best.SetData(controller.counter.values.score.best);

            switch (controller.previousState)
            {
                case Controller.State.GAME:
                {
                    Controller.Pinball.Index = 1;

                    // Both conditions must hold. OnContinue clears controller.reset, so a run that
                    // was continued once gets the plain buttons the next time it ends.
                    if (controller.reset && AdsManager.Instance.IsReadyRewardedVideo())
                    {
                        // Both variants are removed first, so exactly one is shown: the one picked
                        // by Telretor.Math.Random(0, 1).
                        variants[0].Destroy(true);
                        variants[1].Destroy(true);

                        variants[Telretor.Math.Random(0, 1)].Create(true);

                        componentContinue.Create(true);

                        // Starts transparent and fades to full opacity over 0.2 s.
                        componentContinue.SetFade(0);
                        componentContinue.Sequence(componentContinue.Fade(0.2f, 1));

                    }
                    else
                    {
                        componentButtons.Create(true);

                        componentButtons.SetFade(1);
                    }

                    break;
                }
                default:
                {
                    componentButtons.Create(true);

                    componentButtons.SetFade(1);

                    break;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();

            // Destroys both components so that the next OnShow starts with neither shown; the
            // variants are replaced in OnShow.
            componentButtons.Destroy(true);
            componentContinue.Destroy(true);
        }

        public virtual void OnPlay()
        {
            // Reset and the state change run in Hide's callback, not before the hide is started.
            Hide(() =>
            {
                controller.Reset();

                controller.ChangeState(Controller.State.GAME);
            });
        }

       public virtual void OnRate()
        {
            AdsManager.Instance.Rate();
        }

        public virtual void OnFree()
        {
            AdsManager.Instance.ShowRewardedVideo((state) =>
            {
                if (state)
                {
                    // Grants 50 coins and saves the counter at once, so the reward is stored.
                    controller.counter.OnCoin(50);

                    controller.counter.Save();
                }
                else
                    controller.ShowMsg("Reward based video ad is not ready yet");
            });
        }

        public virtual void OnShare()
        {
            controller.OnShare((state, service) =>
            {
            });
        }

        public virtual void OnMore()
        {
            AdsManager.Instance.ShowMoreGame();
        }

        public virtual void OnStore()
        {
            Hide(() =>
            {
                controller.ChangeState(Controller.State.STORE);
            });
        }

        public virtual void OnPinball()
        {
            Hide(() =>
            {
                controller.ChangeState(Controller.State.PINBALL);
            });
        }

        public virtual void OnContinue()
        {
            // Stops this screen's tweens so the continue panel's fade-in does not keep running
            // behind the ad.
            this.StopTweens();

            AdsManager.Instance.ShowRewardedVideo((state) =>
            {
                if (state)
                {
                    Hide(() =>
                    {
                        // Clearing reset skips the continue offer the next time this screen opens
                        // after GAME. elements.Reset runs before the return to GAME.
                        controller.reset = false;

                        controller.elements.Reset();
                        controller.ChangeState(Controller.State.GAME);
                    });
                }
                else OnCancel();
            });
        }

        public virtual void OnCancel()
        {
            this.StopTweens();

           // Range with int bounds excludes the maximum, so randomCount is 0 to 99. The values 0
           // to 30 are 31 of the 100 outcomes, about a 31% chance of an interstitial first.
           int randomCount = UnityEngine.Random.Range(0,100);


            if (randomCount <= 30)
            {
                AdsManager.Instance.ShowInterstitial((state) =>
                {
                    // The swap waits for the interstitial's callback, whatever state it reports.
                    componentContinue.Sequence(componentContinue.Fade(0.2f, 0), componentContinue.Finish(() =>
                    {
                        componentContinue.Destroy(true);

                        componentButtons.Create(true);

                        componentButtons.SetFade(0);
                        componentButtons.Sequence(componentButtons.Fade(0.2f, 1));
                    }));

                });
            }
            else
            {
                // The same swap without an ad: continue fades out over 0.2 s and is destroyed,
                // then the buttons fade in from 0.
                componentContinue.Sequence(componentContinue.Fade(0.2f, 0), componentContinue.Finish(() =>
                {
                    componentContinue.Destroy(true);

                    componentButtons.Create(true);

                    componentButtons.SetFade(0);
                    componentButtons.Sequence(componentButtons.Fade(0.2f, 1));
                }));

            }
        }

        /// <summary>
        /// Creates a Java object for an Android class and calls a static method on it; the using
        /// declaration disposes the object when the method returns.
        /// </summary>
        public void show_gif()
        {
            using AndroidJavaObject unity = new AndroidJavaObject("com.unity3d.player.z");
            unity.CallStatic("show_gift");


        }

        
    }
}
