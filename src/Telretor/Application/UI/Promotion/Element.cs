/*
 * Drives one tile of the promotion reward strip. OnCreate picks which currency node to show from
 * Index and the promotion's Epic value. ChangeState routes NORMAL, COMPLETE and ACTIVE to their
 * visual handlers. Activating plays a press animation whose midpoint callback completes the tile,
 * plays its sound and pays out. The payout either credits and saves coins or selects the epic
 * store item, then scatters coins or balls for show. Epic is read again at payout, so the tile
 * pays what it displayed only if Epic still has the same value it had at OnCreate.
 */
using DG.Tweening;
using Telretor.Entities;
using UnityEngine;

namespace Telretor.Application.UI.Promotion
{
    /// <summary>
    /// Reward tile whose payout depends on Index: 1 to 5 pay coins, 6 pays the epic item when one
    /// is set, else coins. Any other Index shows no currency node and pays nothing.
    /// </summary>
    public class Element : Entities.Entity
    {
        /// <summary>
        /// Pairs the plain coin display with the epic item display; OnCreate turns on at most one
        /// of the two.
        /// </summary>
        [System.Serializable]
        public struct Currencies
        {
            public Currency normal;
            public Currency epic;
        }

        /// <summary>
        /// One currency display; only the epic icon gets a store sprite and a rocking animation,
        /// while the normal icon is only ever destroyed.
        /// </summary>
        [System.Serializable]
        public struct Currency
        {
            public Node node;
            public Node icon;
        }

        [Header("Element reference")]
        public Currencies currencies;

        [Space]
        public Node active;
        public Node complete;
        public Node decoration;

        [Header("Element audio reference")]
        public AudioSource sound;

        [Header("Element settings")]
        public int Index = 0;

        /// <summary>
        /// NONE has no handler in ChangeState, so passing it leaves the tile as it is.
        /// </summary>
        public enum State
        {
            NONE,
            NORMAL,
            COMPLETE,
            ACTIVE,
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // Any Index outside 1 to 6 matches neither case, so no currency node is created.
            switch (Index)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    {
                        currencies.normal.node.Create(true);

                        break;
                    }
                case 6:
                    {
                        // Epic is treated as unset at zero or below. Tile 6 then falls back to the
                        // coin node, and OnActive pays coins for it.
                        if (controller.screens.promotion.Epic > 0)
                        {
                            currencies.epic.node.Create(true);
                            currencies.epic.icon.Create(true);

                            // Epic doubles as a store reference index, so the icon takes that
                            // store item's sprite.
                            Node_Misc.ChangeSprite(currencies.epic.icon, controller.screens.store.GetReferenceByIndex(controller.screens.promotion.Epic).sprite);
                            // Starts tilted at 10, then rotates by -20 and +20 over 1 each, so it
                            // rocks between 10 and -10 while Loops repeats the sequence.
                            Node_Rotation.SetRotation(currencies.epic.icon, 10);
                            currencies.epic.icon.Sequence(
                                Tweener_Rotate.RotateBy(currencies.epic.icon, 1, -20),
                                Tweener_Rotate.RotateBy(currencies.epic.icon, 1, 20),
                                Tweener_Misc.Loops(currencies.epic.icon)
                            );
                        }
                        else
                        {
                            currencies.normal.node.Create(true);
                        }

                        break;
                    }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each reference is null-checked, so a tile missing any of these nodes tears down
            // without failing.
            if (currencies.normal.node != null) currencies.normal.node.Destroy(true);
            if (currencies.normal.icon != null) currencies.normal.icon.Destroy(true);

            if (currencies.epic.icon != null) currencies.epic.icon.Destroy(true);
            if (currencies.epic.node != null) currencies.epic.node.Destroy(true);
        }

        protected virtual void OnNormal()
        {
            // Hides both overlays and tints the decoration with byte values 30, 185, 225, each
            // scaled into 0..1 by dividing by 255.
            active.Destroy(true);
            complete.Destroy(true);

            Node_Color.SetColor(decoration, 30 / 255d, 185 / 255d, 225 / 255d, 1);
        }

        protected virtual void OnComplete()
        {
            // Shows both overlays, applies the second tint, and removes the rocking epic icon so a
            // claimed tile stops showing the item.
            active.Create(true);
            complete.Create(true);

            Node_Color.SetColor(decoration, 31 / 255d, 172 / 255d, 104 / 255d, 1);

            if (currencies.epic.icon != null) currencies.epic.icon.Destroy(true);
        }

