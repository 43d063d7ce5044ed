/*
 * Shape that grants an extra ball. On creation it grows from zero, then pops in its decoration and
 * keeps it pulsing at a rate that depends on the state, coloured by the active scheme. When a ball
 * enters its trigger, the decoration shrinks away under the name "tween.action". When that
 * finishes, the shape is destroyed and, by state, either a new ball is launched from its position
 * or the pinball screen is shown with index 1. In every state the counter's ball count then rises
 * by one.
 */
using DG.Tweening;
using Telretor.Entities;
using UnityEngine;

namespace Telretor.Application.Entities
{
    public class BonusBall : Shape
    {
        [Header("BonusBall references")]
        public Node decoration;

        [Header("BonusBall settings")]
        public float newBallMaxVelocityX;
        public float newBallMinVelocityX;
        public float newBallMaxVelocityY;
        public float newBallMinVelocityY;
        
        [Header("BonusBall audio references")]
        public AudioSource audioAction;

        protected override void OnCreate()
        {
            base.OnCreate();

            // scale reset
            Node_Scale.SetScale(this, 0);

            // Grows to 1.0 in GAME and to 0.8 in any other state; the decoration's own pop-in
            // starts only after this growth finishes.
            Sequence(Tweener_Scale.Scale(this, 0.2f, controller.state == Controller.State.GAME ? 1.0f : 0.8f), Tweener_Misc.Finish(this, () =>
            {
                // stop tweens
                decoration.StopTweens();
                
                // scale reset
                Node_Scale.SetScale( decoration, 0);
                
                decoration.Sequence(Tweener_Scale.Scale(decoration, 0.2f, 1), Tweener_Misc.Finish(decoration, () =>
                {
                    // The pulse loops forever (-1 loops), with 0.1 steps in GAME and 0.2 in
                    // PINBALL; in any other state the decoration stays at scale 1.
                    switch (controller.state)
                    {
                        case Controller.State.GAME:
                            decoration.Sequence(Tweener_Scale.Scale(decoration, 0.1f, 0.8f), Tweener_Scale.Scale(decoration, 0.1f, 1), Tweener_Misc.Loops(decoration, -1, LoopType.Restart));
                            break;
                        case Controller.State.PINBALL:
                            decoration.Sequence(Tweener_Scale.Scale(decoration, 0.2f, 0.8f), Tweener_Scale.Scale(decoration, 0.2f, 1), Tweener_Misc.Loops(decoration, -1, LoopType.Restart));
                            break;
                    }
                    
                    // The colour goes to the decoration through SetColor after the pop-in;
                    // UpdateColor is overridden as empty, so no other colour update reaches this
                    // shape here.
                    switch (controller.environment.scheme)
                    {
                        case Environment.Scheme.DARK :

                            SetColor(controller.scheme.Dark.Colors.BonusBallColor);
                            
                            break;
                        case Environment.Scheme.BRIGHT :
                            
                            SetColor(controller.scheme.Bright.Colors.BonusBallColor);
                            
                            break;
                    }
                }));
            }));
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnCreateText()
        {
        }

        protected override void OnTriggerEnterWithBall(Collider2D collider, global::Telretor.Application.Entities.Ball ball)
        {
            base.OnTriggerEnterWithBall(collider, ball);
            
            // The named tween acts as a one-shot lock: balls entering while it exists are ignored,
            // and the shape is destroyed when it completes.
            if (decoration.GetTween("tween.action") == null)
            {
                decoration.Sequence(Tweener_Scale.Scale(decoration, 0.1f, 0), Tweener_Misc.Name(decoration, "tween.action"), Tweener_Misc.Finish(decoration, () =>
                {
                    Destroy(true);
                    
                    // state decisions
                    switch (controller.state)
                    {
                        case Controller.State.GAME : case Controller.State.FINISH:
                            
                            // Made in GAME and FINISH: the ball starts at half scale with gravity
                            // 1, and its x speed is a random magnitude times Math.Random(-1f, 1f),
                            // so it can go either way; a magnitude of 4 times -0.5 gives -2.
                            var newBall = controller.elements.ball.Create();
                            
                            Node_Position.SetPosition(newBall, transform.position.x, transform.position.y);
                            Node_Physics.SetVelocity(newBall, Math.Random(newBallMinVelocityX, newBallMaxVelocityX) * Math.Random(-1f, 1f), Math.Random(newBallMinVelocityY, newBallMaxVelocityY));
                            Node_Scale.SetScale(newBall, 0.5f);
                            Node_Physics.SetGravityScale(newBall,1);
                            
                            newBall.Sequence(Tweener_Scale.Scale(newBall, 0.1f, 1));

                            break;
                        case Controller.State.PINBALL:
                            
                            // In PINBALL no ball is made; Ball sets this index back to 0 when it
                            // enters a pocket.
                            Controller.Pinball.Index = 1;
                            Controller.Pinball.OnShow();
                            
                            break;
                    }

                    // counter call
                    controller.counter.OnBall();
                }));

                // sound playing
                Sound.Play(audioAction);
            }
        }

        /// <summary>
        /// Colours the decoration, not the shape's own body.
        /// </summary>
        public virtual void SetColor(Color color)
        {
            Node_Color.SetColor(decoration, color);
        }
        
        public override void UpdateColor()
        {
        }
        
        // update methods -------------------------
        
        protected override void FixedUpdate()
        {
        }
    }
}
