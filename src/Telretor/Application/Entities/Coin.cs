/*
 * Drives a coin that starts as a static, bobbing pickup. When a ball hits it, it counts a coin and
 * throws out a smaller dynamic coin. OnCreate sets up the static form, and
 * OnCollisionEnterWithBall spawns the dynamic copy. The shape and coin handlers push dynamic coins
 * away and use the value field as a hit budget. FixedUpdate removes static coins that pass the
 * finish height and dynamic coins that fall below the bounds. Each handler picks its branch from
 * the body type GetBodyType returns, so SetBodyType alone decides which role a coin plays.
 */
using UnityEngine;
using DG.Tweening;

namespace Telretor.Application.Entities
{
    public class Coin : Shape
    {
        #region Variables

        /// <summary>
        /// Ranges for the launch velocity of the dynamic coin spawned when a ball hits; the
        /// velocity line in OnCollisionEnterWithBall shows how they combine.
        /// </summary>
        [Header("Coin settings")]
        public float maxVelocityX;
        public float minVelocityX;
        public float maxVelocityY;
        public float minVelocityY;

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // A random starting value between 2 and 5. A spawned dynamic coin gets 2 instead, and
            // only the dynamic branch of the shape handler counts it down.
            this.value = Telretor.Math.Random(2, 5);

            // Clear removes all points the trail still holds, so no streak is drawn from wherever
            // this object was before.
            GetComponent<TrailRenderer>().Clear();          
            GetComponent<SpriteRenderer>().sortingOrder = -1;

            this.SetScale(1);
            this.SetRotation(0);
            // Static means physics does not move it; the ball handler and FixedUpdate test for
            // Static to pick the pickup branch.
            this.SetBodyType(RigidbodyType2D.Static);
            this.DisableTrail();

            // Bobs 20 units down and then back up, one second each with sine easing, and loops;
            // the net offset per cycle is zero, so the coin stays around its spawn point.
            this.Sequence(
                this.MoveBy(1, 0, -20).SetEase(Ease.InOutSine),
                this.MoveBy(1, 0, 20).SetEase(Ease.InOutSine),
                this.Loops()
            );

            GetComponent<TrailRenderer>().material.color = this.controller.scheme.Bright.Colors.BallTrailColor;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnCreateText() { }

        /// <summary>
        /// Only a static coin reacts: it reports one coin to the counter and launches a new dynamic
        /// coin from its own position. A dynamic coin hit by a ball does nothing here, not even the
        /// base handling.
        /// </summary>
        protected override void OnCollisionEnterWithBall(Collision2D collision, Ball ball, bool audio = true)
        {           
            RigidbodyType2D bodyType = this.GetBodyType();
            switch(bodyType)
            {
                case RigidbodyType2D.Static :
                {                                                                                                              
                    this.controller.counter.OnCoin(1);
                    
                    // Every property below is set after Create returns, so these are the values
                    // the new coin keeps whatever Create gave it.
                    Coin coin = (Coin) this.controller.elements.coin.Create();
                    coin.SetParent(null);
                    // Stopping its tweens leaves the rigidbody as the only thing moving the new
                    // coin.
                    coin.StopTweens();
                    coin.SetPosition(this.transform.position.x, this.transform.position.y);                    
                    coin.SetRotation(Telretor.Math.Random(0, 360));
                    coin.SetScale(0.5f);
                    coin.SetBodyType(RigidbodyType2D.Dynamic);
                    // Horizontal speed is a size from the min/max range times a random factor in
                    // -1 to 1, so both direction and size vary: min 2, max 4, draws 3 and -0.5
                    // give -1.5. Vertical speed comes from its own range with no sign flip.
                    coin.SetVelocity(Telretor.Math.Random(minVelocityX, maxVelocityX) *  Telretor.Math.Random(-1.0, 1.0), Telretor.Math.Random(minVelocityY, maxVelocityY));    
                    coin.EnableTrail(true);
                    // The shape handler tests value before decrementing it, so a value of 2 lets
                    // the coin survive two shape or coin hits and be destroyed on the third.
                    coin.value = 2;               
                    // Puts the spawned coin behind static coins, which use -1.
                    coin.GetComponent<SpriteRenderer>().sortingOrder = -10;

                    // Passes false for audio instead of the default true.
                    base.OnCollisionEnterWithBall(collision, ball, false);
                    break;
                }           
            }
        }

