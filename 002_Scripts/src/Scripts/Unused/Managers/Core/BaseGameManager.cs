namespace com.mirifen.fw.core {
    /// <summary>
    /// Game specific control parameters
    /// </summary>
    public abstract class BaseGameManager : BaseSerializableObject {
        /// <summary>
        /// Lifecycle hooks that every concrete game manager implements.
        /// </summary>
        public abstract void StartGame();

        public abstract void PauseGame();

        public abstract void StopGame();
    }
}  // end com.mirifen.fw.core
