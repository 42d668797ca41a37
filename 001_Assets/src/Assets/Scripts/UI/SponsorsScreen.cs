/*
 * Shows a simple panel with a caller-supplied title and message, and hides it again on request.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

using JalraNix;


/// <summary>
/// SponsorsScreen Override class.
/// 
/// GAME CODE: TWUI
/// </summary>
public class SponsorsScreen : MonoActorBase
{
    [SerializeField]
    private TextMeshProUGUI _Title;
    [SerializeField]
    private TextMeshProUGUI _Message;
    

    public void Show(string title, string message)
    {
        _Title.text = title;
        _Message.text = message;

        // Text is set before activation, so the panel first appears with the new content.
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