        /// <summary>
        /// For a dynamic coin, pushes it away from the shape it struck and spends one point of
        /// value. If value was already 0 or less, the coin is destroyed with a burst and a ring of
        /// shards. Static coins get only the base handling.
        /// </summary>
        protected override void OnCollisionEnterWithShape(Collision2D collision, Shape shape)
        {
            base.OnCollisionEnterWithShape(collision, shape);

            RigidbodyType2D bodyType = this.GetBodyType();
            switch(bodyType)
            {
                case RigidbodyType2D.Dynamic :
                {                                 
                    // Direction from the shape's center to the coin's, normalized so the
                    // controller's two constants alone set the push speed.
                    Vector2 position = new Vector2(this.transform.position.x - shape.transform.position.x, this.transform.position.y - shape.transform.position.y);
                    position.Normalize();

                    // X becomes the larger of the push and the current X velocity, so this step
                    // can raise horizontal speed but never lower it; Y is replaced outright.
                    // Example: direction (0.6, 0.8), X constant 10 and current X 8 give a push of
                    // 6, which loses, so X stays 8.
                    this.SetVelocity(Telretor.Math.Max(this.controller.coinsShapeCollisionVelocityX * position.x, this.GetVelocityX()), this.controller.coinsShapeCollisionVelocityY * position.y);

                    // The post-decrement compares the old value: a coin starting at 2 sees 2, 1,
                    // then 0, so its third hit destroys it.
                    if (this.value-- <= 0)
                    {                        
                        this.Destroy(true);

                        { 
                            // A single burst at the coin's position, at twice the coin's scale.
                            // Its fade sequence ends with Destroy after 0.2 s, halfway through the
                            // 0.4 s grow to 1.5 times its size.
                            Node element = this.controller.elements.shapeDestroyDecoration1.Create();
                            element.SetPosition(this.transform.position.x, this.transform.position.y);                        
                            element.SetScale(this.GetScale() * 2);
                            element.SetFade(1);

                            element.Spawn
                            (                       
                                element.Sequence
                                (
                                    element.Fade(0.2f, 0),
                                    element.Finish(() => element.Destroy(true))
                                ),
                                element.Sequence
                                (
                                    element.Scale(0.4f, element.GetScale() * 1.5f)
                                )
                            );

                            // Only DARK and BRIGHT set a color; any other scheme value leaves the
                            // element's existing color.
                            switch(this.controller.environment.scheme)
                            {
                                case Environment.Scheme.DARK : { element.SetColor(this.controller.scheme.Dark.Colors.ShapesDestroyDecorationColor); break; }
                                case Environment.Scheme.BRIGHT : { element.SetColor(this.controller.scheme.Bright.Colors.ShapesDestroyDecorationColor); break; }
                            }
                        }

                        { 
                            // Integer division sets the angle between shards, and the loop adds
                            // shards until 360 is reached. A draw of 6 gives 60 and six shards; a
                            // draw of 7 gives 51 and eight shards (0 to 357), so the count is not
                            // always the draw.
                            int angleStep = 360 / Telretor.Math.Random(6, 12);                      
                            for (int angle = 0; angle < 360; angle += angleStep)
                            {
                                Node element = this.controller.elements.shapeDestroyDecoration2.Create();
                                element.SetScale(1);
                                element.SetScaleY(Telretor.Math.Random(1.0, 2.0));
                                element.SetRotation(angle);
                                element.SetFade(1);
                                
                                // The position angle is the sprite rotation plus a quarter turn;
                                // angle 0 puts the shard straight above the center.
                                double radians = Telretor.Math.Deg2Rad(angle + 90);

                                double centerX = this.transform.position.x;
                                double centerY = this.transform.position.y;
                            
                                float width = this.GetWidthScaled();
                                float spread = Telretor.Math.Random(0.35, 0.4);
                                // Shards start on a circle around the center whose radius is the
                                // scaled width times 0.35 to 0.4. Example: width 100 and spread
                                // 0.4 at angle 0 give (centerX, centerY + 40).
                                double startX = centerX + (width * Telretor.Math.Cos(radians)) * spread;
                                double startY = centerY + (width * Telretor.Math.Sin(radians)) * spread;
                                
                                // Outward travel distance, twice the random draw, so 120 to 240
                                // for draws from 60 to 120.
                                int moveFactor = Telretor.Math.Random(60, 120) * 2;

                                // This is the same unit direction as cos and sin of radians,
                                // rebuilt from the positions.
                                Vector2 direction = new Vector2((float) startX - (float) centerX, (float) startY - (float) centerY);
                                // If the coin's scaled width is zero, the offset is zero and
                                // Normalize leaves a zero vector, so the shards do not move.
                                direction.Normalize();

                                // Over 0.2 s each shard moves outward while its scale tweens to
                                // its current X and 0, and the second sequence then destroys it.
                                element.Spawn
                                (
                                    element.Sequence
                                    (
                                        element.MoveBy(0.2f, direction.x * moveFactor, direction.y * moveFactor)
                                    ),
                                    element.Sequence
                                    (
                                        element.Scale(0.2f, element.GetScaleX(), 0),
                                        element.Finish(() => element.Destroy(true))
                                    )
                                );

                                element.SetPosition(startX, startY);

                                switch(this.controller.environment.scheme)
                                {
                                    case Environment.Scheme.DARK : { element.SetColor(this.controller.scheme.Dark.Colors.ShapesDestroyDecorationColor); break; }
                                    case Environment.Scheme.BRIGHT : { element.SetColor(this.controller.scheme.Bright.Colors.ShapesDestroyDecorationColor); break; }
                                }
                            }
                        }                   
                    }
                    break;
                }           
            }
        }

