/*
 * Gives FacebookManager a single shared instance. Instance returns the stored component; if there
 * is none it uses one found in the scene, and failing that it creates a new GameObject carrying
 * it. Awake keeps this object across scene loads when no instance is recorded yet; otherwise it
 * destroys its GameObject immediately.
 */
namespace com.mirifen.fw.core.facebook
{
public class FacebookManager : FacebookManagerBase
{
    private static FacebookManager _instance = null;

    public static FacebookManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = (FacebookManager)FindObjectOfType(typeof(FacebookManager));
                if(_instance == null)
                {
                    _instance = new UnityEngine.GameObject("FacebookManager").AddComponent<FacebookManager>();
                }
            }

            return _instance;
        }
    }

    private void Awake ()
	{
		if (_instance)
		{
			DestroyImmediate (this.gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad (this.gameObject);
		}
	}
}
}
