/*
 * Gives each entity a controller reference and empty virtual menu, game, finish and reset hooks
 * for subclasses to override.
 */
namespace Telretor.Application.Entities
{
    public class Entity : Node
    {
        #region Variables

        [UnityEngine.Header("Entity references")]
        public Controller controller;

        #endregion

        #region Methods

        public virtual void OnMenu() { }

        public virtual void OnGame() { }

        public virtual void OnFinish() { }

        public virtual void Reset() { }

        #endregion
    }
}
