using System.Collections.Generic;
using UnityEngine;

namespace Telretor
{
    /// <summary>
    /// Hands out copies of an inactive prefab node. A destroyed copy stays in the pool and is handed
    /// out again before a new one is made.
    /// </summary>
    public class Pool : MonoBehaviour
    {
        [Header("Pool references")]
        public Node prefab;

        private readonly List<Node> elements = new List<Node>();

        public Node Create()
        {
            Node element = elements.Find(e => !e.states.create);

            if (element == null)
            {
                element = Instantiate(prefab, transform);
                elements.Add(element);
            }

            element.Create(true);

            return element;
        }

        public void Clear()
        {
            foreach (Node element in elements)
            {
                if (element.states.create) element.Destroy(true);
            }
        }

        /// <summary>
        /// Every copy, created or not.
        /// </summary>
        public List<Node> GetElements()
        {
            return new List<Node>(elements);
        }

        /// <summary>
        /// The first created copy, or null.
        /// </summary>
        public Node Element()
        {
            return elements.Find(e => e.states.create);
        }

        public int Count()
        {
            return elements.FindAll(e => e.states.create).Count;
        }
    }
}
