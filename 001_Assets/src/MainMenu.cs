/*
 * Empty MonoBehaviour whose Start and Update methods do nothing.
 */
#region Namespaces
using UnityEngine;
#endregion

public class MainMenu : MonoBehaviour
{
    #region Initialization Methods
    void Start()
    {
    }
    #endregion

    #region MonoBehaviour Methods
    void Update()
    {
    }
    #endregion
}
