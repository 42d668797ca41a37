using System.Collections.Generic;
using com.mirifen.fw.core;
using UnityEngine;

namespace com.mirifen.fw.core {

    /// <summary>
    /// Lifecycle root for pooled objects. Restart and Shutdown toggle the GameObject and forward to
    /// its IRecyclable components.
    /// </summary>
    public class RecyclableObject : MonoBehaviour {

        /// <summary>
        /// Must be assigned for the spawner to pass params and a parent. It is not looked up
        /// automatically.
        /// </summary>
        public BaseSerializableObject _serializableObj;

        private List<IRecyclable> _recyclableComponents;

        private void Awake() {
            InitComponents();
        }

        /// <summary>
        /// Locates attached IRecyclable components and adds them to a local list for easy iteration
        /// since InitSerializableObject() needs to be called as well as Restart() and Shutdown(),
        /// but we want to leave out the serialized object for the iteration
        /// </summary>
        protected void InitComponents() {
            // Searches only this GameObject, not its children. The list is built once in Awake, so
            // components added later are not forwarded.
            MonoBehaviour[] components = GetComponents<MonoBehaviour>();
            _recyclableComponents = new List<IRecyclable>();

            foreach (MonoBehaviour component in components) {
                if (component is IRecyclable) {
                    _recyclableComponents.Add(component as IRecyclable);
                }
            }
        }

        public void Restart() {
            // Activating first means components have run OnEnable before they receive Restart.
            gameObject.SetActive(true);
            foreach (IRecyclable recyclableComponent in _recyclableComponents) {
                recyclableComponent.Restart();
            }
        }

        public void Shutdown() {
            // Components receive Shutdown after the object is already inactive.
            gameObject.SetActive(false);
            foreach (IRecyclable recyclableComponent in _recyclableComponents) {
                recyclableComponent.Shutdown();
            }
        }

        #region PUBLIC

        public BaseSerializableObject GetSerializableObj() {
            return _serializableObj;
        }

        #endregion
    }

}
