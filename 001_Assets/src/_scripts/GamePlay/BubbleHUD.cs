/*
 * Spawns floating HUD effects from an object pool at table positions: chip-change numbers, generic
 * text bubbles, and flying bet chips or tokens. SetAnchors caches the screen positions of named
 * table anchors one frame later. Each bubble method picks one of those cached positions by
 * location, packs it with the text into a JSON parameter object, and passes that to the pool's
 * Spawn under a prefab key. Anchors need to be refreshed before spawning; until then, and for any
 * location without a matching case, the position is Vector3.zero.
 */
#region Namespaces/Using Directives

using System.Collections;

using JalraNix;
using JalraNix.UI;

using UnityEngine;
using UnityEngine.Events;

#endregion

public class BubbleHUD : MonoActorBase
{
    #region Enums

    /// <summary>
    /// Chip bubbles use P1, P2, P3, HITTERS and KILLERS; text bubbles use P1HAND, P2DROP and
    /// P3DROP; bet chips start at P1 to P3 and end at HITTERS or KILLERS.
    /// </summary>
    public enum BubbleLocations
    {
        P1,
        P2,
        P3,
        HITTERS,
        KILLERS,
        P1HAND,
        P2DROP,
        P3DROP,
    }

    public enum BubbleTextTypes
    {
        POSITIVE_CHIPS,
        NEGATIVE_CHIPS,
        GENERIC_TEXT,
    }

    #endregion

    #region Inspector Variables

    [SerializeField] private TableController _tableController = null;

    #endregion

    #region Members

    /// <summary>
    /// Fetched lazily from the singleton on the first spawn.
    /// </summary>
    private ObjectPoolManager _objectPoolManager;

    private Vector3 _p1ChipsAnchor;
    private Vector3 _p2ChipsAnchor;
    private Vector3 _p3ChipsAnchor;
    private Vector3 _p1ChipsValueAnchor;
    private Vector3 _p2ChipsValueAnchor;
    private Vector3 _p3ChipsValueAnchor;
    private Vector3 _p1HandAnchor;
    private Vector3 _p2DropAnchor;
    private Vector3 _p3DropAnchor;
    private Vector3 _hittersAnchor;
    private Vector3 _hittersValueAnchor;
    private Vector3 _killersAnchor;
    private Vector3 _killersValueAnchor;

    #endregion

    #region Utilities

    void LinkExternalManagers()
    {
        if (_objectPoolManager == null)
        {
            _objectPoolManager = ObjectPoolManager.Instance;
        }
    }

    public void SetAnchors()
    {
        StartCoroutine("RefreshAnchors");
    }

