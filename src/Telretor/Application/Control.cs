/*
 * Turns a pointer press, drag and release into an aiming arrow and a ball launch. It acts only in
 * the GAME or PINBALL state, and only while interactions are enabled. OnPointerDown fixes the
 * start point and calls OnPointerMove, which turns the pointer into a normalized direction and
 * rotates the arrow. OnPointerUp calls FinishInteractions, which hides the arrow, switches
 * interactions off and launches the ball. In GAME the remaining balls are then spawned one at a
 * time by a looping tween sequence, and the shared ballsLeft field drives the counter. The
 * inverted flag mirrors the horizontal aim and launch, and it persists under "states.control".
 */
using DG.Tweening;
using Telretor;
using Telretor.Platform;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

namespace Telretor.Application
{
    public class Control : Entities.Entity
    {
        [Header("Control references")]
        public Entities.Control control;

        /// <summary>
        /// Gate for every pointer handler. FinishInteractions clears it, and only
        /// SetInteractions(true) turns input back on.
        /// </summary>
        protected bool interactions;
        /// <summary>
        /// Mirrors the horizontal part of the aim in both the arrow rotation and the launch
        /// velocity.
        /// </summary>
        protected bool inverted;
        /// <summary>
        /// True from an accepted press until its release; OnPointerUp does nothing without it.
        /// </summary>
        protected bool active;

        /// <summary>
        /// Aim origin, reset on each press to x 0 at startPositionY.
        /// </summary>
        protected Vector2 pointStart;
        protected Vector2 pointStartInput;

        /// <summary>
        /// Aim target: the pointer's world x, always 200 units below startPositionY.
        /// </summary>
        protected Vector2 pointFinish;
        protected Vector2 pointFinishInput;

        protected Vector2 controlVectorPoint;

        protected int ballsLeft;

        protected override void OnStart()
        {
            base.OnStart();

            inverted = Storage.GetBool("states.control");
        }

        public virtual void OnPointerDown()
        {
            switch (controller.state)
            {
                case Controller.State.GAME:
                case Controller.State.PINBALL:
                    if (interactions)
                    {
                        active = true;

                        // The press position is not used. The start is pinned to x 0, so only the
                        // pointer's x while moving sets the angle.
                        pointStartInput = new Vector2(0, 0);
                        pointStart = new Vector2(pointStartInput.x, controller.startPositionY);

                        // Runs the move handler with active already true, so the arrow appears and
                        // aims on the press itself, not on the first drag.
                        OnPointerMove();

                        switch (controller.state)
                        {
                            case Controller.State.GAME:
                                controller.screens.game.OnControlStart();

                                break;
                            case Controller.State.PINBALL:
                                controller.screens.pinball.OnControlStart();

                                break;
                        }
                    }

                    break;
            }
        }

        public virtual void OnPointerUp()
        {
            switch (controller.state)
            {
                case Controller.State.GAME:
                case Controller.State.PINBALL:
                    if (interactions && active)
                    {
                        active = false;

                        FinishInteractions();

                        switch (controller.state)
                        {
                            case Controller.State.GAME:
                                controller.screens.game.OnControlFinish();

                                break;
                            case Controller.State.PINBALL:
                                controller.screens.pinball.OnControlFinish();

                                break;
                        }
                    }

                    break;
            }
        }

        public virtual void OnPointerMove()
        {
            switch (controller.state)
            {
                case Controller.State.GAME:
                case Controller.State.PINBALL:
                    if (interactions)
                    {
                        if (active)
                        {
                            // Turns the raw screen-pixel pointer into world space through the main
                            // camera.
                            pointFinishInput = controller.cameras.main.GetComponent<Camera>().ScreenToWorldPoint(controller.GetMousePosition());
                            pointFinish = new Vector2(pointFinishInput.x, controller.startPositionY - 200);

                            // Both y values are fixed, so the raw vector's y is always -200 and
                            // the direction always points down. For example, a pointer at world x
                            // 200 gives (200, -200), normalized to about (0.707, -0.707).
                            controlVectorPoint = new Vector2(pointFinish.x - pointStart.x, pointFinish.y - pointStart.y);
                            controlVectorPoint.Normalize();

                            control.Show();

                            // The arrow angle comes from the atan2 of the horizontal part and the
                            // vertical part, offset by 180. The horizontal part is negated unless
                            // inverted.
                            Node_Rotation.SetRotation(control, Math.Rad2Deg(Math.Atan2(controlVectorPoint.x * (inverted ? 1 : -1), controlVectorPoint.y)) + 180);
                        }
                        else
                        {
                            // A drag with no press starts the aim here. OnPointerDown sets active
                            // before calling back into this method, so the two calls do not loop.
                            OnPointerDown();
                        }
                    }

                    break;
            }
        }

