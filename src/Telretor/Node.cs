using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Telretor
{
    /// <summary>
    /// Base of every scene element. A node is "created" while it takes part in the scene: Create
    /// activates it and calls OnCreate, Destroy stops its tweens, calls OnDestroy and deactivates
    /// it, so pools can hand the same node out again. Its tweens are kept by name.
    /// </summary>
    public class Node : MonoBehaviour
    {
        [Serializable]
        public struct States
        {
            public bool create;
        }

        [HideInInspector]
        public States states;

        private readonly List<Sequence> tweens = new List<Sequence>();

        /// <summary>
        /// The tween forms (tweener.Fade, tweener.Sequence ...) are the node's own.
        /// </summary>
        public Node tweener
        {
            get { return this; }
        }

        #region Lifecycle

        /// <summary>
        /// A node that is active when the engine starts it is created then; screens and pool
        /// prefabs stay inactive until they are shown or taken from a pool.
        /// </summary>
        private void Start()
        {
            OnStart();

            if (!states.create)
            {
                Create(true);
            }
        }

        public virtual void Create(bool instant = true)
        {
            states.create = true;
            gameObject.SetActive(true);

            OnCreate();
        }

        public virtual void Destroy(bool instant = true)
        {
            StopTweens();
            states.create = false;

            OnDestroy();

            gameObject.SetActive(false);
        }

        protected virtual void OnStart() { }

        protected virtual void OnCreate() { }

        protected virtual void OnDestroy() { }

        protected virtual void Update() { }

        protected virtual void FixedUpdate() { }

        #endregion

        #region Tweens

        /// <summary>
        /// Plays the items one after another. A node on a screen plays on unscaled time, so screens
        /// still animate while the game is paused; every other node is the play and stops with it.
        /// Name and Loops items set the name and the loops of the whole sequence.
        /// </summary>
        public Sequence Sequence(params Tween[] items)
        {
            Sequence sequence = DOTween.Sequence().SetUpdate(GetComponentInParent<Screens.Screen>(true) != null);

            foreach (Tween item in items)
            {
                if (!Tweener_Misc.Apply(item, sequence))
                {
                    sequence.Append(item);
                }
            }

            tweens.Add(sequence);
            sequence.OnKill(() => tweens.Remove(sequence));

            return sequence;
        }

        /// <summary>
        /// Every sequence plays from the moment it is built, so the sequences given here already
        /// run side by side.
        /// </summary>
        public void Spawn(params Sequence[] sequences) { }

        public Sequence GetTween(string name)
        {
            return tweens.Find(tween => name.Equals(tween.id));
        }

        public List<Sequence> GetTweens()
        {
            return new List<Sequence>(tweens);
        }

        public void StopTween(string name)
        {
            foreach (Sequence tween in GetTweens())
            {
                if (name.Equals(tween.id)) tween.Kill();
            }
        }

        public void StopTweens()
        {
            foreach (Sequence tween in GetTweens())
            {
                tween.Kill();
            }
        }

        #endregion
    }
}
