/*
 * Drives a player ball. On creation it takes its sprite and collision sounds from the selected
 * store reference, resets its hit counters and audio state, moves to the controller's start point
 * and starts physics. Each collision restores gravity, and hits on shapes, static coins and other
 * balls push the ball away from what it hit. Pockets pay currency through the controller's
 * counter. FixedUpdate limits horizontal speed during GAME; once the ball drops below the lower
 * bound it destroys the ball and, by state, raises the time scale, calls the generator or finishes
 * the pinball screen.
 */
using DG.Tweening;
using Telretor.Application.UI.Store;
using UnityEngine;

namespace Telretor.Application.Entities
{
    public class Ball : Element
    {
        /// <summary>
        /// Counts shape, coin, ball and screen hits but not pins; while it is 0, FixedUpdate allows
        /// ten times the normal horizontal range.
        /// </summary>
        protected int hits;
        /// <summary>
        /// Counts shape, coin and ball hits only; a ball lost in GAME with this at 0 adds to
        /// counter.values.free.
        /// </summary>
        protected int hitsWithShapes;

        [Header("Ball audio references")]
        public AudioSource audioCoinCollect;
        public AudioSource audioBallCollect;
        public AudioSource audioShapeDestroy;
        
        public AudioSource audioCollision;
        public AudioSource audioCollision2;

        public AudioState audioCollisionState;
        public AudioState audioShapeDestroyState;
        public AudioState audioCoinCollectState;
        
        /// <summary>
        /// Multiplies both horizontal bounds in FixedUpdate; shape, coin and ball hits set it to 1
        /// and screen hits set it to 1.5, and OnCreate does not reset it.
        /// </summary>
        protected float velocityFactorX;

