/*
 * Keeps scene elements in the order they were added and passes the engine's Start, Update and
 * OnDestroy on to the elements that implement the matching Logic interface. Each pass first copies
 * its matches with ToArray. That way, an element that adds another element during the pass does
 * not disturb the list enumeration; the new element is reached on the next pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// Holds the scene's elements and drives them from the engine's calls: initialized once on Start,
    /// ticked on every Update, disposed on OnDestroy.
    /// </summary>
    public class SceneContainer : MonoBehaviour, ISceneContainer
    {
        private readonly List<object> _elements = new List<object>();
        private bool _isStarted;

        public void AddElement(object p_element)
        {
            _elements.Add(p_element);
        }

        public T GetElement<T>(bool p_isRequired) where T : class
        {
            // OfType skips nulls and elements not assignable to T, so when two elements match T,
            // the one added earlier is returned.
            T element = _elements.OfType<T>().FirstOrDefault();
            if (element == null && p_isRequired)
            {
                throw new InvalidOperationException($"Scene element {typeof(T).Name} is missing");
            }

            return element;
        }

        public void Start()
        {
            // A second Start call returns here, so elements are initialized at most once per
            // container.
            if (_isStarted) return;

            _isStarted = true;
            foreach (IInitializeElement element in _elements.OfType<IInitializeElement>().ToArray())
            {
                element.InitializeElement();
            }
        }

        public void Update()
        {
            foreach (ITickElement element in _elements.OfType<ITickElement>().ToArray())
            {
                element.TickElement();
            }
        }

        public void OnDestroy()
        {
            foreach (IDisposeElement element in _elements.OfType<IDisposeElement>().ToArray())
            {
                element.DisposeElement();
            }
        }
    }
}
