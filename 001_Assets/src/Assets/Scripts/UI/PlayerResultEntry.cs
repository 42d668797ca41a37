/*
 * Fills one player's row on the results screen. Show takes preformatted strings and three flags,
 * sets the avatar and chip sprites through the shared SpriteLibrary, and writes the texts. It also
 * switches the burned marker, the winner glow and the two-hits rays on or off. Every widget is
 * null-checked, so any of them can be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;

/// <summary>
/// Player result entry.
///
/// Handles the player results data to show
/// at the payout panel
/// </summary>
public class PlayerResultEntry : MonoActorBase
{
    #region PRIVATE_MEMBERS

    [ SerializeField ] 
    private Image _PlayerIcon = null;
    [ SerializeField ] 
    private Image _ChipIcon = null;
    [ SerializeField ] 
    private TextMeshProUGUI _PlayerName;
    [ SerializeField ] 
    private TextMeshProUGUI _EndResult;
    [ SerializeField ] 
    private TextMeshProUGUI _Winnings;
    [ SerializeField ] 
    private TextMeshProUGUI _Score;
    [ SerializeField ] 
    private TextMeshProUGUI _BaseScore;
    [ SerializeField ] 
    private TextMeshProUGUI _HandValue;
    [ SerializeField ] 
    private TextMeshProUGUI _WinnerText;
    [ SerializeField ] 
    private GameObject _Winner = null;
    [ SerializeField ] 
    private GameObject _Burned = null;
    [ SerializeField ] 
    private GameObject _Glow = null;
    [ SerializeField ] 
    private GameObject _TwoHitsRays = null;

    /// <summary>
    /// LinkExternalManagers fills this on first use and the row reuses it afterwards; both sprite
    /// lookups in Show depend on it.
    /// </summary>
    private SpriteLibrary _spriteLibrary = null;

    #endregion // PRIVATE_MEMBERS

    #region PRIVATE_METHODS

    /// <summary>
    /// Looks up the singleton only while the cache is null, so a null result is retried on the next
    /// call.
    /// </summary>
    private void LinkExternalManagers()
    {
        if ( _spriteLibrary == null )
        {
            _spriteLibrary = MonoSingletonBase<SpriteLibrary>.Instance;
        }
    }

    #endregion // PRIVATE_METHODS

    #region PUBLIC_METHODS

    public void Show ( string playerIconKey,
                       string chipIconKey,
                       string playerName, 
                       string endResult, 
                       string winnerTitle,
                       string winnings, 
                       string score, 
                       string baseScore, 
                       string handValue, 
                       bool isWinner, 
                       bool isBurned, 
                       bool isTwoHits )
    {
        // This runs before either sprite lookup, and those lookups have no null check of their
        // own. When either icon image is assigned, the SpriteLibrary instance must therefore
        // exist.
        LinkExternalManagers();

        if ( _PlayerIcon != null )
        {
            _PlayerIcon.sprite = _spriteLibrary.GetSpriteByKey( playerIconKey );
        }
        if ( _ChipIcon != null )
        {
            _ChipIcon.sprite = _spriteLibrary.GetSpriteByKey( chipIconKey );
        }
        if ( _PlayerName != null )
        {
            _PlayerName.text = playerName;
        }
        if ( _EndResult != null )
        {
            // A burned player's end result is blanked. With isBurned true and endResult "WIN", the
            // label shows nothing and the burned marker below is switched on instead.
            _EndResult.text = isBurned == true ? string.Empty : endResult;
        }
        if ( _WinnerText != null )
        {
            _WinnerText.text = winnerTitle;
        }
        if ( _Winnings != null )
        {
            _Winnings.text = winnings;
        }
        if ( _Score != null )
        {
            _Score.text = score;
        }
        if ( _BaseScore != null )
        {
            _BaseScore.text = baseScore;
        }
        if ( _HandValue != null )
        {
            _HandValue.text = handValue;
        }
        // The three flags are independent, so a row can show the burned marker, the glow and the
        // rays together if all three are true.
        if ( _Burned != null )
        {
            _Burned.SetActive( isBurned );
        }
        if ( _Glow != null )
        {
            _Glow.SetActive( isWinner );
        }
        if ( _TwoHitsRays != null )
        {
            _TwoHitsRays.SetActive( isTwoHits );
        }
    }

    #endregion // PUBLIC_METHODS

} // PlayerResultEntry
