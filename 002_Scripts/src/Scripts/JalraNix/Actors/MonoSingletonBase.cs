using UnityEngine;

namespace JalraNix
{
    /// <summary>
    /// Base Singleton class to provide a MonoBehaviour derived singleton instance
    /// - This class must be extended by all MonoSingleton classes
    /// </summary>
    /// <typeparam name="T">Derived MonoSingleton Class</typeparam>
    public abstract class MonoSingletonBase<T> : MonoActorBase where T : MonoSingletonBase<T>, new()
    {
        #region Fields
        private static T _instance;
        #endregion


        #region Singleton Management
        public static T Instance
        {
            get
            {
                // With no live instance, a new GameObject named after T is created. AddComponent
                // runs Awake at once, which registers and initializes it before this assignment
                // completes.
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Called when this object is awake.
        /// </summary>
        void Awake()
        {
            // Unity's bool test treats a destroyed instance as absent. A second copy destroys its
            // whole GameObject immediately and skips InitSingleton, so the first instance stays.
            if (_instance)
            {
                DestroyImmediate(base.gameObject);
                return;
            }
            else
            {
                _instance = (T)this;
                // Keeps the singleton alive across scene loads.
                DontDestroyOnLoad(base.gameObject);
            }

            InitSingleton();
        }

        /// <summary>
        /// Called by Awake only once to initialize properties for the singleton instance
        /// </summary>
        protected abstract void InitSingleton();

        /// <summary>
        /// Called by derived classes that require references to prefabs used
        /// by the current singleton instance.
        /// </summary>
        public abstract void LinkExternalManagers();
        #endregion
    }
}
