/*
 * Fills one player's row on the payout panel. Show is the only entry point: it copies preformatted
 * strings into the row's value and score labels, picks the avatar sprite from the shared
 * SpriteLibrary by key, and turns the winner glow on or off. Nothing is computed here, so each
 * label shows exactly the string passed in. Every widget is guarded by a null check, so a prefab
 * may leave any of them unassigned and the matching argument is then ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;

/// <summary>
/// Player payout entry.
///
/// Handles the player results data to show
/// at the payout panel
/// </summary>
public class PlayerPayoutEntry : MonoActorBase
{
    #region PRIVATE_MEMBERS

    /// <summary>
    /// Widget references are set in the inspector; any of them may stay null, and Show then skips
    /// that widget.
    /// </summary>
    [ SerializeField ] 
    private Image _PlayerIcon = null;
    [ SerializeField ] 
    private TextMeshProUGUI _PlayerName;
    [ SerializeField ] 
    private TextMeshProUGUI _WinnerText;
    [ SerializeField ] 
    private GameObject _Winner = null;
    [ SerializeField ] 
    private GameObject _Glow = null;
    /// <summary>
    /// The labels come in value/score pairs per category, and each pair is fed by the matching pair
    /// of Show arguments.
    /// </summary>
    [ SerializeField ] 
    private TextMeshProUGUI _NormalValue;
    [ SerializeField ] 
    private TextMeshProUGUI _NormalScore;
    [ SerializeField ] 
    private TextMeshProUGUI _TongitsValue;
    [ SerializeField ] 
    private TextMeshProUGUI _TongitsScore;
    [ SerializeField ] 
    private TextMeshProUGUI _SecretsValue;
    [ SerializeField ] 
    private TextMeshProUGUI _SecretsScore;
    [ SerializeField ] 
    private TextMeshProUGUI _BonusValue;
    [ SerializeField ] 
    private TextMeshProUGUI _BonusScore;
    [ SerializeField ] 
    private TextMeshProUGUI _BurnedValue;
    [ SerializeField ] 
    private TextMeshProUGUI _BurnedScore;
    [ SerializeField ] 
    private TextMeshProUGUI _FightValue;
    [ SerializeField ] 
    private TextMeshProUGUI _FightScore;
    [ SerializeField ] 
    private TextMeshProUGUI _DeltaValue;
    [ SerializeField ] 
    private TextMeshProUGUI _DeltaScore;

    /// <summary>
    /// LinkExternalManagers looks this up on the first Show and the row reuses it afterwards.
    /// </summary>
    private SpriteLibrary _spriteLibrary = null;

    #endregion // PRIVATE_MEMBERS

    #region PRIVATE_METHODS

    /// <summary>
    /// Fetches the SpriteLibrary singleton only while the cache is null, so a null result is
    /// retried on the next call.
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
                       string playerName,
                       string winnerTitle,
                       bool isWinner, 
                       string normalValue,
                       string normalScore,
                       string tongitsValue,
                       string tongitsScore,
                       string secretsValue,
                       string secretsScore,
                       string bonusValue,
                       string bonusScore,
                       string burnedValue,
                       string burnedScore,
                       string fightValue,
                       string fightScore,
                       string deltaValue,
                       string deltaScore )
    {
        // This must run before the icon lookup, which calls into _spriteLibrary without a null
        // check of its own. When _PlayerIcon is assigned, the SpriteLibrary instance must
        // therefore exist by the time Show runs.
        LinkExternalManagers();
        
        // Unity's overloaded null comparison also treats a destroyed component as null, so a
        // widget destroyed at runtime is skipped as well.
        if ( _PlayerIcon != null )
        {
            _PlayerIcon.sprite = _spriteLibrary.GetSpriteByKey( playerIconKey );
        }
        if ( _PlayerName != null )
        {
            _PlayerName.text = playerName;
        }
        if ( _WinnerText != null )
        {
            _WinnerText.text = winnerTitle;
        }
        // Only the glow depends on isWinner. winnerTitle is written regardless, so whether
        // non-winners show a title depends on the string passed in.
        if ( _Glow != null )
        {
            _Glow.SetActive( isWinner );
        }
        // Every assigned label is overwritten on each call, so a row reused for another player
        // keeps no numbers from the previous one.
        if ( _NormalValue != null )
        {
            _NormalValue.text = normalValue;
        }
        if ( _NormalScore != null )
        {
            _NormalScore.text = normalScore;
        }
        if ( _TongitsValue != null )
        {
            _TongitsValue.text = tongitsValue;
        }
        if ( _TongitsScore != null )
        {
            _TongitsScore.text = tongitsScore;
        }
        if ( _SecretsValue != null )
        {
            _SecretsValue.text = secretsValue;
        }
        if ( _SecretsScore != null )
        {
            _SecretsScore.text = secretsScore;
        }
        if ( _BonusValue != null )
        {
            _BonusValue.text = bonusValue;
        }
        if ( _BonusScore != null )
        {
            _BonusScore.text = bonusScore;
        }
        if ( _BurnedValue != null )
        {
            _BurnedValue.text = burnedValue;
        }
        if ( _BurnedScore != null )
        {
            _BurnedScore.text = burnedScore;
        }
        if ( _FightValue != null )
        {
            _FightValue.text = fightValue;
        }
        if ( _FightScore != null )
        {
            _FightScore.text = fightScore;
        }
        if ( _DeltaValue != null )
        {
            _DeltaValue.text = deltaValue;
        }
        if ( _DeltaScore != null )
        {
            _DeltaScore.text = deltaScore;
        }
    }

    #endregion // PUBLIC_METHODS

} // PlayerPayoutEntry
