using UnityEngine.Events;

namespace com.mirifen.fw.core.events
{
	/// <summary>
	/// Serializable IntegerUnityEvent class
	/// </summary>
    [System.Serializable]
    public class IntegerUnityEvent : UnityEvent<int>
    {

    }
}
