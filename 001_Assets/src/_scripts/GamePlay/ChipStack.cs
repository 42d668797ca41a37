/*
 * Shows or hides chip stack objects: Show turns on one stack by 1-based id and leaves the others
 * as they are, while Hide turns all of them off.
 */
#region Namespaces/Using Directives

using JalraNix;
using UnityEngine;

#endregion

public class ChipStack : MonoActorBase
{
    #region Inspector Variables

    [SerializeField] private GameObject[] _Stack;

    #endregion

    #region Class Methods

    public void Show(int stackId = 1)
    {
        // Ids above the array length are ignored.
        if (_Stack.Length > 0
        && stackId <= _Stack.Length)
        {
            _Stack[stackId - 1].SetActive(true);
        }
    }

    public void Hide()
    {
        foreach (var stack in _Stack)
        {
            stack.SetActive(false);
        }
    }

    #endregion
}