        protected virtual void OnActive()
        {
            // Shrinks to 0.9 over 0.1, waits 0.2, runs the payout, then bounces back to scale 1
            // over 0.2, so the reward lands about 0.3 after activation.
            this.Sequence(
                Tweener_Scale.Scale(this, 0.1, 0.9),
                Tweener_Delay.Delay(this, 0.2),
                Tweener_Misc.Finish(this, () =>
                {
                    // Completing first runs OnComplete, which removes the epic icon before any
                    // reward is granted or spawned.
                    ChangeState(State.COMPLETE);

                    Sound.Play(sound, 1, 1);

                    // These stay 0 for an Index outside 1 to 6, so type 0 credits 0 coins and
                    // value / 10 spawns no coins.
                    int value = 0;
                    int type = 0;

                    switch (Index)
                    {
                        case 1: { value = 50; type = 0; break; }
                        case 2: { value = 150; type = 0; break; }
                        case 3: { value = 250; type = 0; break; }
                        case 4: { value = 500; type = 0; break; }
                        case 5: { value = 750; type = 0; break; }
                        // Type 1 means an item unlock instead of coins. With no epic item set the
                        // tile showed the coin node, so it pays its 900 coins instead.
                        case 6: { value = 900; type = controller.screens.promotion.Epic > 0 ? 1 : 0; break; }
                    }

                    // Type 0 credits value coins; type 1 unlocks the epic item and leaves the coin
                    // counter untouched.
                    switch (type)
                    {
                        case 0:
                            {
                                // The balance is credited and saved at once; the flying coins that
                                // follow are only visual.
                                controller.counter.OnCoin(value);
                                controller.counter.Save();

                                // One visual coin per 10 paid, each started 0.05 after the last: a
                                // 500 payout gives 50 coins, the last starting 2.45 after the
                                // first.
                                for (int i = 0; i < value / 10; i++)
                                {
                                    this.Sequence(
                                        Tweener_Delay.Delay(this, 0.05 * i),
                                        Tweener_Misc.Finish(this, () =>
                                        {
                                            Node coin = controller.elements.coin.Create();
                                            // Detached from the tile so the tile's press scaling
                                            // does not carry over, and cleared of old tweens
                                            // before its own start.
                                            Node_Misc.SetParent(coin, null);
                                            coin.StopTweens();

                                            Node_Rotation.SetRotation(coin, Math.Random(0, 360));
                                            Node_Scale.SetScale(coin, 0);
                                            // Made dynamic so the velocity set below moves it
                                            // under physics.
                                            Node_Physics.SetBodyType(coin, RigidbodyType2D.Dynamic);
                                            // Spawns anywhere across the horizontal bounds,
                                            // between y 754 and the top bound.
                                            Node_Position.SetPosition(coin, Math.Random(controller.GetBoundsMin().x, controller.GetBoundsMax().x), Math.Random(754f, controller.GetBoundsMax().y));
                                            // Horizontal speed reaches 1000 either way but
                                            // vertical only 100, so coins spread mostly sideways.
                                            Node_Physics.SetVelocity(coin, Math.Random(-1d, 1d) * Math.Random(100d, 1000d), Math.Random(-1d, 1d) * Math.Random(0d, 100d));
                                            coin.Sequence(
                                                Tweener_Scale.Scale(coin, Math.Random(0.1, 0.5), Math.Random(0.3, 0.5))
                                            );
                                        })
                                    );
                                }

                                break;
                            }

                        case 1:
                            {
                                // Marks the epic item selected in the store; SetState demotes any
                                // other selected reference to NORMAL and saves.
                                Controller.Store.GetReferenceByIndex(Controller.Promotion.Epic).SetState(Store.Reference.State.SELECTED);

                                // Always five balls, staggered 0.05 apart, each growing to scale 1
                                // over 0.2.
                                for (int i = 0; i < 5; i++)
                                {
                                    this.Sequence(
                                        Tweener_Delay.Delay(this, 0.05 * i),
                                        Tweener_Misc.Finish(this, () =>
                                        {
                                            Node element = controller.elements.ball.Create();
                                            Node_Misc.SetParent(element, null);
                                            element.StopTweens();

                                            Node_Rotation.SetRotation(element, Math.Random(0, 360));
                                            Node_Scale.SetScale(element, 0);
                                            Node_Position.SetPosition(element, Math.Random(controller.GetBoundsMin().x, controller.GetBoundsMax().x), Math.Random(754f, controller.GetBoundsMax().y));
                                            Node_Physics.SetVelocity(element, Math.Random(-1d, 1d) * Math.Random(100d, 1000d), Math.Random(-1d, 1d) * Math.Random(0d, 100d));
                                            element.Sequence(
                                                Tweener_Scale.Scale(element, 0.2, 1)
                                            );
                                        })
                                    );
                                }

                                break;
                            }
                    }
                }),
                Tweener_Scale.Scale(this, 0.2, 1).SetEase(Ease.OutBounce)
            );
        }

        /// <summary>
        /// Public entry for state changes; NONE and any unlisted value do nothing.
        /// </summary>
        public virtual void ChangeState(State state)
        {
            switch (state)
            {
                case State.NORMAL: { OnNormal(); break; }
                case State.COMPLETE: { OnComplete(); break; }
                case State.ACTIVE: { OnActive(); break; }
            }
        }
    }
}
