using System;
using UnityEngine;

namespace Telretor.Screens
{
    /// <summary>
    /// A node shown and hidden with a short fade. A screen that draws its own entrance or exit
    /// returns true from CustomShow or CustomHide and then calls OnShow or OnHide itself.
    /// </summary>
    public class Screen : Node
    {
        private Action hideAction;

        public virtual void Show(Action action = null)
        {
            if (states.create) return;
            if (CustomShow()) return;

            Create(true);
            this.SetFade(0);

            Sequence(this.Fade(0.2, 1), this.Finish(() => action?.Invoke()), this.Name("tween.show"));

            OnShow();
        }

        /// <summary>
        /// The action runs in OnHide, once the screen is gone.
        /// </summary>
        public virtual void Hide(Action action = null)
        {
            if (!states.create) return;

            hideAction = action;
            if (CustomHide()) return;

            Sequence(this.Fade(0.2, 0), this.Finish(() =>
            {
                Destroy(true);
                OnHide();
            }), this.Name("tween.hide"));
        }

        public virtual void OnShow() { }

        public virtual void OnHide()
        {
            Action action = hideAction;
            hideAction = null;

            action?.Invoke();
        }

        public virtual bool CustomShow()
        {
            return false;
        }

        public virtual bool CustomHide()
        {
            return false;
        }
    }
}
