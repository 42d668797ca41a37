/*
 * Shows gold pieces by 1-based id, so Show(1) activates the first array element; Hide deactivates
 * every piece.
 */
using UnityEngine;
using JalraNix;

public class GoldStack : JalraNix.MonoActorBase {

	[SerializeField] GameObject[] _Stack;

	public void Show(int stackId = 1)
	{
		if(_Stack.Length > 0 && stackId <= _Stack.Length)
		{
			_Stack[stackId-1].SetActive(true);
		}
	}

	public void Hide()
	{
		foreach (var item in _Stack)
		{
			item.SetActive(false);
		}
	}
}
