/*
 * A concrete subclass, which Unity needs in order to serialize a generic UnityEvent and show it in
 * the Inspector.
 */
using UnityEngine.Events;

namespace com.mirifen.fw.core.facebook
{
	public class FacebookResponseEvent : UnityEvent<FacebookResponseData> {}
}
