using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix
{
    /// <summary>
    /// This is a container for game components that represent the main entry for object
    /// pool items instantiated by the ObjectPoolManager
    /// </summary>
    public class PoolableObject : MonoBehaviour
    {
        private List<IPoolable> _poolableComponents;

        /// <summary>
        /// Components are cached once, in Awake. IPoolable components added later are never
        /// notified.
        /// </summary>
        void Awake()
        {
            InitComponents();
        }

        /// <summary>
        /// Extracts the components from from the parentless PoolableObject and caches them 
        /// to a temporary list for fast component event invocations
        /// </summary>
        protected void InitComponents()
        {
            // Only components on this GameObject are collected; children are not searched.
            var monoBehaviours = GetComponents<MonoBehaviour>();

            _poolableComponents = new List<IPoolable>();

            foreach (MonoBehaviour mb in monoBehaviours)
            {
                if (mb is IPoolable)
                {
                    _poolableComponents.Add(mb as IPoolable);
                }
            }
        }
        public void Restart(string serializedParams, UnityAction<string, string> onAction)
        {
            // Activating first runs OnEnable on the object's scripts, before they receive Restart.
            gameObject.SetActive(true);

            foreach (IPoolable ipoolable in _poolableComponents)
            {
                ipoolable.Restart(serializedParams, onAction);
            }
        }

        public void Execute(string cmd, string serializedParams)
        {
            // Execute also activates the object before forwarding the command.
            gameObject.SetActive(true);

            foreach (IPoolable ipoolable in _poolableComponents)
            {
                ipoolable.Execute(cmd, serializedParams);
            }

        }

        public void Shutdown(string serializedParams)
        {
            // Deactivates before notifying, so IPoolable components receive Shutdown while already
            // disabled.
            gameObject.SetActive(false);

            foreach (IPoolable ipoolable in _poolableComponents)
            {
                ipoolable.Shutdown(serializedParams);
            }
        }
    }
}
