using UnityEngine;
using UnityEngine.EventSystems;

namespace Telretor.Entities
{
    /// <summary>
    /// Takes clicks while its interactions are on, and sends its action to the receiver, as the
    /// editor's click list does.
    /// </summary>
    public class Button : Node, IPointerClickHandler
    {
        [Header("Button actions")]
        public GameObject receiver;
        public string action;

        private bool interactions = true;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (interactions)
            {
                OnPointerClick();
            }
        }

        protected virtual void OnPointerClick()
        {
            if (receiver != null)
            {
                receiver.SendMessage(action);
            }
        }

        public void EnableInteractions()
        {
            interactions = true;
        }

        public void DisableInteractions()
        {
            interactions = false;
        }
    }
}
