/*
 * Shows one store item bound to a Reference and reacts to taps according to that item's state.
 * SetReference assigns the item, sets its sprite and redraws. ChangeState writes the new state
 * through the Reference, which persists it, then redraws through OnStateChanged and UpdateState.
 * Selecting keeps at most one item selected, both among on-screen elements and among all store
 * references. OnAction closes the store for a selected item, selects a normal one, and buys a
 * locked one when the coin balance covers its price.
 */
using DG.Tweening;
using Telretor.Entities;
using System;
using UnityEngine;

namespace Telretor.Application.UI.Store
{
    public class Element : Entities.Entity
    {
        [Serializable]
        public struct Actions
        {
            public Action price;
        }

        /// <summary>
        /// A tappable action shown as element with its label text; only price is used here, to show
        /// a locked item's cost.
        /// </summary>
        [Serializable]
        public struct Action
        {
            public Node element;
            public Text text;
        }

        [Header("Element references")]
        public Node element;
        public Node hide;

        public Actions actions;

        [Header("Element audio reference")]
        public AudioSource audio_select;
        public AudioSource audio_error;

        [Header("Element settings (Read Only)")]
        public Reference reference;

        protected override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected virtual void OnNormal()
        {
            // Stops running tweens on the item image and removes the hide overlay.
            element.StopTweens();
            hide.Destroy(true);
        }

        protected virtual void OnSelect()
        {
            hide.Destroy(true);
        }

        protected virtual void OnLocked()
        {
            // The price node and overlay appear only here, and OnStateChanged removes the price
            // node before every redraw, so the price shows only while LOCKED.
            actions.price.element.Create(true);
            actions.price.text.SetData(reference.price);

            hide.Create(true);
        }

        public virtual void OnPointerDown()
        {
            switch (reference.state)
            {
                // Only a selected item reacts to presses: pressing stops its tweens, and releasing
                // reruns OnSelect.
                case Reference.State.SELECTED:
                    {
                        element.StopTweens();

                        break;
                    }
            }
        }

        public virtual void OnPointerUp()
        {
            switch (reference.state)
            {
                case Reference.State.SELECTED:
                    {
                        OnSelect();

                        break;
                    }
            }
        }

        public virtual void OnAction()
        {
            switch (reference.state)
            {
                case Reference.State.SELECTED:
                    {
                        // Tapping the already selected item closes the store, and the callback
                        // handed to Hide puts the controller in NONE.
                        controller.screens.store.Hide(() =>
                        {
                            controller.ChangeState(Controller.State.NONE, 0);
                        });

                        break;
                    }

                case Reference.State.NORMAL:
                    {
                        ChangeState(Reference.State.SELECTED);

                        Sound.Play(audio_select, 1, 1);

                        break;
                    }

                case Reference.State.LOCKED:
                    {
                        // An equal balance is enough: with 250 coins and price 250 the item is
                        // bought and the balance drops to 0.
                        if (controller.counter.values.currency >= this.reference.price)
                        {
                            ChangeState(Reference.State.SELECTED);

                            Sound.Play(audio_select, 1, 1);

                            // Selection comes before the charge; the reference is saved through
                            // SetState and the balance through counter.Save.
                            controller.counter.OnCoin(-reference.price);
                            controller.counter.Save();
                        }
                        else
                        {
                            // Offsets +10, -20, +20, -10 sum to zero, so the price tag ends the
                            // shake where it started.
                            this.actions.price.element.Sequence(
                                Tweener_Move.MoveBy(actions.price.element, 0.1, +10, 0).SetEase(Ease.InSine),
                                Tweener_Move.MoveBy(actions.price.element, 0.1, -20, 0).SetEase(Ease.InSine),
                                Tweener_Move.MoveBy(actions.price.element, 0.1, +20, 0).SetEase(Ease.InSine),
                                Tweener_Move.MoveBy(actions.price.element, 0.1, -10, 0).SetEase(Ease.InSine)
                                );

                            controller.ShowMsg("小闪电不够哦！");

                            Sound.Play(audio_error, 1, 1);
                        }

                        break;
                    }
            }
        }

        protected virtual void OnStateChanged()
        {
            // Removing the price node first means only OnLocked can bring it back.
            actions.price.element.Destroy(true);

            UpdateState();
        }

        public virtual void SetReference(Reference reference)
        {
            this.reference = reference;

            // The sprite is set once per binding; later state changes redraw only the overlay and
            // price.
            Node_Misc.ChangeSprite(element, this.reference.sprite);

            OnStateChanged();
        }

        public virtual void ChangeState(Reference.State state)
        {
            switch (state)
            {
                // Every other selected element on screen is first switched to NORMAL so its
                // visuals update; Reference.SetState then demotes selected references on the data
                // side too.
                case Reference.State.SELECTED:
                    {
                        foreach (Element element in controller.screens.store.GetElements())
                        {
                            switch (element.reference.state)
                            {
                                case Reference.State.SELECTED:
                                    {
                                        element.ChangeState(Reference.State.NORMAL);

                                        break;
                                    }
                            }
                        }

                        break;
                    }
            }

            // Saved through Reference.SetState, then redrawn.
            reference.SetState(state);

            OnStateChanged();
        }

        public virtual void UpdateState()
        {
            switch (reference.state)
            {
                case Reference.State.NORMAL: { OnNormal(); break; }
                case Reference.State.SELECTED: { OnSelect(); break; }
                case Reference.State.LOCKED: { OnLocked(); break; }
            }
        }
    }

    /// <summary>
    /// Persisted store item data: state is stored per Index, while price, sprite and sounds come
    /// from serialized fields.
    /// </summary>
    [Serializable]
    public class Reference
    {
        public enum State
        {
            NONE,
            NORMAL,
            SELECTED,
            LOCKED
        }

        public enum Category
        {
            NONE,
            NORMAL,
            EPIC
        }

        public enum Action
        {
            NONE,
            FACEBOOK,
            INSTAGRAM
        }

        public State state;
        public Action action;
        public Category category;
        public int Index;
        public int price;

        public Sprite sprite;
        public AudioClip sound;
        public AudioClip sound_2;

        /// <summary>
        /// recursive marks nested demotion calls so they write their state without flushing
        /// storage; the outermost call flushes once after every demotion has been written.
        /// </summary>
        public virtual void SetState(State state, bool recursive = false)
        {
            this.state = state;

            switch (this.state)
            {
                case State.SELECTED:
                    {
                        foreach (Reference reference in Application.Controller.Store.GetReferences())
                        {
                            switch (reference.state)
                            {
                                case State.SELECTED:
                                    {
                                        // Compared by object identity, so only other references
                                        // are demoted, each with recursive set to true.
                                        if (reference != this) reference.SetState(State.NORMAL, true);

                                        break;
                                    }
                            }
                        }

                        break;
                    }
            }

            this.Save(recursive);
        }

        public virtual void Reset()
        {
            // Reads key store.element.{Index}.state, e.g. store.element.3.state for Index 3; only
            // values above NONE replace the current state, so a stored 0 keeps the serialized
            // default.
            State storedState = (State)Storage.GetInt(string.Format("store.element.{0}.state", Index));
            if (storedState > State.NONE) state = storedState;
        }

        public virtual void Save(bool recursive = false)
        {
            Storage.SetInt(string.Format("store.element.{0}.state", Index), (int)state);
            // Nested calls skip the flush and leave it to the outer SetState.
            if (!recursive) Storage.Save();
        }
    }
}
