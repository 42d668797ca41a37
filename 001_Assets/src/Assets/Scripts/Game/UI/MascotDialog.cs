/*
 * Fills in and shows a dialog with a subject line, body text and, when a key is given, an icon
 * looked up in the sprite library; Hide only deactivates the object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using JalraNix;

/// <summary>
/// Mascot Dialog Handler
/// </summary>

public class MascotDialog : MonoActorBase
{
    [SerializeField] private TextMeshProUGUI _Subject;
    [SerializeField] private TextMeshProUGUI _Content;
    [SerializeField] private Image _Icon;

    private SpriteLibrary _spriteLibrary;
    private UnityEvent _onAcknowledge = new UnityEvent();

    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }
    }

    public void Show(string subject, string content, string iconKey = "", UnityAction onAcknowledge = null)
    {
        LinkExternalManagers();

        gameObject.SetActive(true);

        _Subject.text = subject;
        _Content.text = content;

        // An empty or null key leaves whatever sprite the icon showed before.
        if (!string.IsNullOrEmpty(iconKey))
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(iconKey);
        }

        // Clearing first means the stored callback is only the one passed to this call, and none
        // when null is passed.
        _onAcknowledge.RemoveAllListeners();
        if (null != onAcknowledge)
        {
            _onAcknowledge.AddListener(onAcknowledge);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
