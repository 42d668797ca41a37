/*
 * Writes the inbox count as text and shows its badge only for counts above zero.
 */
#region Namespaces/Using Directives

using JalraNix;

using TMPEx = TMPro.TextMeshProUGUI;

using UnityEngine;

#endregion

public class InboxCounter : MonoActorBase
{
    #region Inspector Variables

    [SerializeField] private GameObject _Badge = null;
    [SerializeField] private TMPEx _Counter = null;

    #endregion

    #region Class Methods

    public void UpdateCounter(int counter)
    {
        TraceLog("UpdateCounter: " + counter);

        _Counter.text = counter.ToString();
        // A count of 0 still writes "0" to the text but hides the badge, as a negative count does.
        _Badge.SetActive(counter > 0);
    }

    #endregion
}
