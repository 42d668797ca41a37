using UnityEngine; 
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using JalraNix.Utilities;

namespace JalraNix
{
    /// <summary>
    /// This is the main template used per scene game logic
    /// Should be attached reference among other components in the same scene
    /// Should be extended with relevant interface specific to the scene
    /// Should handle all game state logics
    /// Should handle all input related events
    /// Should coordinate all presenters
    /// Note: These are not singletons, they will be instantiated per scene; 
    /// </summary>
	public abstract class GameManagerBase : MonoSerializableBase
    { 
        //-----------------------------------------------------------------

        #region Serialized Members

        [Tooltip("This should be the same as the BuildIndex of the current scene")]
        [SerializeField]
        private int _SceneBuildIndex;

        /// <summary>
        /// When false, ReadyScene skips LinkExternalManagers and only OnReady runs.
        /// </summary>
        [Tooltip("Toggles if this GameManager will connect to the Singleton Managers")]
        [SerializeField]
        protected bool _IsLive;
        
        [Tooltip("(Optional) Screen Locker to prevent touch/mouse events")]
        [SerializeField]
        private GameObject _ScreenLocker;

        #endregion

        //-----------------------------------------------------------------
        
        #region My Methods
        
        /// <summary>
        /// Setup UI and references in the scene 
        /// </summary>
        protected abstract void LinkExternalManagers();


        /// <summary>
        /// Called when the scene is loaded 
        /// </summary>
        protected abstract void OnReady();
        
         
        /// <summary>
        /// Initialize any game specific properties before loading begins
        /// </summary>
        public abstract void InitGame();


        /// <summary>
        /// Starts the game initialization
        /// </summary>
        public abstract void StartGame();


        /// <summary>
        /// Pauses the game. Re-call for game resume.
        /// </summary>
        public abstract void PauseGame();


        /// <summary>
        /// If in paused state, resumes the game from last state
        /// </summary>
        public abstract void ResumeGame();


        /// <summary>
        /// Stop all game processes
        /// </summary>
        public abstract void StopGame();
        

        /// <summary>
        /// Tell the main framework to ExitGame()
        /// </summary>
        public abstract void ExitGame();


        #endregion

        //-----------------------------------------------------------------

        #region MonoBehaviour Implementations

        protected GameManagerBase()
        {
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means a disabled or destroyed manager
        /// stops receiving scene-load callbacks.
        /// </summary>
        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Reacts only to its own scene, so _SceneBuildIndex must match the Build Settings
            // index or OnReady never runs. ReadyScene is then invoked by name 0.3 s later.
            if(scene.buildIndex == _SceneBuildIndex)
            {
                // call scene setup here... 
                Invoke("ReadyScene", 0.3f);
            }
        }

        /// <summary>
        /// External managers are linked before OnReady, so OnReady can rely on them when _IsLive is
        /// set.
        /// </summary>
        private void ReadyScene()
        {
            if (_IsLive) 
            {
                LinkExternalManagers();
            }
            
            OnReady();
        }
        #endregion

        //-----------------------------------------------------------------

        #region Screen Touch Control

        //for locking/disabling screen touches e.g. initialization calls
        protected void LockScreen()
        {
            SetLockScreen(true);
        }

        //for activating screen touches e.g. upon completion
        protected void UnlockScreen()
        {
            SetLockScreen(false);
        }

        /// <summary>
        /// If no locker is assigned, locking and unlocking do nothing.
        /// </summary>
        private void SetLockScreen(bool mode)
        {
            if(_ScreenLocker != null)
            {
                _ScreenLocker.SetActive(mode);
            }
        }
        #endregion
    }
}
