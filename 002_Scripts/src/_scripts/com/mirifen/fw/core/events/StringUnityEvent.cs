using UnityEngine.Events;


namespace com.mirifen.fw.core.events
{
	/// <summary>
	/// Serializable StringUnityEvent class
	/// </summary>
    [System.Serializable]
    public class StringUnityEvent : UnityEvent<string>
    {

    }
}