    IEnumerator RefreshAnchors()
    {
        // Yields one frame first, so positions are read on the frame after SetAnchors is called.
        yield return null;

        var screenPos = _tableController.GetAnchorAsScreenPos("P1_CHIP");
        // Each position is rounded up to whole pixels with z left at 0, e.g. (120.3, 45.0) becomes
        // (121, 45, 0).
        _p1ChipsAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P1_CHIP_VALUE");
        _p1ChipsValueAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P3_CHIP");
        _p3ChipsAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P3_CHIP_VALUE");
        _p3ChipsValueAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P2_CHIP");
        _p2ChipsAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P2_CHIP_VALUE");
        _p2ChipsValueAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P1_HAND");
        _p1HandAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P2_DROP");
        _p2DropAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("P3_DROP");
        _p3DropAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("HITTER_POT");
        _hittersAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        // The value anchor of each pot takes the same position as the pot anchor itself.
        _hittersValueAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        screenPos = _tableController.GetAnchorAsScreenPos("KILLER_POT");
        _killersAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));

        _killersValueAnchor = new Vector3(Mathf.Ceil(screenPos.x), Mathf.Ceil(screenPos.y));
    }

    public void BubbleChips(float deltaChips, BubbleLocations bubbleLocation)
    {
        // Only a strictly positive change counts as positive, so a change of zero gets the "-"
        // prefix and the negative style.
        var isPositive = deltaChips > 0.0f ? true : false;
        var bubbleWorldPos = Vector3.zero;

        switch (bubbleLocation)
        {
            case BubbleLocations.P1:
                bubbleWorldPos = _p1ChipsValueAnchor;
                break;
            case BubbleLocations.P2:
                bubbleWorldPos = _p2ChipsValueAnchor;
                break;
            case BubbleLocations.P3:
                bubbleWorldPos = _p3ChipsValueAnchor;
                break;
            case BubbleLocations.HITTERS:
                bubbleWorldPos = _hittersValueAnchor;
                break;
            case BubbleLocations.KILLERS:
                bubbleWorldPos = _killersValueAnchor;
                break;
        }

        // Example: deltaChips -1500 gives text 1,500 (separator per current culture), prefix "-"
        // and the NEGATIVE_CHIPS pool key.
        var bubbleParams = new BubbleText.BubbleTextParams()
        {
            TextMessage = Mathf.Abs(deltaChips).ToString("N0"),
            TextPrefix = isPositive ? "+" : "-",
            BubblePos = bubbleWorldPos
        };
        // Parameters reach the pool as a JSON string; the spawn position argument stays zero and
        // the real position travels inside it as BubblePos.
        SpawnBubbleText(isPositive ? BubbleTextTypes.POSITIVE_CHIPS : BubbleTextTypes.NEGATIVE_CHIPS, 
                        JsonUtility.ToJson(bubbleParams));
    } 

    public void BubbleText(string textMessage, BubbleLocations bubbleLocation)
    {
        var bubbleWorldPos = Vector3.zero;

        // Only the hand and drop locations map here; any other location leaves the bubble at
        // Vector3.zero.
        switch (bubbleLocation)
        {
            case BubbleLocations.P1HAND:
                bubbleWorldPos = _p1HandAnchor;
                break;
            case BubbleLocations.P2DROP:
                bubbleWorldPos = _p2DropAnchor;
                break;
            case BubbleLocations.P3DROP:
                bubbleWorldPos = _p3DropAnchor;
                break;
        }

        var bubbleParams = new BubbleText.BubbleTextParams() 
        { 
            TextMessage = textMessage, 
            TextPrefix = string.Empty, 
            BubblePos = bubbleWorldPos 
        };
        SpawnBubbleText(BubbleTextTypes.GENERIC_TEXT, JsonUtility.ToJson(bubbleParams));
    }

    void SpawnBubbleText(BubbleTextTypes bubbleTextType, string serializedParams)
    {
        LinkExternalManagers();

        switch (bubbleTextType)
        {
            case BubbleTextTypes.GENERIC_TEXT:

                _objectPoolManager.Spawn("GENERIC", Vector3.zero, serializedParams);
                break;

            case BubbleTextTypes.NEGATIVE_CHIPS:

                _objectPoolManager.Spawn("NEGATIVE_CHIPS", Vector3.zero, serializedParams);
                break;

            // The default case covers POSITIVE_CHIPS.
            default:

                _objectPoolManager.Spawn("POSITIVE_CHIPS", Vector3.zero, serializedParams);
                break;
        }
    }

    public void SpawnBetChips(BubbleLocations playerLocation, BubbleLocations potLocation, bool isTournament)
    {
        var betChipsParams = new BetChips.BetChipsParams();
        var playerAnchor = Vector3.zero;

        LinkExternalManagers();

        // Only P1 to P3 map to a start position; any other location starts the chips at
        // Vector3.zero.
        switch (playerLocation)
        {
            case BubbleLocations.P1:
                playerAnchor = _p1ChipsAnchor;
                break;
            case BubbleLocations.P2:
                playerAnchor = _p2ChipsAnchor;
                break;
            case BubbleLocations.P3:
                playerAnchor = _p3ChipsAnchor;
                break;
        }

        betChipsParams.StartPos = playerAnchor;
        // Any pot location other than HITTERS, including a player location, sends the chips to the
        // killers pot.
        betChipsParams.EndPos = potLocation == BubbleLocations.HITTERS ? _hittersAnchor : _killersAnchor;

        // isTournament selects the BET_TOKENS pool key instead of BET_CHIPS.
        _objectPoolManager.Spawn(isTournament ? "BET_TOKENS" : "BET_CHIPS", Vector3.zero, JsonUtility.ToJson(betChipsParams));
    }

    #endregion
}