        /// <summary>
        /// For a dynamic coin, applies the same push away from the other coin, then runs the shape
        /// handler with it. That recomputes the push and spends one point of value, so coin-on-coin
        /// hits count toward destruction just like shape hits.
        /// </summary>
        protected override void OnCollisionEnterWithCoin(Collision2D collision, Coin coin)
        {          
            base.OnCollisionEnterWithCoin(collision, coin);

            RigidbodyType2D bodyType = this.GetBodyType();
            switch(bodyType)
            {
                case RigidbodyType2D.Dynamic :
                {                                 
                    Vector2 position = new Vector2(this.transform.position.x - coin.transform.position.x, this.transform.position.y - coin.transform.position.y);
                    position.Normalize();

                    this.SetVelocity(Telretor.Math.Max(this.controller.coinsShapeCollisionVelocityX * position.x, this.GetVelocityX()), this.controller.coinsShapeCollisionVelocityY * position.y);
                                                          
                    // Coin derives from Shape, so the other coin can be passed as the shape; this
                    // also runs base.OnCollisionEnterWithShape after
                    // base.OnCollisionEnterWithCoin.
                    this.OnCollisionEnterWithShape(collision, coin);
                    break;
                }       
            }           
        }

        public override void UpdateColor() { }

        /// <summary>
        /// Runs every physics step. A static coin whose y exceeds finishPositionY is destroyed with
        /// the same effects as a spent dynamic coin. A dynamic coin has its X velocity passed
        /// through Math.Range, and is destroyed without effects once it drops below the
        /// controller's lower bound.
        /// </summary>
        protected override void FixedUpdate()
        {
            RigidbodyType2D bodyType = this.GetBodyType();

            switch(bodyType)
            {
                case RigidbodyType2D.Static :
                {  
                    if (this.transform.position.y > this.controller.finishPositionY)
                    {
                        this.Destroy(true);                        
                    
                        { 
                            // Same burst and shard ring as in OnCollisionEnterWithShape; a change
                            // to one copy needs the same change in the other.
                            Node element = this.controller.elements.shapeDestroyDecoration1.Create();
                            element.SetPosition(this.transform.position.x, this.transform.position.y);                        
                            element.SetScale(this.GetScale() * 2);
                            element.SetFade(1);

                            element.Spawn
                            (                       
                                element.Sequence
                                (
                                    element.Fade(0.2f, 0),
                                    element.Finish(() => element.Destroy(true))
                                ),
                                element.Sequence
                                (
                                    element.Scale(0.4f, element.GetScale() * 1.5f)
                                )
                            );

                            switch(this.controller.environment.scheme)
                            {
                                case Environment.Scheme.DARK : { element.SetColor(this.controller.scheme.Dark.Colors.ShapesDestroyDecorationColor); break; }
                                case Environment.Scheme.BRIGHT : { element.SetColor(this.controller.scheme.Bright.Colors.ShapesDestroyDecorationColor); break; }
                            }
                        }

                        { 
                            int angleStep = 360 / Telretor.Math.Random(6, 12);                      
                            for (int angle = 0; angle < 360; angle += angleStep)
                            {
                                Node element = this.controller.elements.shapeDestroyDecoration2.Create();
                                element.SetScale(1);
                                element.SetScaleY(Telretor.Math.Random(1.0, 2.0));
                                element.SetRotation(angle);
                                element.SetFade(1);
                                
                                double radians = Telretor.Math.Deg2Rad(angle + 90);

                                double centerX = this.transform.position.x;
                                double centerY = this.transform.position.y;
                            
                                float width = this.GetWidthScaled();
                                float spread = Telretor.Math.Random(0.35, 0.4);
                                double startX = centerX + (width * Telretor.Math.Cos(radians)) * spread;
                                double startY = centerY + (width * Telretor.Math.Sin(radians)) * spread;
                                
                                int moveFactor = Telretor.Math.Random(60, 120) * 2;

                                Vector2 direction = new Vector2((float) startX - (float) centerX, (float) startY - (float) centerY);
                                direction.Normalize();

                                element.Spawn
                                (
                                    element.Sequence
                                    (
                                        element.MoveBy(0.2f, direction.x * moveFactor, direction.y * moveFactor)
                                    ),
                                    element.Sequence
                                    (
                                        element.Scale(0.2f, element.GetScaleX(), 0),
                                        element.Finish(() => element.Destroy(true))
                                    )
                                );

                                element.SetPosition(startX, startY);

                                switch(this.controller.environment.scheme)
                                {
                                    case Environment.Scheme.DARK : { element.SetColor(this.controller.scheme.Dark.Colors.ShapesDestroyDecorationColor); break; }
                                    case Environment.Scheme.BRIGHT : { element.SetColor(this.controller.scheme.Bright.Colors.ShapesDestroyDecorationColor); break; }
                                }
                            }
                        }   
                    }
                    break;
                }
                case RigidbodyType2D.Dynamic :
                {
                    // The bounds given to Math.Range are the negated coinsVelocityMinX and
                    // coinsVelocityMaxX, so coinsVelocityMinX acts as a leftward size; Y passes
                    // through unchanged.
                    this.SetVelocity(Telretor.Math.Range(this.GetVelocityX(), -this.controller.coinsVelocityMinX, this.controller.coinsVelocityMaxX), this.GetVelocityY());
                    
                    // A coin falling below the bounds just disappears, with no burst or shards.
                    if (this.transform.position.y < this.controller.GetBoundsMin().y)
                    {
                        this.Destroy(true);
                    }
                    break;
                }
            }                        
        }

        #endregion
    }
}
