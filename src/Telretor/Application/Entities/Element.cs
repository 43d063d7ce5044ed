/*
 * Routes Unity's 2D collision and trigger messages to typed hooks by the other object's tag,
 * fetching the matching component for that tag. The hooks are empty here, so subclasses override
 * only the ones they need, as Coin does. Tags not listed are ignored. On trigger enter, the pocket
 * tags become an index from 1 to 7 instead of a component. The four dispatchers cover different
 * tags: PIN only for collisions, pockets only for trigger enter, and trigger exit handles neither.
 */
using UnityEngine;
using DG.Tweening;

namespace Telretor.Application.Entities
{
    public class Element : Entity
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected virtual void OnCollisionEnter2D(Collision2D collision)
        {
            // The tag, not the component, picks the hook. GetComponent returns null if the tagged
            // object lacks that component, and the hook then receives null.
            switch(collision.gameObject.tag)
            {
                case "BALL" : { this.OnCollisionEnterWithBall(collision, collision.gameObject.GetComponent<Ball>()); break; }
                case "SHAPE" : { this.OnCollisionEnterWithShape(collision, collision.gameObject.GetComponent<Shape>()); break; }
                case "SCREEN" : { this.OnCollisionEnterWithScreen(collision); break; }
                case "BONUS_BALL" : { this.OnCollisionEnterWithBonusBall(collision, collision.gameObject.GetComponent<BonusBall>()); break; }
                case "COIN" : { this.OnCollisionEnterWithCoin(collision, collision.gameObject.GetComponent<Coin>()); break; } 
                // Pins are passed as a plain Node, since no more specific type is fetched.
                case "PIN" : { this.OnCollisionEnterWithPin(collision, collision.gameObject.GetComponent<Node>()); break; } 
            }
        }

        protected virtual void OnCollisionExit2D(Collision2D collision)
        {
            switch(collision.gameObject.tag)
            {
                case "BALL" : { this.OnCollisionExitWithBall(collision, collision.gameObject.GetComponent<Ball>()); break; }
                case "SHAPE" : { this.OnCollisionExitWithShape(collision, collision.gameObject.GetComponent<Shape>()); break; }
                case "SCREEN" : { this.OnCollisionExitWithScreen(collision); break; }
                case "BONUS_BALL" : { this.OnCollisionExitWithBonusBall(collision, collision.gameObject.GetComponent<BonusBall>()); break; }
                case "COIN" : { this.OnCollisionExitWithCoin(collision, collision.gameObject.GetComponent<Coin>()); break; } 
                case "PIN" : { this.OnCollisionExitWithPin(collision, collision.gameObject.GetComponent<Node>()); break; } 
            }
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
            switch(collider.gameObject.tag)
            {
                case "BALL" : { this.OnTriggerEnterWithBall(collider, collider.gameObject.GetComponent<Ball>()); break; }
                case "SHAPE" : { this.OnTriggerEnterWithShape(collider, collider.gameObject.GetComponent<Shape>()); break; }
                case "SCREEN" : { this.OnTriggerEnterWithScreen(collider); break; }
                case "BONUS_BALL" : { this.OnTriggerEnterWithBonusBall(collider, collider.gameObject.GetComponent<BonusBall>()); break; }
                case "COIN" : { this.OnTriggerEnterWithCoin(collider, collider.gameObject.GetComponent<Coin>()); break; } 
                // Each POCKET_n tag maps to index n, so a new pocket needs its own case here.
                case "POCKET_1" : { this.OnTriggerEnterWithPocket(1); break; } 
                case "POCKET_2" : { this.OnTriggerEnterWithPocket(2); break; } 
                case "POCKET_3" : { this.OnTriggerEnterWithPocket(3); break; } 
                case "POCKET_4" : { this.OnTriggerEnterWithPocket(4); break; } 
                case "POCKET_5" : { this.OnTriggerEnterWithPocket(5); break; } 
                case "POCKET_6" : { this.OnTriggerEnterWithPocket(6); break; } 
                case "POCKET_7" : { this.OnTriggerEnterWithPocket(7); break; }
            }
        }

        /// <summary>
        /// There are no pocket or pin cases here, so leaving a pocket trigger raises no hook.
        /// </summary>
        protected virtual void OnTriggerExit2D(Collider2D collider)
        {
            switch(collider.gameObject.tag)
            {
                case "BALL" : { this.OnTriggerExitWithBall(collider, collider.gameObject.GetComponent<Ball>()); break; }
                case "SHAPE" : { this.OnTriggerExitWithShape(collider, collider.gameObject.GetComponent<Shape>()); break; }
                case "SCREEN" : { this.OnTriggerExitWithScreen(collider); break; }
                case "BONUS_BALL" : { this.OnTriggerExitWithBonusBall(collider, collider.gameObject.GetComponent<BonusBall>()); break; }
                case "COIN" : { this.OnTriggerExitWithCoin(collider, collider.gameObject.GetComponent<Coin>()); break; }
            }
        }

        /// <summary>
        /// audio defaults to true; Coin passes false when it calls this base handler.
        /// </summary>
        protected virtual void OnCollisionEnterWithBall(Collision2D collision, Ball ball, bool audio = true) { }
        protected virtual void OnCollisionEnterWithShape(Collision2D collision, Shape shape) { }
        protected virtual void OnCollisionEnterWithBonusBall(Collision2D collision, BonusBall bonusBall) { }
        protected virtual void OnCollisionEnterWithCoin(Collision2D collision, Coin coin) { }
        protected virtual void OnCollisionEnterWithPin(Collision2D collision, Node pin) { }
        protected virtual void OnCollisionEnterWithScreen(Collision2D collision) { }

        protected virtual void OnCollisionExitWithBall(Collision2D collision, Ball ball) { }
        protected virtual void OnCollisionExitWithShape(Collision2D collision, Shape shape) { }
        protected virtual void OnCollisionExitWithBonusBall(Collision2D collision, BonusBall bonusBall) { }
        protected virtual void OnCollisionExitWithCoin(Collision2D collision, Coin coin) { }
        protected virtual void OnCollisionExitWithPin(Collision2D collision, Node pin) { }
        protected virtual void OnCollisionExitWithScreen(Collision2D collision) { }

        /// <summary>
        /// Trigger hooks receive the Collider2D, which carries no contact data, unlike the
        /// Collision2D that the collision hooks receive.
        /// </summary>
        protected virtual void OnTriggerEnterWithBall(Collider2D collider, Ball ball) { }
        protected virtual void OnTriggerEnterWithShape(Collider2D collider, Shape shape) { }
        protected virtual void OnTriggerEnterWithBonusBall(Collider2D collider, BonusBall bonusBall) { }
        protected virtual void OnTriggerEnterWithCoin(Collider2D collider, Coin coin) { }
        protected virtual void OnTriggerEnterWithScreen(Collider2D collider) { }
        /// <summary>
        /// Receives only the pocket number, not the pocket's object.
        /// </summary>
        protected virtual void OnTriggerEnterWithPocket(int index) { }
        
        protected virtual void OnTriggerExitWithBall(Collider2D collider, Ball ball) { }
        protected virtual void OnTriggerExitWithShape(Collider2D collider, Shape shape) { }
        protected virtual void OnTriggerExitWithBonusBall(Collider2D collider, BonusBall bonusBall) { }
        protected virtual void OnTriggerExitWithCoin(Collider2D collider, Coin coin) { }
        protected virtual void OnTriggerExitWithScreen(Collider2D collider) { }

        protected override void Update()
        {
            base.Update();
        }        

        #endregion
    }
}
