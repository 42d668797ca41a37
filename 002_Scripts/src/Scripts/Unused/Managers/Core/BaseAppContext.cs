using UnityEngine;

namespace com.mirifen.fw.core {
    /// <summary>
    /// Application specific control parameters
    /// </summary>
    public abstract class BaseAppContext : BaseSerializableObject {
        // Scenes
        public int _appInitSceneId;

        /// <summary>
        /// Scene ids: the init scene defaults to 0 and the main scene to 1.
        /// </summary>
        public int _appMainSceneId = 1;

        // Version control
        public string _appVersion = "v0.1.0";

        // Localization
        public bool _useLocalization;

        // Panel management
        public BaseDialogPanelManager _dialogPanelManager;

        // Local
        protected int _gameState { get; set; }

        protected int _gameResult { get; set; }

        /// <summary>
        /// Subclasses implement these hooks. Nothing in this class calls them.
        /// </summary>
        protected abstract void DetectGameManager();

        protected abstract void InitDataManagers();

        // Server connection
        public BaseServerManager _serverManager;
    }
}  // end com.mirifen.fw.core
