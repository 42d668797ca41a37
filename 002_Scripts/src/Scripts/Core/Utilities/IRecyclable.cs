namespace com.mirifen.fw.core {

    /// <summary>
    /// A component of a pooled object that RecyclableObject restarts and shuts down with it.
    /// </summary>
    public interface IRecyclable {
        void Restart();
        void Shutdown();
    }

}