        protected override void OnCreate()
        {
            base.OnCreate();

            // Both clips come from the store reference in the SELECTED state, as do the sprite and
            // the index checked below.
            audioCollision.clip = Controller.Store.GetReferenceByState(Reference.State.SELECTED).sound;
            audioCollision2.clip = Controller.Store.GetReferenceByState(Reference.State.SELECTED).sound_2;

            // change sprite
            Node_Misc.ChangeSprite(this, Controller.Store.GetReferenceByState(Reference.State.SELECTED).sprite);
            
            // reset hits
            hits = 0;
            hitsWithShapes = 0;
            
            // reset trail
            Node_Trail.EnableTrail(this, true);

            // reset Audio state
            audioCollisionState.Reset();
            audioShapeDestroyState.Reset();
            
            // set init position
            Node_Position.SetPosition(this, controller.startPositionX, controller.startPositionY);
            
            // enable simulation
            Node_Physics.SetSimulate(this, true);
            
            // remove parent to create in scene
            Node_Misc.SetParent(this, null);

            // Only reference index 1001 is tinted with the active scheme's ball colour; other
            // references keep the colours of their sprite.
            var index = Controller.Store.GetReferenceByState(Reference.State.SELECTED).Index;

            if (index == 1001)
            {
                switch (controller.environment.scheme)
                {
                    case Environment.Scheme.DARK:
                        Node_Color.SetColor(this, controller.scheme.Dark.Colors.BallColor);
                        break;
                    case Environment.Scheme.BRIGHT:
                        Node_Color.SetColor(this, controller.scheme.Bright.Colors.BallColor);
                        break;
                }
            }

            // The trail colour is always taken from the Bright scheme, whatever
            // controller.environment.scheme is.
            GetComponent<TrailRenderer>().material.color = controller.scheme.Bright.Colors.BallTrailColor;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnCollisionEnterWithShape(Collision2D collision, Shape shape)
        {
            // Bounce rule shared with coin and ball hits: the normalised direction from the
            // shape's centre to the ball is scaled by ballsShapeCollisionVelocityX/Y, and x keeps
            // the current velocity if that is larger. Example: a ball straight above gives (0, 1),
            // so x becomes max(0, current x) and y becomes ballsShapeCollisionVelocityY;
            // coinciding centres normalise to a zero vector.
            base.OnCollisionEnterWithShape(collision, shape);

            // increase hits
            hits++;
            hitsWithShapes++;

            // temp x velocity up on collide
            velocityFactorX = 1f;

            // gravity
            Node_Physics.SetGravityScale(this, 1f);

            // calc vector to shape
            var vector = new Vector2(transform.position.x - shape.transform.position.x, transform.position.y - shape.transform.position.y);

            // normalize vector
            vector.Normalize();

            // change velocity
            Node_Physics.SetVelocity(this, Mathf.Max(controller.ballsShapeCollisionVelocityX * vector.x, Node_Physics.GetVelocityX(this)), controller.ballsShapeCollisionVelocityY * vector.y);
        }
        
        protected override void OnCollisionEnterWithCoin(Collision2D collision, Coin coin)
        {
            base.OnCollisionEnterWithCoin(collision, coin);

            // increase hits
            hits++;
            hitsWithShapes++;

            // temp x velocity up on collide
            velocityFactorX = 1f;

            // gravity
            Node_Physics.SetGravityScale(this, 1f);

            // get type of Rigidbody2D
            var type = Node_Physics.GetBodyType(coin);

            // check static type
            if (type != RigidbodyType2D.Static)
            {
                // Non-static coins end here: they count as a hit and restore gravity, but the ball
                // keeps its velocity and no coin sound plays.
                return;
            }
            
            // calc vector to shape
            var vector = new Vector2(transform.position.x - coin.transform.position.x, transform.position.y - coin.transform.position.y);

            // normalize vector
            vector.Normalize();

            // change velocity
            Node_Physics.SetVelocity(this, Mathf.Max(controller.ballsShapeCollisionVelocityX * vector.x, Node_Physics.GetVelocityX(this)), controller.ballsShapeCollisionVelocityY * vector.y);
            
            // play sound
            Sound.Play(audioCoinCollect, 1, audioCoinCollectState.Update( 0.15f ) );
        }
        
        /// <summary>
        /// The audio argument is not passed on, so the base call receives its default.
        /// </summary>
        protected override void OnCollisionEnterWithBall(Collision2D collision, Entities.Ball ball, bool audio = true)
        {
            // base call
            base.OnCollisionEnterWithBall(collision, ball);
 
            // increase hits
            hits++;
            hitsWithShapes++;
            
            // temp x velocity up on collide
            velocityFactorX = 1f;
            
            // gravity
            Node_Physics.SetGravityScale(this, 1f);
            
            // calc vector to shape
            var vector = new Vector2(transform.position.x - ball.transform.position.x, transform.position.y - ball.transform.position.y);

            // normalize vector
            vector.Normalize();
            
            // change velocity
            Node_Physics.SetVelocity(this, Mathf.Max(controller.ballsShapeCollisionVelocityX * vector.x, Node_Physics.GetVelocityX(this)), controller.ballsShapeCollisionVelocityY * vector.y );
        }

        protected override void OnCollisionEnterWithScreen(Collision2D collision)
        {
            // Screen edges raise hits but not hitsWithShapes, so a ball that only touched edges
            // still counts as free when lost; 1.5 widens both horizontal bounds by half.
            base.OnCollisionEnterWithScreen(collision);
            
            // increase hits
            hits++;
            
            // temp x velocity up on collide
            velocityFactorX = 1.5f;
            
            // gravity
            Node_Physics.SetGravityScale(this, 1f);
        }

        protected override void OnCollisionEnterWithPin(Collision2D collision, Node pin)
        {
            // Pins neither count as hits nor touch velocityFactorX; stopping the pin's tweens
            // first keeps a running pulse from stacking with the new scale sequence to 1.5 and
            // back to 1.
            base.OnCollisionEnterWithPin(collision, pin);
            
            // gravity
            Node_Physics.SetGravityScale(this, 1f);

            // sound play
            Sound.Play(audioCollision, 1, Math.Random(0.5f, 1.5f));
            
            // animation
            pin.StopTweens();
            pin.Sequence(Tweener_Scale.Scale(pin,0, 1.5f), Tweener_Scale.Scale(pin,0.1f, 1f));
        }
        
        protected override void OnTriggerEnterWithPocket(int index)
        {
            base.OnTriggerEnterWithPocket(index);
            
            // Rewards are symmetric: pockets 2 and 6 pay 20, 3 and 5 pay 40 and 4 pays 100, while
            // 1 and 7 pay nothing and play the ball-collect sound instead of the coin sound; other
            // indexes pay and play nothing.
            switch (index)
            {
                case 1:
                    break;
                case 2:
                    controller.counter.OnCoin(20);
                    break;
                case 3:
                    controller.counter.OnCoin(40);
                    break;
                case 4:
                    controller.counter.OnCoin(100);
                    break;
                case 5:
                    controller.counter.OnCoin(40);
                    break;
                case 6:
                    controller.counter.OnCoin(20);
                    break;
                case 7:      
                    break;
            }
            
            switch (index)
            {
                case 1:
                case 7:
                    
                    Sound.Play(audioBallCollect);
                    
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    
                    Sound.Play(audioCoinCollect);
                    
                    break;
            }

            // Every pocket entry, unknown indexes included, sets Controller.Pinball.Index back to
            // 0.
            Controller.Pinball.Index = 0;
        }
        
        // ------ -------- update methods -------- -----
        
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            switch (controller.state)
            {
                case Controller.State.GAME :
                    
                    // Gravity scale is set to 1 by every collision handler. The bounds passed to
                    // Math.Range are -ballsVelocityMinX and ballsVelocityMaxX times
                    // velocityFactorX, and times 10 while hits is 0: with min 2, max 3, factor 1.5
                    // and one hit they are -3 and 4.5.
                    if (Node_Physics.GetGravityScale(this) > 0)
                    {
                        Node_Physics.SetVelocity(this, 
                            Math.Range(
                                Node_Physics.GetVelocityX(this), 
                                -controller.ballsVelocityMinX * ( hits > 0 ? 1 : 10) * velocityFactorX, 
                                controller.ballsVelocityMaxX * ( hits > 0 ? 1 : 10) * velocityFactorX
                                ), 
                            Node_Physics.GetVelocityY(this));
                    }
                    
                    break;
            }

            // The ball is destroyed first, then the state decides what follows its loss.
            if (transform.position.y < controller.GetBoundsMin().y)
            {
                Destroy(true);

                switch (controller.state)
                {
                    case Controller.State.GAME:

                        if (hitsWithShapes == 0)
                        {
                            // From the third ball lost without a shape, coin or ball hit, each
                            // such loss raises timeScale by 0.05, and fixedDeltaTime is divided by
                            // the new scale so physics steps keep the same real-time length;
                            // timeScale 1 becomes 1.05.
                            if (++controller.counter.values.free >= 3)
                            {
                                Time.timeScale += 0.05f;
                                Time.fixedDeltaTime = 0.008333334f / Time.timeScale;
                            }
                        }
                        
                        // The generator is called only when no "tween.action" tween runs on the
                        // controller and no balls remain.
                        if (controller.GetTween("tween.action") == null)
                        {
                            if (controller.elements.ball.Count() == 0)
                            {
                                controller.generator.Create();
                            }
                        }
                        
                        break;
                    case Controller.State.PINBALL:
                        controller.screens.pinball.OnFinish();
                        break;
                }
            }
        }
    }
}
