/*
 * On Awake, sets the sorting layer of a Canvas on the same object to the inspector-chosen name,
 * "UI" by default. If there is no Canvas, it does nothing.
 */
using UnityEngine;

namespace JalraNix.UI
{
    public class DropdownListFixer : MonoBehaviour
    {
        [SerializeField]
        private string _SortingLayer = "UI";

        // Use this for initialization
        void Awake()
        {
            Canvas canvasForDropdown = GetComponent<Canvas>();
            if (canvasForDropdown != null)
            {
                canvasForDropdown.sortingLayerName = _SortingLayer;
            }
        }
    }
}
