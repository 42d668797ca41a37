using UnityEngine.Events;

namespace JalraNix
{
    /// <summary>
    /// A component of a PoolableObject that is told when its pooled object is restarted, executes a command, or shuts down
    /// </summary>
    public interface IPoolable
    {
        void Restart(string serializedParams, UnityAction<string, string> onAction);
        void Execute(string cmd, string serializedParams);
        void Shutdown(string serializedParams);
    }
}
