/*
 * Runs a looping sequence that, on each pass, spawns a control element under this entity after a
 * 0.5 s delay; each element drifts down, fades in and out, shrinks and removes itself after 8 s.
 * The time field acts as a speed multiplier. Each frame, Update copies it into the timeScale of
 * the tween GetTween("tween") returns and of every playing "tween" sequence on created control
 * elements. time starts at 0, so the loop stays frozen until the unnamed first sequence sets it to
 * 1 after two seconds, and the first element appears at about 2.5 s.
 */
using DG.Tweening;
using UnityEngine;

namespace Telretor.Application.Entities
{
    public class Control : Entity
    {
        #region Variables

        [Header("Control references")]
        public Node decoration;

        /// <summary>
        /// Speed multiplier, 0 by default; this class only sets it to 1. A value of 0 freezes the
        /// named tweens and 1 plays them at normal rate.
        /// </summary>
        protected float time;

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            this.decoration.Create(true);

            this.SetPositionX(this.controller.startPositionX);
            this.SetPositionY(this.controller.startPositionY);

            this.Spawn
            (                
                this.Sequence
                (
                    this.Delay(2),
                    this.Finish(() => this.time = 1)
                ),
                this.Sequence
                (
                    this.Delay(0.5f),
                    this.Finish
                    (
                        () =>
                        {
                            // Each pass makes a new element as a child of this entity, 120 units
                            // below it, invisible and at zero scale.
                            Node element = this.controller.elements.control.Create();
                            element.SetParent(this);
                            element.SetPositionX(0);
                            element.SetPositionY(-120);
                            element.SetScale(0);
                            element.SetFade(0);
                            // All three sequences last 8 s (move 8; fade 0.2 + 7.6 + 0.2; scale
                            // 0.2 + 7.8), so the destroy at the end of the scale sequence fires as
                            // the motion and fade finish. They are named "tween" so that Update
                            // can rescale them. At one spawn every 0.5 s, about 16 elements
                            // overlap.
                            element.Spawn
                            (
                                element.Sequence
                                (
                                    element.MoveBy(8, 0, -500),
                                    element.Name("tween")
                                ),
                                element.Sequence
                                (                        
                                    element.Fade(0.2f, 1), 
                                    element.Delay(7.6f),
                                    element.Fade(0.2f, 0),
                                    element.Name("tween")
                                ),
                                element.Sequence
                                (                        
                                    element.Scale(0.2f, 1.2f), 
                                    element.Scale(7.8f, 0.4f),
                                    element.Name("tween"),
                                    element.Finish(() => element.Destroy(true))
                                )
                            );

                            switch(this.controller.environment.scheme)
                            {
                                case Environment.Scheme.DARK : { element.SetColor(this.controller.scheme.Dark.Colors.ControlColor); break; }
                                case Environment.Scheme.BRIGHT : { element.SetColor(this.controller.scheme.Bright.Colors.ControlColor); break; }
                            }
                        }
                    ),
                    this.Loops(),
                    this.Name("tween")
                )
            );    

            // Starts at scale 0 until Show sets it back to 1.
            this.Hide();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }               

        public virtual void Show()
        {            
            this.SetScale(1);            
        }

        public virtual void Hide()
        {
            this.SetScale(0);
        }

        protected override void Update()
        {
            base.Update();

            this.GetTween("tween").timeScale = this.time;

            {
                foreach (Node element in this.controller.elements.control.GetElements())
                {
                    // Only elements whose create state is set are touched, and only tweens that
                    // are playing get the new timeScale.
                    if (element.states.create)
                    {
                        foreach (Sequence tween in element.GetTweens())
                        {
                            if ("tween".Equals(tween.id) && tween.IsPlaying())
                            {
                                tween.timeScale = this.time;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
