/*
 * Abstract MonoActorBase contract for components that take string commands, expose and accept
 * their state as serialized strings, and provide an InitParams hook.
 */
namespace JalraNix
{
    public abstract class MonoSerializableBase : MonoActorBase
    {
        #region Framework Methods
        protected abstract void InitParams();
        public abstract void ExecuteCmd(string cmd, string serializedData = "");
        public abstract void SetData(string serializedData);
        public abstract string GetData();
        #endregion
    }
}
