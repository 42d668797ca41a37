/*
 * Base class for the app-wide singleton. Derived frameworks supply their own init, start, exit and
 * authentication steps. The first instance to wake takes the static slot, survives scene changes
 * and runs InitApp at once; StartApp runs 0.2 seconds after Start. Instance finds or creates the
 * object on demand, so callers can reach it before any scene holds one. Scene changes run in
 * coroutines that wait briefly, load by build index asynchronously, and then free unused assets.
 */
using System;
using UnityEngine; 
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;

namespace JalraNix
{
    /// <summary>
    /// Main manager for the app/game
    /// Singleton
    /// </summary>
    public abstract class AppFrameworkBase <T> : MonoActorBase where T : AppFrameworkBase <T>, new()
    {
        //-----------------------------------------------------------------

        #region Serialized Vars
           
        [SerializeField]
        protected string _ProtocolVersion = "1.0.0"; 
        
        [SerializeField]
        protected bool _IsProduction = true;
 
        [SerializeField]
        protected string _OverrideAppVersion =  "v1.0.0";

        [SerializeField]
        protected string _OverrideProfile = string.Empty;

        [SerializeField]
        protected string _OverrideDeviceId = string.Empty;

        #endregion

        //-----------------------------------------------------------------

        #region Protected Members

        public bool IsMultiplayer {get;set;}
        public bool IsForcedOffline {get;set;}

        
        /// <summary>
        /// Protected so derived classes can set it. LoadMainScene resets it to false, and IsOnline
        /// reads it.
        /// </summary>
        protected bool _isOnline;

        /// <summary>
        /// Static for each closed generic type, so each derived framework T keeps its own instance.
        /// </summary>
        private static T _instance;
        #endregion
       
        //-----------------------------------------------------------------
   
        #region My Members

        /// <summary>
        /// Call to initialize all services, singletons, and dependencies
        /// </summary>
        protected abstract void InitApp();


        /// <summary>
        /// Call to finalize initialization of app data, after all dependencies are initiated
        /// </summary>
        protected abstract void StartApp();


        /// <summary>
        /// Call to finalize major events at exit
        /// </summary> 
        protected abstract void ExitApp();


        /// <summary>
        /// Link all external managers to be utilized 
        /// </summary>
        protected abstract void LinkExternalManagers();

        /// <summary>
        /// Request for the current Canvas camera
        /// </summary> 
        protected abstract void SetCanvasCamera();


        /// <summary>
        /// Load all game data
        /// </summary>
        protected abstract void LoadAppData();

        
        /// <summary>
        /// set the main Controller for the game
        /// </summary>
        public abstract void SetGameManager(GameManagerBase gameManager);

        /// <summary>
        /// Authenticate Player if already recorded in the database
        /// </summary>
        public abstract void AuthenticateUser();
         
        
        /// <summary>
        /// Bypass outgoing requests for User authentication
        /// </summary>
        public abstract void BypassAuthentication(); 


        public abstract void DownloadNewVersion();

        #endregion 

        //-----------------------------------------------------------------

        #region MonoBehaviour Implementations

        protected AppFrameworkBase()
        {
        }

        private void Awake()
        {
            //singleton initialization
            if (_instance && _instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                _instance = (T)this;
                // Keeps the framework alive across scene loads, so its state and its running
                // coroutines outlive the scene that created it.
                DontDestroyOnLoad(gameObject);
            }

            TraceLog("Framework Scene Initialized!");
            InitApp();
        } 

        private void Start()
        {
            TraceLog("Framework Scene Started!"); 

            // Invoke looks the method up by name and calls it after 0.2 seconds, so StartApp runs
            // in a later frame than InitApp. Renaming StartApp breaks this call without a compile
            // error.
            Invoke("StartApp", 0.2f);
        }
         
        #endregion

        //-----------------------------------------------------------------

        #region Public Methods
           
        public static T Instance
        {
            get
            {
                // Unity's == null is also true for a destroyed object. In that case the getter
                // searches the loaded scenes and, if no T is found, creates a GameObject named
                // after T. AddComponent runs Awake at once, and Awake stores the new component
                // before this assignment stores it again.
                if (_instance == null)
                {   
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                } 

                return _instance;
            }
        } 

        //active scene
        protected Scene GetActiveScene()
        {
            return SceneManager.GetActiveScene();
        }
        
        protected int GetActiveSceneId()
        {
            return GetActiveScene().buildIndex;
        }

        protected void LoadMainScene()
        {
            _isOnline = false;
            LoadSceneIndex(1, true);
        }
        
        protected void LoadSceneIndex(int buildIndex, bool asyncLoad = true)
        {
            StartCoroutine(CoLoadScene(buildIndex, asyncLoad));
        }
        
        //asynchronous
        IEnumerator CoUnloadCurrentScene(int buildIndex, bool asyncLoad = true)
        {
            yield return null;

            // The scene with build index 0 is never unloaded here. Any other active scene is
            // unloaded first, and then the requested load starts as a new coroutine.
            if (GetActiveSceneId() != 0)
            {
                AsyncOperation async = SceneManager.UnloadSceneAsync(GetActiveScene());
                
                while (!async.isDone)
                {
                    // Yield control until the async operation completes
                    yield return null;
                }
            }
             
            StartCoroutine(CoLoadScene(buildIndex, asyncLoad));
        }
        
        IEnumerator CoLoadScene(int sceneBuildIndex, bool asyncLoad)
        {
            //wait briefly before loading
            yield return new WaitForSeconds(0.1f); 

            // LoadSceneAsync uses single mode and replaces the loaded scenes; this object survives
            // only through DontDestroyOnLoad. Checking isDone each frame holds UnloadUnusedAssets
            // back until the new scene is in.
            AsyncOperation async = SceneManager.LoadSceneAsync(sceneBuildIndex);
            while (!async.isDone)
            {
                // Yield control until the async operation completes
                yield return null;
            }	

            Resources.UnloadUnusedAssets();
        } 
        

        public bool IsOnline()
        {
            return _isOnline;
        }
        
        public string GetAppVersion()
        {
            return  _OverrideAppVersion;
        }

        public string GetProtocolVersion()
        { 
            return _ProtocolVersion;
        }
    
        public void OpenExternalLink(string targetUrl)
        {
            // Opens the URL only when the text contains "http" anywhere, which also covers
            // "https". Any other text is ignored without a message.
            if (targetUrl.IndexOf("http") != -1)
            {
                Application.OpenURL(targetUrl);
            }
        }



        #endregion
    }
}