        protected virtual void FinishInteractions()
        {
            // CancelInteractions hides the arrow. SetInteractions(false) then blocks further
            // presses and, in GAME, notifies the game screen.
            CancelInteractions();
            SetInteractions(false);

            // GetShapes also returns the coin and bonus ball pools, so created coins and bonus
            // balls have their "tween.action" tween stopped too. Only elements carrying a Shape
            // component get UpdateColor.
            foreach (var pool in controller.elements.GetShapes())
            {
                foreach (var element in pool.GetElements())
                {
                    if (element.states.create)
                    {
                        element.StopTween("tween.action");

                        if (element.GetComponent<Entities.Shape>() != null)
                        {
                            element.GetComponent<Entities.Shape>().UpdateColor();
                        }
                    }
                }
            }

            Node_Physics.SetSimulate(controller.elements.ball.Element(), true);
            Node_Physics.SetGravityScale(controller.elements.ball.Element(), 0);

            switch (controller.state)
            {
                case Controller.State.PINBALL:
                    // Velocity is each impulse setting times the matching direction component,
                    // with x mirrored by the inverted flag. For example, impulses 3000 and 4000
                    // with direction (0.6, -0.8) give (1800, -3200) when not inverted.
                    Node_Physics.SetVelocity(controller.elements.ball.Element(), controller.ballsPinballStartImpulseX * controlVectorPoint.x * (inverted ? -1 : 1), controller.ballsPinballStartImpulseY * controlVectorPoint.y);

                    break;
                case Controller.State.GAME:
                    Node_Physics.SetVelocity(controller.elements.ball.Element(), controller.ballsStartImpulseX * controlVectorPoint.x * (inverted ? -1 : 1), controller.ballsStartImpulseY * controlVectorPoint.y);

                    // ballsLeft is the number of balls still to launch after this one. With 1 ball
                    // it drops to 0 and only the count text fades.
                    ballsLeft = controller.counter.values.balls;

                    // With 3 balls this check sees 2. The counter shows 2 while the first ball
                    // flies, and the sequence below spawns the other two.
                    if (--ballsLeft > 0)
                    {
                        controller.counter.UpdateData(ballsLeft);

                        // The sequence runs on the controller. Each pass waits 0.1 s, spawns a
                        // ball, then waits 0.3 s. It is named "tween.action" and looped by the
                        // ball count minus one.
                        controller.Sequence(

                            Tweener_Delay.Delay(controller, 0.1f),

                            Tweener_Misc.Finish(controller, delegate ()
                            {
                                // New balls start at scale 0 with physics off, so they cannot move
                                // or collide until the 0.3 s grow-in finishes.
                                var ball = controller.elements.ball.Create();
                                Node_Physics.SetSimulate(ball, false);
                                Node_Scale.SetScale(ball, 0);
                                Node_Physics.SetGravityScale(ball, 0);

                                ball.Sequence(
                                    Tweener_Scale.Scale(ball, 0.3f, 1),

                                    Tweener_Misc.Finish(ball, delegate ()
                                    {
                                        // This shares the ballsLeft field with the outer code. The
                                        // last spawned ball fades the count text out instead of
                                        // updating it.
                                        if (--ballsLeft > 0)
                                        {
                                            controller.counter.UpdateData(ballsLeft);
                                        }
                                        else
                                        {
                                            controller.counter.texts.balls.Sequence(Tweener_Color.Fade(controller.counter.texts.balls, 0.2f, 0));
                                        }

                                        Node_Physics.SetSimulate(ball, true);
                                        // Each spawned ball is launched with the
                                        // controlVectorPoint and inverted values that are current
                                        // when its grow-in ends.
                                        Node_Physics.SetVelocity(ball, controller.ballsStartImpulseX * controlVectorPoint.x * (inverted ? -1 : 1), controller.ballsStartImpulseY * controlVectorPoint.y);
                                    })
                                );
                            }),

                            Tweener_Delay.Delay(controller, 0.3f),

                            Tweener_Misc.Name(controller, "tween.action"),
                            Tweener_Misc.Loops(controller, controller.counter.values.balls - 1)

                        );
                    }
                    else
                    {
                        controller.counter.texts.balls.Sequence(Tweener_Color.Fade(controller.counter.texts.balls, 0.2f, 0));
                    }

                    break;
            }
        }

        protected virtual void CancelInteractions()
        {
            active = false;
            control.Hide();
        }

        /// <summary>
        /// Only the game screen is told about interaction changes; PINBALL has no handler.
        /// </summary>
        protected virtual void OnInteractionsEnable()
        {
            switch (controller.state)
            {
                case Controller.State.GAME:
                    controller.screens.game.OnInteractionsEnable();

                    break;
                case Controller.State.PINBALL:
                    break;
            }
        }

        protected virtual void OnInteractionsDisable()
        {
            switch (controller.state)
            {
                case Controller.State.GAME:
                    controller.screens.game.OnInteractionsDisable();

                    break;
                case Controller.State.PINBALL:
                    break;
            }
        }

        protected virtual void OnInvertedEnable()
        {

        }

        protected virtual void OnInvertedDisable()
        {

        }

        public virtual void SetInteractions(bool interactions)
        {
            this.interactions = interactions;

            if (this.interactions)
            {
                OnInteractionsEnable();
            }
            else
            {
                OnInteractionsDisable();
            }
        }

        public virtual void SetInverted(bool inverted)
        {
            this.inverted = inverted;

            // Saved right away under the key that OnStart reads back through Storage.GetBool.
            PlayerPrefs.SetInt("states.control", this.inverted ? 1 : 0);
            PlayerPrefs.Save();

            if (this.inverted)
            {
                OnInvertedEnable();
            }
            else
            {
                OnInvertedDisable();
            }
        }

        public virtual bool GetInteractions()
        {
            return interactions;
        }

        public virtual bool GetInverted()
        {
            return inverted;
        }
    }
}
