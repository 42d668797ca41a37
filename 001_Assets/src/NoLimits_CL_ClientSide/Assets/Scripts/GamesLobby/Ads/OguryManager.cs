// Stands in for the Ogury SDK as well as wrapping it: no SDK is linked; the game only initializes it.
using UnityEngine;
using JalraNix;

public class OguryManager : MonoSingletonBase<OguryManager>
{
    #region MonoSingletonBase Implementations

    protected override void InitSingleton()
    {
    }

    public override void LinkExternalManagers()
    {
    }

    #endregion

    #region Public Methods

    public void InitAds()
    {
        TraceLog("Ads initialized");
    }

    #endregion
}
