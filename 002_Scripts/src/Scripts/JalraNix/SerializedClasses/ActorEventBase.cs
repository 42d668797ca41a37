namespace JalraNix
{
    /// <summary>
    /// Use this class as a base container object to unpouch custom events raised by 
    /// MonoActorTypes.
    /// </summary>
    [System.Serializable]
    public abstract class ActorEventBase
    {
        public string Command;
        public string Data;

        /// <summary>
        /// Both fields start empty, never null; Reset returns them to that state.
        /// </summary>
        public ActorEventBase()
        {
            Reset();
        }

        public void Reset()
        {
            Command = string.Empty;
            Data = string.Empty;
        }
    }
}
