/*
 * Saves an in-progress game to PlayerPrefs and restores it. Write stores the counters, the
 * controller's index, balls, score and reset flag, then one numbered slot for each created shape
 * of each kind, holding its x, y and value. Read() loads the single values into parameters and the
 * controller, or fills fresh-game defaults when save.index is not above 1. Read(action) walks the
 * shape slots for the caller. OnStart must run before Write or Read(action), because it builds the
 * list of kinds they iterate; Reset makes the next Read() treat the save as absent.
 */
namespace Telretor.Application
{
    using Entities;
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class Save : Entity
    {
        /// <summary>
        /// One shape kind to save: its pool and the key pattern for its numbered slots.
        /// </summary>
        public struct Element
        {
            public Type type;
            /// <summary>
            /// Pool scanned by Write; only shapes whose states.create is set get a slot.
            /// </summary>
            public Pool elements;
            /// <summary>
            /// key is a format pattern whose {0} takes a slot number starting at 1, e.g.
            /// "save.square.3". The x, y and value keys append a suffix to that same string, giving
            /// "save.square.3x".
            /// </summary>
            public string key;

            public Element(Type type, string key, Pool elements)
            {
                this.type = type;
                this.key = key;
                this.elements = elements;
            }

            public enum Type
            {
                TRIANGLE,
                SQUARE,
                CIRCLE,
                BALL,
                COIN
            }
        }

        /// <summary>
        /// Values restored by Read() or set to defaults there. Write saves the counters, BBC, R and
        /// VR from here, but takes position from the environment instead.
        /// </summary>
        public struct Parameters
        {
            /// <summary>
            /// True once Read() found a save; while it is true, Write does nothing.
            /// </summary>
            public bool state;
            /// <summary>
            /// Stored as 1 or 0 and copied into controller.reset on load.
            /// </summary>
            public int reset;
            /// <summary>
            /// position is written as the environment's Y position cast to int, so any fraction is
            /// dropped.
            /// </summary>
            public int position, index,
                squaresCounter, trianglesCounter, bonusCounter, coinsCounter,
                BBC, R, VR;
        }

        public Parameters parameters;

        /// <summary>
        /// Null until OnStart runs. Write and Read(action) both iterate it in this order, so slots
        /// are read back kind by kind in the order they were written.
        /// </summary>
        private List<Element> elements;

        protected override void OnStart()
        {
            // Each of the five kinds has its own key prefix, so slot numbers of different kinds
            // never collide.
            elements = new List<Element>
            {
                new Element(Element.Type.TRIANGLE, "save.triangle.{0}", controller.elements.triangle),
                new Element(Element.Type.SQUARE, "save.square.{0}", controller.elements.square),
                new Element(Element.Type.CIRCLE, "save.circle.{0}", controller.elements.circle),
                new Element(Element.Type.BALL, "save.ball.{0}", controller.elements.bonusBall),
                new Element(Element.Type.COIN, "save.coin.{0}", controller.elements.coin)
            };
        }

        /// <summary>
        /// Only save.index is cleared. Setting it to 0 sends the next Read() down the default
        /// branch; the other keys stay in PlayerPrefs until the next Write overwrites them.
        /// </summary>
        public virtual void Reset()
        {
            PlayerPrefs.SetInt("save.index", 0);
            // PlayerPrefs.Save writes pending changes to disk now instead of waiting for the
            // application to exit.
            PlayerPrefs.Save();
        }

        public virtual void Write()
        {
            // Skipped after a save was loaded, because Read() sets parameters.state.
            if (!parameters.state)
            {
                // Read() treats the data as a save only when this value is above 1.
                PlayerPrefs.SetInt("save.index", controller.generator.Index);
                PlayerPrefs.SetInt("save.reset", controller.reset ? 1 : 0);

                PlayerPrefs.SetInt("save.balls", controller.counter.values.balls);

                PlayerPrefs.SetInt("save.score", controller.counter.values.score.current);

                PlayerPrefs.SetInt("save.parameters.position", (int)Node_Position.GetPositionY(controller.environment));
                PlayerPrefs.SetInt("save.parameters.squaresCounter", parameters.squaresCounter);
                PlayerPrefs.SetInt("save.parameters.trianglesCounter", parameters.trianglesCounter);
                PlayerPrefs.SetInt("save.parameters.bonusCounter", parameters.bonusCounter);
                PlayerPrefs.SetInt("save.parameters.coinsCounter", parameters.coinsCounter);

                PlayerPrefs.SetInt("save.parameters.BBC", parameters.BBC);
                PlayerPrefs.SetInt("save.parameters.R", parameters.R);
                PlayerPrefs.SetInt("save.parameters.VR", parameters.VR);


                // Clears every old slot flag first. Example: if the previous save had 5 squares
                // and this one has 3, flags 1 to 5 are cleared and then 1 to 3 are set, so slot 4
                // reads 0 and Read(action) stops after 3 instead of picking up the stale slots 4
                // and 5.
                foreach (Element element in elements)
                {
                    int index = 0;

                    // The pre-increment makes 1 the first slot checked. The loop ends at the first
                    // flag that is not 1, and a missing key reads as 0.
                    while (PlayerPrefs.GetInt(string.Format(element.key, ++index)) == 1)
                        PlayerPrefs.SetInt(string.Format(element.key, index), 0);
                }


                foreach (Element element in elements)
                {
                    int index = 0;

                    // Numbering restarts at 1 for each kind and counts only created shapes, so the
                    // slots stay contiguous even when the pool also holds shapes that are not
                    // created.
                    foreach (Shape shape in element.elements.GetElements())
                        if (shape.states.create)
                        {
                            ++index;

                            PlayerPrefs.SetInt(string.Format(element.key, index), 1);

                            // Coordinates are truncated to int.
                            PlayerPrefs.SetInt(string.Format(element.key, index) + "x", (int)Node_Position.GetPositionX(shape));
                            PlayerPrefs.SetInt(string.Format(element.key, index) + "y", (int)Node_Position.GetPositionY(shape));

                            PlayerPrefs.SetInt(string.Format(element.key, index) + "value", shape.value);
                        }
                }

                // A single Save call after all the keys are set flushes them to disk together.
                PlayerPrefs.Save();
            }
        }

        public virtual void Read()
        {
            // GetInt returns 0 for a missing key, so a device that never saved, or one that was
            // Reset, gets the defaults below.
            if (PlayerPrefs.GetInt("save.index") > 1)
            {
                parameters.state = true;

                parameters.reset = PlayerPrefs.GetInt("save.reset");
                parameters.index = PlayerPrefs.GetInt("save.index");

                parameters.position = PlayerPrefs.GetInt("save.parameters.position");
                parameters.squaresCounter = PlayerPrefs.GetInt("save.parameters.squaresCounter");
                parameters.trianglesCounter = PlayerPrefs.GetInt("save.parameters.trianglesCounter");
                parameters.bonusCounter = PlayerPrefs.GetInt("save.parameters.bonusCounter");
                parameters.coinsCounter = PlayerPrefs.GetInt("save.parameters.coinsCounter");
                parameters.BBC = PlayerPrefs.GetInt("save.parameters.BBC");
                parameters.R = PlayerPrefs.GetInt("save.parameters.R");
                parameters.VR = PlayerPrefs.GetInt("save.parameters.VR");

                controller.counter.values.balls = PlayerPrefs.GetInt("save.balls");
                controller.counter.values.score.current = PlayerPrefs.GetInt("save.score");

                // Any stored value other than 1 restores as false.
                controller.reset = parameters.reset == 1;
            }
            else
            {
                // This branch leaves the controller's balls, score and reset unchanged.
                parameters.state = false;
                parameters.reset = 0;
                parameters.index = 1;

                parameters.position = 0;
                parameters.squaresCounter = 2;
                parameters.trianglesCounter = 3;
                parameters.bonusCounter = 6;
                parameters.coinsCounter = 0;
                parameters.BBC = 0;
                parameters.R = 6;
                parameters.VR = 0;
            }
        }

        /// <summary>
        /// Calls action once for each saved slot, kind by kind in list order, passing the slot
        /// number starting at 1. Each kind stops at the first slot whose flag is not 1. The action
        /// reads the x, y and value keys through element.key and the number.
        /// </summary>
        public virtual void Read(Action<Element, int> action)
        {
            foreach (Element element in elements)
            {
                int index = 0;

                while (PlayerPrefs.GetInt(string.Format(element.key, ++index)) == 1)
                    action.Invoke(element, index);
            }
        }
    }
}
