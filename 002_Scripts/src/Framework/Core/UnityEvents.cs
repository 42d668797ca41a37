/*
 * Non-generic UnityEvent subclasses that carry an int or a string argument.
 */
using UnityEngine.Events;

namespace JalraNix
{
    public class IntegerUnityEvent : UnityEvent<int>
    {
    }

    public class StringUnityEvent : UnityEvent<string>
    {
    }
}
