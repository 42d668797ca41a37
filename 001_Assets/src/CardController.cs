/*
 * Drives every card on a three-player table: it lays out the hands, the meld areas, the deck and
 * the dump pile, animates deals and moves, and turns touches on player one's cards into selection,
 * dragging and regrouping. A public move call is checked by IsValidCardAction and then changes
 * each Card's area, group, order and skips fields. It then starts coroutines that end in
 * OnCardActionComplete, which reports through the single listener from SetCardActionListener.
 * Every position comes from anchors that SetAnchors computes in Start. _isActionOngoing blocks a
 * new move until the previous one reports completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Entities;
using JalraNix.Utilities;

public class CardController : MonoActorBase
{
    #region VARIABLES
    /// <summary>
    /// Source of the panel rects that SetAnchors reads, and the target of the hands-value and
    /// deck-count display updates.
    /// </summary>
    [SerializeField]
    private TableController _TableController;

    /// <summary>
    /// Overlay that ViewDumpPile shows and CloseDumpPile hides. _ViewDumpPile is the rect inside it
    /// whose centre and width give _viewDumpAnchor.
    /// </summary>
    [SerializeField]
    private GameObject _ViewDump;
    [SerializeField]
    private RectTransform _ViewDumpPile;

    /// <summary>
    /// Every card in the game. A card's position in this array is its index everywhere else:
    /// InitCardPile sets _Value to index + 1, and lookups convert back with _Value - 1. Element 0
    /// also serves as the template for size and tween duration.
    /// </summary>
    [SerializeField]
    private Card[] _CardPile;
    /// <summary>
    /// Small is used for opponents' hands, medium for meld areas and for a spectator's view of
    /// player one, and large for player one's own hand, the deck and the dump pile.
    /// </summary>
    [SerializeField]
    private Vector3 _CardScaleSmall = new Vector3(0.6f, 0.6f, 0.6f);
    [SerializeField]
    private Vector3 _CardScaleMedium = new Vector3(0.75f, 0.75f, 0.75f);
    [SerializeField]
    private Vector3 _CardScaleLarge = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// _CardMargin pads the hand anchors. _CardSpacing is the unscaled horizontal step between
    /// overlapping cards; it is multiplied by the card scale wherever a row is laid out, e.g.
    /// ceil(25 * 0.6) = 15 for small cards.
    /// </summary>
    [SerializeField]
    private float _CardMargin = 5f;
    [SerializeField]
    private float _CardSpacing = 25f;

    /// <summary>
    /// Created once by SetCardActionListener. Every completion and notification path invokes it
    /// without a null check, so a listener must be set before any card action runs.
    /// </summary>
    private CardControllerEvent _onCardAction;
    /// <summary>
    /// One shared instance is reused for every event. Each sender overwrites Action and, where it
    /// sets it, Data. A completion event therefore carries whatever Data the previous event wrote,
    /// and a listener that keeps the object sees later changes.
    /// </summary>
    private ResponseData _responseData = new ResponseData();

    /// <summary>
    /// DEALING and CANCEL_DEAL steer the DealCards coroutine. OnCardActionComplete and DealCancel
    /// put the state back to IDLE.
    /// </summary>
    private ActionStates _actionState = ActionStates.IDLE;
    /// <summary>
    /// Cached per-card state, aligned by index with _CardPile. GetCardPileState refreshes this same
    /// list and returns it.
    /// </summary>
    private List<CardState> _cardPileState;

    /// <summary>
    /// Layout rectangles filled by SetAnchors from the panel rects. For rows, Top and Bottom are
    /// the y of the two lines and Left/Right the x range for cards. For the piles, Left equals
    /// Right, so the anchor is a single point.
    /// </summary>
    private Bounds2D _p1HandAnchor = new Bounds2D();
    private Bounds2D _p2HandAnchor = new Bounds2D();
    private Bounds2D _p3HandAnchor = new Bounds2D();
    private Bounds2D _p1DropAnchor = new Bounds2D();
    private Bounds2D _p2DropAnchor = new Bounds2D();
    private Bounds2D _p3DropAnchor = new Bounds2D();
    private Bounds2D _deckAnchor = new Bounds2D();
    private Bounds2D _dumpAnchor = new Bounds2D();
    private Bounds2D _butawAnchor = new Bounds2D();
    private Bounds2D _viewDumpAnchor = new Bounds2D();
    /// <summary>
    /// ShowCardPile parks hidden cards and view-dump cards at _topAnchor. Shown cards are stacked
    /// at _centerAnchor, which stays at zero, before being laid out.
    /// </summary>
    private Vector3 _topAnchor = Vector3.zero;
    private Vector3 _centerAnchor = Vector3.zero;
    
    /// <summary>
    /// Overwritten in SetAnchors from the template card's rect. The half size is rounded up, so a
    /// 90 x 123 card gives 45 x 62.
    /// </summary>
    private Vector2 _cardSize = new Vector2(90, 123);
    private Vector2 _cardSizeHalf = new Vector2(90, 123);
    /// <summary>
    /// Insets of player one's hand: x is added on the left and y is taken off the right. The
    /// vertical offset raises the bottom (butaw) line.
    /// </summary>
    private Vector2 _p1HandOffsetH = new Vector2(127, 133);
    private Vector2 _p1HandOffsetV = new Vector2(0, 77);
    /// <summary>
    /// Widens the step between butaw cards and between player one's dealt cards: ceil(25 * 1.75) =
    /// 44 for large cards.
    /// </summary>
    private float _p1ButawSpacingFactor = 1.75f;
    /// <summary>
    /// Deal cursor: the round number in DealCards, with one card dealt to each hand per round.
    /// </summary>
    private int _dealPtr;
    private float _p1DealSpacing;
    private float _dealSpacing;

    /// <summary>
    /// Refreshed from the template card in ShowCardPile. It is the wait between moving a card and
    /// the next animation step.
    /// </summary>
    private float _cardTweenDuration = 0.5f;
    /// <summary>
    /// x..y is the range of the extra random pause after an opponent's meld animation. y is also
    /// how long a moved player-one card stays touch-locked.
    /// </summary>
    private Vector2 _cardActionCompleteDelay = new Vector2(0.6f, 0.9f);
    /// <summary>
    /// Per-deal snapshots of which cards go where, plus running target positions that DealCards
    /// advances by one spacing step each round.
    /// </summary>
    private List<int> _p1DealIndeces = new List<int>();
    private List<int> _p2DealIndeces = new List<int>();
    private List<int> _p3DealIndeces = new List<int>();
    private List<int> _deckDealIndeces = new List<int>();
    private Vector3 _p1DealPos = Vector3.zero;
    private Vector3 _p2DealPos = Vector3.zero;
    private Vector3 _p3DealPos = Vector3.zero;
    private Vector3 _deckDealPos = Vector3.zero;
    private Vector3 _p1DealScale = Vector3.zero;

    /// <summary>
    /// -1 means none. _selectedIdx is the card whose glow marks the selection (a group id, or a
    /// butaw's own index). _draggedIdx is the card index or group id being dragged, and _hitGroupId
    /// is the group under the drag.
    /// </summary>
    private int _selectedIdx = -1;
    private int _draggedIdx = -1;
    private int _hitGroupId = -1;
    /// <summary>
    /// Card indices of the group being dragged, cached when the drag switches to that group. It is
    /// empty when a single butaw is dragged or no drag is in progress.
    /// </summary>
    private List<int> _draggedIndeces = new List<int>();

    /// <summary>
    /// When true, player one is laid out like an opponent (IsNormalPlayer is false) and every touch
    /// gesture is ignored.
    /// </summary>
    private bool _isSpectator = false;
    /// <summary>
    /// Set by each accepted move and cleared in OnCardActionComplete. While it is set, further
    /// Pick, Dump, Drop, Sapaw and Chow calls are validated but move nothing.
    /// </summary>
    private bool _isActionOngoing = false;
    private SoundClipManager _soundClipManager;
    private ParticleFxManager _particleFxManager;
    #endregion

    /// <summary>
    /// IDLE and the two deal states are the controller's own states. The TONGITS values are only
    /// returned by GetTongitsState.
    /// </summary>
    public enum ActionStates
    {
        IDLE,
        DEALING,
        CANCEL_DEAL,
        TONGITS_NORMAL,
        TONGITS_JOKER,
        TONGITS_MANDATORY
    }
    /// <summary>
    /// Event kinds sent to the listener in ResponseData.Action. OnCardActionComplete sends the
    /// *_COMPLETE values once a move's animation and delays are finished.
    /// </summary>
    public enum Actions
    {
        INIT,
        CARD_SELECTED,
        DEAL_COMPLETE,
        REVEAL_COMPLETE,
        PICK_COMPLETE,
        DUMP_COMPLETE,
        DROP_COMPLETE,
        CHOW_COMPLETE,
        SAPAW_COMPLETE,
        TONGITS_DETECTED,
        HIDE_DUMP_PILE,
        UPDATE_THV
    }

    /// <summary>
    /// Payload of every listener call. Data, inherited from ActorEventBase, is written as text: a
    /// card index, a hands value or empty.
    /// </summary>
    [Serializable]
    public class ResponseData : ActorEventBase
    {
        public Actions Action = Actions.INIT;
        public ResponseData()
        {
        }
    }
    /// <summary>
    /// Concrete subclass, so that a UnityEvent taking a ResponseData argument can be instantiated.
    /// </summary>
    private class CardControllerEvent : UnityEvent<ResponseData>
    {
        public CardControllerEvent()
        {
        }
    }

    #region INIT
    /// <summary>
    /// Fetches the sound and particle singletons once. It runs from Awake, so they exist before
    /// Start and before any sound is played.
    /// </summary>
    private void LinkExternalManagers()
    {
        if (_soundClipManager == null)
        {
            _soundClipManager = SoundClipManager.Instance;
        }
        if (_particleFxManager == null)
        {
            _particleFxManager = ParticleFxManager.Instance;
        }
    }

    private void Awake()
    {
        LinkExternalManagers();
    }

    /// <summary>
    /// Order matters: InitCardPile ends in ShowCardPile, which already uses the values SetAnchors
    /// computes.
    /// </summary>
    private void Start()
    {
        SetAnchors();
        InitCardPile();
    }

    /// <summary>
    /// Only the first call has effect, because the event is created and the listener added only
    /// while _onCardAction is null; later calls keep the original listener. A null listener on that
    /// first call still creates an event with no listener.
    /// </summary>
    public void SetCardActionListener(UnityAction<ResponseData> onCardAction)
    {
        if (_onCardAction == null)
        {
            _onCardAction = new CardControllerEvent();
            if (onCardAction != null)
            {
                _onCardAction.RemoveAllListeners();
                _onCardAction.AddListener(onCardAction);
            }
        }
    }

    /// <summary>
    /// Computes every layout anchor from the panel rects and the template card size. It must run
    /// after those panels are sized. Meld rows are inset by half a medium card: a 90-wide card
    /// gives ceil(45 * 0.75) = 34. Player three's meld row ends 34 left of x = 0 and player two's
    /// starts 34 right of it, so the two split the centre.
    /// </summary>
    public void SetAnchors()
    {
        float compOffsetY = 0;

        // TEMPLATE CARD
        RectTransform cardTranform = _CardPile[0].gameObject.GetComponent<RectTransform>();
        _cardSize = new Vector2(cardTranform.rect.width, cardTranform.rect.height);
        _cardSizeHalf = new Vector2(Mathf.Ceil(_cardSize.x / 2), Mathf.Ceil(_cardSize.y / 2));

        // PLAYER 1 HAND
        RectTransform tempTranform = _TableController._P1HandPanel.GetRectTransform();
        _p1HandAnchor = new Bounds2D
        {
            Top = tempTranform.transform.position.y + tempTranform.rect.height - _cardSizeHalf.y + _CardMargin + 5,
            Left = tempTranform.rect.x + _p1HandOffsetH.x + _cardSizeHalf.x + _CardMargin,
            Bottom = tempTranform.transform.position.y + _cardSizeHalf.y + _p1HandOffsetV.y - 10,
            Right = tempTranform.rect.x + tempTranform.rect.width - _p1HandOffsetH.y - _cardSizeHalf.x
        };
        // A single line on player one's bottom row. Left later moves to wherever ArrangeCards
        // places the first butaw, and ShowCardPile resets it.
        _butawAnchor = new Bounds2D
        {
            Top = _p1HandAnchor.Bottom,
            Left = _p1HandAnchor.Left,
            Bottom = _p1HandAnchor.Bottom,
            Right = _p1HandAnchor.Right
        };

        // PLAYER 1 DROP
        tempTranform = _TableController._P1DropPanel.GetRectTransform();
        _p1DropAnchor = new Bounds2D
        {
            Top = tempTranform.transform.position.y + compOffsetY,
            Left = tempTranform.rect.x + Mathf.Ceil(_cardSizeHalf.x * _CardScaleMedium.x),
            Bottom = tempTranform.transform.position.y + compOffsetY,
            Right = tempTranform.rect.x + tempTranform.rect.width - Mathf.Ceil(_cardSizeHalf.x * _CardScaleMedium.x)
        };
        // PLAYER 3 DROP
        tempTranform = _TableController._P3DropPanel.GetRectTransform();
        // The rows are inset from the panel's top and bottom edges: with a 123-high card this is
        // ceil(62 * 0.75) - ceil(5 / 2) = 47 - 3 = 44.
        compOffsetY = Mathf.Ceil(_cardSizeHalf.y * _CardScaleMedium.y) - Mathf.Ceil(_CardMargin / 2);
        _p3DropAnchor = new Bounds2D
        {
            Top = tempTranform.transform.position.y + Mathf.Ceil(tempTranform.rect.height / 2) - compOffsetY,
            Left = _p1DropAnchor.Left,
            Bottom = tempTranform.transform.position.y - Mathf.Ceil(tempTranform.rect.height / 2) + compOffsetY,
            Right = -Mathf.Ceil(_cardSizeHalf.x * _CardScaleMedium.x)
        };
        // PLAYER 2 DROP
        tempTranform = _TableController._P2DropPanel.GetRectTransform();
        _p2DropAnchor = new Bounds2D
        {
            Top = _p3DropAnchor.Top,
            Left = -_p3DropAnchor.Right,
            Bottom = _p3DropAnchor.Bottom,
            Right = _p1DropAnchor.Right
        };

        // PLAYER 3 HAND
        tempTranform = _TableController._P3HandPanel.GetRectTransform();
        // Both opponent rows are lowered by 20. Player two copies player three's Top and Bottom,
        // so the two opponents' hands share row heights.
        compOffsetY = 20;
        _p3HandAnchor = new Bounds2D
        {
            Top = tempTranform.transform.position.y - Mathf.Ceil(_cardSizeHalf.y * _CardScaleSmall.y) + _CardMargin - compOffsetY,
            Left = tempTranform.transform.position.x - Mathf.Ceil(tempTranform.rect.width / 2) + Mathf.Ceil(_cardSize.x * _CardScaleSmall.x * 2),
            Bottom = tempTranform.transform.position.y - Mathf.Ceil(_cardSizeHalf.y * _CardScaleMedium.y) - compOffsetY,
            Right = tempTranform.transform.position.x + tempTranform.rect.width - Mathf.Ceil(_cardSizeHalf.x * _CardScaleSmall.x)
        };
        // PLAYER 2 HAND
        tempTranform = _TableController._P2HandPanel.GetRectTransform();
        // Mirror of player three. Player two's row is right-aligned, so Right is the reference x
        // for its hand.
        _p2HandAnchor = new Bounds2D
        {
            Top = _p3HandAnchor.Top,
            Left = tempTranform.transform.position.x - tempTranform.rect.width + Mathf.Ceil(_cardSizeHalf.x * _CardScaleSmall.x),
            Bottom = _p3HandAnchor.Bottom,
            Right = tempTranform.transform.position.x + Mathf.Ceil(tempTranform.rect.width / 2) - Mathf.Ceil(_cardSize.x * _CardScaleSmall.x * 2)
        };

        // DECK PILE
        tempTranform = _TableController._DeckPanel.GetRectTransform();
        compOffsetY = 2;
        // Left equals Right, so the deck is a single stacking point at its panel's left edge, 2
        // above the panel's y. The dump pile is the matching point at its own panel's right edge.
        _deckAnchor = new Bounds2D
        {
            Top = tempTranform.transform.position.y + compOffsetY,
            Left = tempTranform.transform.position.x - Mathf.Ceil(tempTranform.rect.width / 2),
            Bottom = tempTranform.transform.position.y,
            Right = tempTranform.transform.position.x - Mathf.Ceil(tempTranform.rect.width / 2)
        };
        // DUMP PILE
        tempTranform = _TableController._DumpPanel.GetRectTransform();
        _dumpAnchor = new Bounds2D
        {
            Top = _deckAnchor.Top,
            Left = tempTranform.transform.position.x + Mathf.Ceil(tempTranform.rect.width / 2),
            Bottom = _deckAnchor.Bottom,
            Right = tempTranform.transform.position.x + Mathf.Ceil(tempTranform.rect.width / 2),
        };
        // VIEW DUMP
        tempTranform = _ViewDumpPile;
        float viewDumpY = Mathf.Ceil(tempTranform.transform.position.y);
        // Left is shifted right by half a card so that the first fanned card's edge meets the
        // overlay's left edge.
        _viewDumpAnchor = new Bounds2D
        {
            Top = viewDumpY,
            Left = Mathf.Ceil(tempTranform.transform.position.x - Mathf.Ceil(tempTranform.rect.width / 2) + _cardSizeHalf.x),
            Bottom = viewDumpY,
            Right = Mathf.Ceil(tempTranform.transform.position.x + Mathf.Ceil(tempTranform.rect.width / 2))
        };

        // TOP ANCHOR
        tempTranform = _TableController._TableInfoPanel.GetRectTransform();
        // Parking point for hidden cards, one card height above the info panel's y.
        _topAnchor = new Vector3(0f, tempTranform.transform.position.y + _cardSize.y, 0f);

        TraceLog(" (SetAnchors) Screen W:" + Screen.width + " Screen H:" + Screen.height + " Butaw:" + _p1ButawSpacingFactor);
    }

    /// <summary>
    /// Gives each card its fixed value (index + 1) and the gesture callback, and builds the
    /// matching state list. It then resets all cards to hidden.
    /// </summary>
    private void InitCardPile()
    {
        int cardsCount = _CardPile.Length;
        _cardPileState = new List<CardState>() { };
        for (int i = 0; i < cardsCount; i++)
        {
            _CardPile[i]._Value = i + 1;
            _CardPile[i].SetGestureListener(OnCardGesture);
            _cardPileState.Add(new CardState());
            _cardPileState[i].Value = i + 1;
        }
        ResetCardPile();
    #endregion
    }

    /// <summary>
    /// Only interrupts a deal: the next DealCards tick sees CANCEL_DEAL and hands over to
    /// DealCancel. Other states are left as they are.
    /// </summary>
    public void ForceIdle()
    {
        if (_actionState == ActionStates.DEALING)
        {
            _actionState = ActionStates.CANCEL_DEAL;
        }
    }
    
    #region CARD PILE ACTIONS
    /// <summary>
    /// Resets every card and then parks all of them at _topAnchor through ShowCardPile(false).
    /// </summary>
    public void ResetCardPile()
    {
        foreach (Card card in _CardPile)
        {
            card.ResetCard();
        }
        ShowCardPile(false);
    }

    public void SetDeckSkin(Sprite cardBackSkin)
    {
        foreach (Card card in _CardPile)
        {
            card.SetCardBackSkin(cardBackSkin);
        }
    }

    /// <summary>
    /// Returns each card to large, face-down, unselected and default-coloured. It stacks the card
    /// at the centre when show is true, and at _topAnchor when hiding or when the card is in the
    /// view-dump area. It also clears selection and drag state and moves the butaw row start back
    /// to the hand's left edge.
    /// </summary>
    public void ShowCardPile(bool show = true)
    {
        foreach (Card card in _CardPile)
        {
            card.ScaleCard(_CardScaleLarge, false);
            card.FlipDown(false);
            card.UnselectCard();
            card.ColorizeCard(Card.SkinColors.DEFAULT, true);
            card.transform.localPosition = (show && card._Area != (byte)CardLogic.CardAreas.VIEW_DUMP) ? _centerAnchor : _topAnchor;
        }
        _selectedIdx = -1;
        _hitGroupId = -1;
        _draggedIdx = -1;
        _draggedIndeces = new List<int>();

        // Read from the template card each time, so the waits timed by tweens follow the cards'
        // own tween length.
        _cardTweenDuration = _CardPile[0].GetTweenPositionDuration();
        _butawAnchor.Left = _p1HandAnchor.Left;
    }

    /// <summary>
    /// Restores saved state by array position: state i goes to card i, including its value. Cards
    /// past the end of the list keep their reset state. Nothing is moved here; PositionCardPile
    /// lays the cards out.
    /// </summary>
    public void SetCardPile(List<CardState> cardPileState, CardLogic.GroupMethods autoSortMode = CardLogic.GroupMethods.DEFAULT)
    {
        ResetCardPile();
        int stateCount = cardPileState.Count;
        for (int i = 0; i < stateCount; i++)
        {
            CardState cardState = cardPileState[i];
            Card card = _CardPile[i];
            card._Value = cardState.Value;
            card._Area = cardState.Area;
            card._GroupId = cardState.GroupId;
            card._Order = cardState.Order;
            card._Skips = cardState.Skips;
        }
    }

    public void SortDefault()
    {
        AutoArrange(CardLogic.GroupMethods.DEFAULT, true);
    }

    public void SortRanks()
    {
        AutoArrange(CardLogic.GroupMethods.RANK, true);
    }

    public void SortSuits()
    {
        AutoArrange(CardLogic.GroupMethods.SUIT, true);
    }
    
    public void SortBest()
    {
        AutoArrange(CardLogic.GroupMethods.BEST, true);
    }

    /// <summary>
    /// Full layout after the state is set: stack the cards, arrange every other area, then sort
    /// player one's hand. A resumed game places the cards at once instead of tweening them.
    /// </summary>
    public void PositionCardPile(CardLogic.GroupMethods p1SortMode = CardLogic.GroupMethods.DEFAULT, bool isResumedGame = false)
    {
        ShowCardPile();
        RefreshCardPilePositions(p1SortMode, !isResumedGame);
        AutoArrange(p1SortMode, !isResumedGame);
    }

    /// <summary>
    /// Meld and dump cards are turned face up first with force set, so FlipCards calls
    /// FlipUp(false). Each area is then laid out. Player one's hand is left to AutoArrange.
    /// </summary>
    public void RefreshCardPilePositions(CardLogic.GroupMethods p1SortMode, bool animate = true)
    {
        FlipCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_DROP), true, true);
        FlipCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_DROP), true, true);
        FlipCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_DROP), true, true);
        FlipCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.DUMP_PILE), true, true);

        ArrangeCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_DROP, true), _p1DropAnchor, _CardScaleMedium, true, false, true, animate);
        ArrangeCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_DROP, true), _p2DropAnchor, _CardScaleMedium, true, false, true, animate);
        ArrangeCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_DROP, true), _p3DropAnchor, _CardScaleMedium, true, false, true, animate);
        ArrangePlayerHand(2, animate);
        ArrangePlayerHand(3, animate);
        ArrangePile((byte)CardLogic.CardAreas.DUMP_PILE, animate);
        ArrangePile((byte)CardLogic.CardAreas.DECK_PILE, animate);
    }
    #endregion

    #region DEAL PILE ACTION
    /// <summary>
    /// Snapshots which cards belong to each hand and to the deck, computes start positions and
    /// spacing, and starts the tick loop. Player two's row is right-aligned: with 13 cards and a
    /// step of 15 it starts at Right - 180, so the last card lands on Right. A non-spectator player
    /// one deals on the bottom row with a step of ceil(ceil(25 * 1) * 1.75) = 44.
    /// </summary>
    public void DealCardPile()
    {
        _dealPtr = 0;
        _dealSpacing = Mathf.Ceil(_CardSpacing * _CardScaleSmall.x);
        _p1DealIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND);
        _p2DealIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_HAND);
        _p3DealIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_HAND);
        _deckDealIndeces = GetPileIndeces((byte)CardLogic.CardAreas.DECK_PILE);

        _p1DealScale = _isSpectator ? _CardScaleMedium : _CardScaleLarge;
        _p1DealSpacing = Mathf.Ceil(_CardSpacing * _p1DealScale.x);
        if (!_isSpectator)
        {
            _p1DealSpacing = Mathf.Ceil(_p1DealSpacing * _p1ButawSpacingFactor);
        }
        _p1DealPos.x = _p1HandAnchor.Left;
        _p1DealPos.y = _p1HandAnchor.Bottom;
        _p2DealPos.x = _p2HandAnchor.Right - (_dealSpacing * (_p2DealIndeces.Count - 1));
        _p2DealPos.y = _p2HandAnchor.Top;
        _p3DealPos.x = _p3HandAnchor.Left;
        _p3DealPos.y = _p3HandAnchor.Top;
        _deckDealPos.x = _deckAnchor.Left;
        _deckDealPos.y = _deckAnchor.Top;

        _actionState = ActionStates.DEALING;
        // Started by name so that DealCancel's StopCoroutine("DealCards") can stop it.
        StartCoroutine("DealCards");
    }

    /// <summary>
    /// One deal round per 0.1-second tick. Each tick moves card _dealPtr of each hand that has one,
    /// then starts the next tick as a new coroutine. Rounds 0 to 12 deal up to thirteen cards per
    /// hand. The tick after those stacks every deck card and schedules DEAL_COMPLETE. If the state
    /// has become CANCEL_DEAL at a tick check, control passes to DealCancel instead.
    /// </summary>
    private IEnumerator DealCards()
    {
        yield return new WaitForSeconds(0.1f);
        if (_actionState == ActionStates.DEALING)
        {
            _soundClipManager.PlaySound("CARD_DEAL");
            if (_dealPtr <= 12)
            {
                int tempIdx;
                if (_dealPtr < _p1DealIndeces.Count)
                {
                    tempIdx = _p1DealIndeces[_dealPtr];
                    _CardPile[tempIdx].SetOnTop();
                    _CardPile[tempIdx].MoveAndScale(_p1DealPos, _p1DealScale);
                    _p1DealPos.x += _p1DealSpacing;
                }
                if (_dealPtr < _p2DealIndeces.Count)
                {
                    tempIdx = _p2DealIndeces[_dealPtr];
                    _CardPile[tempIdx].SetOnTop();
                    _CardPile[tempIdx].MoveAndScale(_p2DealPos, _CardScaleSmall);
                    _p2DealPos.x += _dealSpacing;
                }
                if (_dealPtr < _p3DealIndeces.Count)
                {
                    tempIdx = _p3DealIndeces[_dealPtr];
                    _CardPile[tempIdx].SetOnTop();
                    _CardPile[tempIdx].MoveAndScale(_p3DealPos, _CardScaleSmall);
                    _p3DealPos.x += _dealSpacing;
                }
                _dealPtr++;
                if (_actionState == ActionStates.DEALING)
                {
                    StartCoroutine("DealCards");
                }
                else
                {
                    StartCoroutine("DealCancel");
                }
            }
            else
            {
                // Deck cards come in ascending Order, so the last one moved ends on top. The loop
                // stops early if the deal was cancelled meanwhile.
                foreach (int tempIdx in _deckDealIndeces)
                {
                    if (_actionState == ActionStates.DEALING)
                    {
                        _CardPile[tempIdx].SetOnTop();
                        _CardPile[tempIdx].MoveAndScale(_deckDealPos, _CardScaleLarge);
                    }
                    else
                    {
                        break;
                    }
                }
                if (_actionState == ActionStates.DEALING)
                {
                    UpdateDeckCount(_deckDealIndeces.Count);
                    _soundClipManager.PlaySound("DECK_DROP", _CardPile[0].GetTweenPositionDuration());
                    StartCoroutine(OnCardActionComplete(Actions.DEAL_COMPLETE));
                }
                else
                {
                    StartCoroutine("DealCancel");
                }
            }
        }
        else if (_actionState == ActionStates.CANCEL_DEAL)
        {
            StartCoroutine("DealCancel");
        }
    }

    /// <summary>
    /// Waits one frame, stops any pending deal tick, cancels running tweens and resets the whole
    /// pile. It leaves the state IDLE and sends no DEAL_COMPLETE.
    /// </summary>
    private IEnumerator DealCancel()
    {
        yield return null;
        StopCoroutine("DealCards");
        foreach (Card card in _CardPile)
        {
            card.CancelCardTween();
        }
        ResetCardPile();
        _actionState = ActionStates.IDLE;
    }

    /// <summary>
    /// Single completion point for every move. A zero delay waits 0.1 s. Otherwise it waits the
    /// tween duration plus a random value between actionDelay and actionDelay + 0.2, e.g. 0.5 +
    /// 0.6..0.8 = 1.1..1.3 s. It then frees the controller (IDLE, no move ongoing) and reports the
    /// action.
    /// </summary>
    private IEnumerator OnCardActionComplete(Actions cardAction, float actionDelay = 0.1f)
    {
        yield return new WaitForSeconds(actionDelay == 0f ? 0.1f : _cardTweenDuration + UnityEngine.Random.Range(actionDelay, actionDelay + 0.2f));
        _actionState = ActionStates.IDLE;
        _isActionOngoing = false;
        _responseData.Action = cardAction;
        _onCardAction.Invoke(_responseData);
    }
    #endregion

    #region FLIP CARD ACTION
    /// <summary>
    /// Players 2 and 3 select their own hand; any other number means player one. For player one the
    /// hands value is also recounted and pushed to the listener. force skips the flip sound.
    /// </summary>
    public void FlipHand(int player, bool flipUp, bool force)
    {
        List<int> tempIndeces;
        switch (player)
        {
            case 2:
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_HAND);
                break;
            case 3:
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_HAND);
                break;
            default:
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND);
                UpdateHandsValue(CardLogic.CountButawValue(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND, true), false));
                break;
        }
        FlipCards(tempIndeces, flipUp, force);
        if (flipUp && !force)
        {
            _soundClipManager.PlaySound("CARD_FLIP");
        }
    }
    
    /// <summary>
    /// force is inverted into the Card's flip argument, so force true calls FlipUp(false) or
    /// FlipDown(false).
    /// </summary>
    private void FlipCards(List<int> cardIndeces, bool flipUp, bool force)
    {
        int tempCount = cardIndeces.Count;
        for (int i = 0; i < tempCount; i++)
        {
            int tempIdx = cardIndeces[i];
            if (flipUp)
            {
                _CardPile[tempIdx].FlipUp(!force);
            }
            else
            {
                _CardPile[tempIdx].FlipDown(!force);
            }
        }
    }
    #endregion

    #region PICK CARD ACTION
    /// <summary>
    /// Moves the deck's top card into a hand. The call is valid only if cardIdx is the current deck
    /// top. When it is valid but another move is still running, nothing happens and true is still
    /// returned. Opponent picks complete after the caller's actionDelay. A normal player one's card
    /// is first flipped and selected in PickFlip.
    /// </summary>
    public bool PickCard(int cardIdx, int player, float actionDelay)
    {
        GameAction.GameActions gameAction = GameAction.GameActions.PICK;
        bool isValid = IsValidCardAction(gameAction, new List<int>() { cardIdx }, player);
        if (isValid && !_isActionOngoing)
        {
            _isActionOngoing = true;
            Card card = _CardPile[cardIdx];
            card.SetOnTop();

            Vector3 targetPos;
            Vector3 targetScale = _CardScaleSmall;
            byte targetArea = 0;
            int tempCount = 0;
            // Opponent cards are small and step ceil(25 * 0.6) = 15.
            float tempSpacing = Mathf.Ceil(_CardSpacing * _CardScaleSmall.x);
            switch (player)
            {
                // Player two's row is right-aligned, so the new card takes the slot one left of
                // the current first card: 12 cards give Right - 180. Raising the existing cards
                // afterwards keeps them drawn above the new leftmost card.
                case 2:
                    List<int> tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_HAND);
                    tempCount = tempIndeces.Count;
                    targetPos = new Vector3(_p2HandAnchor.Right - (tempSpacing * tempCount), _p2HandAnchor.Top);
                    targetArea = (byte)CardLogic.CardAreas.P2_HAND;
                    foreach(int tempIdx in tempIndeces)
                    {
                        _CardPile[tempIdx].SetOnTop();
                    }
                    break;
                case 3:
                    tempCount = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_HAND).Count;
                    // Player three's row grows to the right: the new card takes the slot after the
                    // last one, e.g. Left + 15 * 12.
                    targetPos = new Vector3(_p3HandAnchor.Left + (tempSpacing * tempCount), _p3HandAnchor.Top);
                    targetArea = (byte)CardLogic.CardAreas.P3_HAND;
                    break;
                default:
                    if (!_isSpectator)
                    {
                        // A normal player's pick lands at the end of the butaw row. With 2 butaws,
                        // x = butaw Left + ceil(25 * 1.75) * 2 = Left + 88. The card stays
                        // touch-locked for _cardActionCompleteDelay.y seconds.
                        card.TouchLock(_cardActionCompleteDelay.y);
                        targetScale = _CardScaleLarge;
                        tempCount = GetButawIndeces(false).Count;
                        tempSpacing = Mathf.Ceil(_CardSpacing * _p1ButawSpacingFactor) * tempCount;
                        targetPos = new Vector3(_butawAnchor.Left + tempSpacing, _butawAnchor.Top);
                    }
                    else
                    {
                        // A spectator sees player one's hand like an opponent's, with the new card
                        // added on the top row after the last card.
                        tempCount = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND).Count;
                        targetPos = new Vector3(_p1HandAnchor.Left + (tempSpacing * tempCount), _p1HandAnchor.Top);
                    }
                    targetArea = (byte)CardLogic.CardAreas.P1_HAND;
                    break;
            }
            // The area is set after ResetCard, so from here on the card counts as part of the hand
            // in every lookup, including the deck count below.
            card.ResetCard(false);
            card._Area = targetArea;
            card.MoveAndScale(targetPos, targetScale);

            _soundClipManager.PlaySound("CARD_MOVE");
            UpdateDeckCount(GetDeckCount());
            // Only a normal player one gets the flip-and-select step. Others complete after the
            // caller's delay, with the drop sound offset by one tween.
            if (IsNormalPlayer(player))
            {
                SelectCards(-1);
                StartCoroutine(PickFlip(card));
            }
            else
            {
                StartCoroutine(OnCardActionComplete(Actions.PICK_COMPLETE, actionDelay));
                _soundClipManager.PlaySound("CARD_DROP", _cardTweenDuration);
            }
        }
        return isValid;
    }

    /// <summary>
    /// Runs after the pick tween. It flips the card up, gives it a single-card glow and records it
    /// as the selection without going through SelectCards. It then recounts the hand, glows any
    /// meld the card could join, and completes with the short 0.1 s delay.
    /// </summary>
    private IEnumerator PickFlip(Card card)
    {
        yield return new WaitForSeconds(_cardTweenDuration);
        _soundClipManager.PlaySound("CARD_FLIP");
        card.FlipUp();
        card.SelectCard(_cardSize.x, false);
        _selectedIdx = card._Value - 1;
        CalculateRawHandsValue();
        HighlightSmartActions();

        StartCoroutine(OnCardActionComplete(Actions.PICK_COMPLETE, 0f));
    }
    #endregion

    #region DUMP CARD ACTION
    /// <summary>
    /// Sends a card from the player's hand to the dump pile. Its Order is one above the current
    /// dump count, so GetPileIndeces returns it last and it becomes the dump top that ChowCards
    /// checks. A valid call while another move is running does nothing and still returns true.
    /// </summary>
    public bool DumpCard(int cardIdx, int player)
    {
        GameAction.GameActions gameAction = GameAction.GameActions.DUMP;
        bool isValid = IsValidCardAction(gameAction, new List<int>() { cardIdx }, player);
        if (isValid && !_isActionOngoing)
        {
            _isActionOngoing = true;
            Card card = _CardPile[cardIdx];
            // Captured before the card's fields are changed below; it decides whether the butaw
            // row has to close the gap.
            bool isButaw = card._GroupId == (byte)CardLogic.GroupMethods.EXCLUDE;

            card.ResetCard(false);
            card._Order = GetDumpCount() + 1;
            card._Area = (byte)CardLogic.CardAreas.DUMP_PILE;
            if (IsNormalPlayer(player))
            {
                if (isButaw)
                {
                    // Runs after the area change, so the dumped card is no longer among the butaws
                    // being laid out.
                    ArrangeButaws();
                }
                StartCoroutine(AnimateDump(card));
                CalculateRawHandsValue();
                SelectCards(-1);
            }
            else
            {
                // Opponents, and player one for a spectator, first show the card face up where it
                // is, then move it after one tween duration.
                RevealCards(player, new List<int>() { cardIdx });
                StartCoroutine(AnimateDump(card, _cardTweenDuration));
            }
            if (player == 1)
            {
                card.TouchLock(_cardActionCompleteDelay.y);
            }
        }
        return isValid;
    }

    /// <summary>
    /// Raises the card, waits startDelay, moves it to the dump point at large scale, and schedules
    /// DUMP_COMPLETE with the short delay.
    /// </summary>
    private IEnumerator AnimateDump(Card card, float startDelay = 0f)
    {
        card.SetOnTop();
        yield return new WaitForSeconds(startDelay);
        Vector3 targetPos = new Vector3(_dumpAnchor.Left, _dumpAnchor.Top);
        card.MoveAndScale(targetPos, _CardScaleLarge);
        _soundClipManager.PlaySound("CARD_MOVE");

        StartCoroutine(OnCardActionComplete(Actions.DUMP_COMPLETE, 0f));
        _soundClipManager.PlaySound("CARD_DROP", _cardTweenDuration);
    }
    #endregion

    #region DROP CARD ACTION
    /// <summary>
    /// Lays down a meld from the player's hand. All cards must be in that hand and form a meld
    /// under BEST grouping. They are sorted so the smallest index becomes the group id. Code
    /// elsewhere indexes _CardPile by group id, so that card is the meld's representative for glow
    /// and skips.
    /// </summary>
    public bool DropCards(byte[] cardBytes, int player, float actionDelay)
    {
        List<int> cardIndeces = CardLogic.CardBytesToIndeces(cardBytes);
        GameAction.GameActions gameAction = GameAction.GameActions.DROP;
        bool isValid = IsValidCardAction(gameAction, cardIndeces, player);
        if (isValid && !_isActionOngoing)
        {
            _isActionOngoing = true;
            // The player's meld area, the same value GetDroppedMeldGroupIds reads. Despite the
            // variable name, it is stored as each card's area.
            byte targetGroupId = CardLogic.GetCardAreaByPlayer(player, false);
            cardIndeces.Sort();
            int tempIdx = cardIndeces[0];

            foreach (int index in cardIndeces)
            {
                Card card = _CardPile[index];
                card.ResetCard(false);
                card.UnselectCard();
                card._Area = targetGroupId;
                card._GroupId = tempIdx;
            }

            if (IsNormalPlayer(player))
            {
                StartCoroutine(AnimateDrop(cardIndeces, player, targetGroupId, 0f, 0f));
                CalculateRawHandsValue();
                SelectCards(-1);
            }
            else
            {
                // For opponents, the cards first float up face up in a row starting at the first
                // card's position, and the rest of the hand closes up, before the meld moves.
                RevealCards(player, cardIndeces, true, cardIndeces[0]);
                StartCoroutine(AnimateDrop(cardIndeces, player, targetGroupId, actionDelay, _cardTweenDuration));
            }
        }
        return isValid;
    }

    /// <summary>
    /// Raises the new meld, waits startDelay and re-lays the player's whole meld area, all groups
    /// encoded. After the tween it plays the fx on a middle card: ceil(3 / 2) = 2 picks the third
    /// of three, and ceil(4 / 2) = 2 the third of four. Opponents get an extra random pause before
    /// completion.
    /// </summary>
    private IEnumerator AnimateDrop(List<int> cardIndeces, int player, byte area, float actionDelay, float startDelay = 0f)
    {
        SetCardGroupOnTop(cardIndeces);
        yield return new WaitForSeconds(startDelay);

        _soundClipManager.PlaySound("CARD_MOVE");
        ArrangeCards(GetCardIndecesFromArea(area, true), GetCardAnchorByPlayer(player, false),
            _CardScaleMedium, true, false, true);

        yield return new WaitForSeconds(_cardTweenDuration);

        _soundClipManager.PlaySound("MELD_DROP");

        int fxIdx = (int)Mathf.Ceil(cardIndeces.Count / 2f);
        SpawnCardFX("DROP_FIRE", cardIndeces[fxIdx]);

        if (!IsNormalPlayer(player))
        {
            yield return new WaitForSeconds(
                UnityEngine.Random.Range(_cardActionCompleteDelay.x, _cardActionCompleteDelay.y));
        }
        StartCoroutine(OnCardActionComplete(Actions.DROP_COMPLETE, actionDelay));
    }
    #endregion

    #region SAPAW CARD ACTION
    /// <summary>
    /// Adds cards to an existing meld of any player. targetIdx is any card of that meld. The merged
    /// list is the meld's members plus the new cards, sorted, and the move is valid when the merged
    /// set is still a meld. Every member takes the merged group id, so a new card with a lower
    /// index becomes the meld's id.
    /// </summary>
    public bool SapawCards(byte[] cardBytes, byte targetIdx, int player, int targetPlayer, float actionDelay)
    {
        List<int> cardIndeces = CardLogic.CardBytesToIndeces(cardBytes);
        List<int> mergedIndeces = MergeIndecesToMeld(cardIndeces, targetIdx);
        GameAction.GameActions gameAction = GameAction.GameActions.SAPAW;
        bool isValid = IsValidCardAction(gameAction, cardIndeces, player, mergedIndeces);
        if (isValid && !_isActionOngoing)
        {
            _isActionOngoing = true;
            bool isButaw = false;
            // Only a single card can be a butaw here. A sapaw of several cards leaves the butaw
            // row as it is.
            if (cardIndeces.Count == 1)
            {
                isButaw = _CardPile[cardIndeces[0]]._GroupId == (byte)CardLogic.GroupMethods.EXCLUDE;
            }
            byte targetGroupId = CardLogic.GetCardAreaByPlayer(targetPlayer, false);
            int tempIdx = mergedIndeces[0];

            foreach (int index in mergedIndeces)
            {
                Card card = _CardPile[index];
                card.UnselectCard();
                card._Area = targetGroupId;
                card._GroupId = tempIdx;
                if (index == tempIdx)
                {
                    // The representative card counts draw skips: 2 when adding to one's own meld,
                    // 1 for another player's. DecrementDrawSkips lowers the count and keeps the
                    // sapaw colour while it is above zero.
                    card._Skips = (player == targetPlayer) ? 2 : 1;
                }
            }
            if (IsNormalPlayer(player))
            {
                if (isButaw)
                {
                    ArrangeButaws();
                }
                StartCoroutine(AnimateSapaw(cardIndeces, mergedIndeces, player, targetPlayer, targetGroupId, 0f, 0f));
                CalculateRawHandsValue();
                SelectCards(-1);
            }
            else
            {
                RevealCards(player, cardIndeces, true, cardIndeces[0]);
                StartCoroutine(AnimateSapaw(cardIndeces, mergedIndeces, player, targetPlayer, targetGroupId, actionDelay, _cardTweenDuration));
            }
            // Locks the target meld's card, not the moved card, for the longest completion delay.
            if (player == 1)
            {
                _CardPile[targetIdx].TouchLock(_cardActionCompleteDelay.y);
            }
        }
        return isValid;
    }

    /// <summary>
    /// Same sequence as AnimateDrop, except that it lays out the target player's meld area, colours
    /// the merged meld as sapaw, and plays the buff fx near its middle member.
    /// </summary>
    private IEnumerator AnimateSapaw(List<int> cardIndeces, List<int> mergedIndeces, int player,
        int targetPlayer, byte area, float actionDelay, float startDelay = 0f)
    {
        SetCardGroupOnTop(cardIndeces);
        yield return new WaitForSeconds(startDelay);

        _soundClipManager.PlaySound("CARD_MOVE");
        ArrangeCards(GetCardIndecesFromArea(area, true), GetCardAnchorByPlayer(targetPlayer, false),
            _CardScaleMedium, true, false, true);

        yield return new WaitForSeconds(_cardTweenDuration);

        ColorizeCardGroup(mergedIndeces, Card.SkinColors.SAPAW);
        _soundClipManager.PlaySound("CARD_SAPAW");

        int fxIdx = (int)Mathf.Ceil(mergedIndeces.Count / 2f);
        SpawnCardFX("SAPAW_BUFF", mergedIndeces[fxIdx]);

        if (!IsNormalPlayer(player))
        {
            yield return new WaitForSeconds(
                UnityEngine.Random.Range(_cardActionCompleteDelay.x, _cardActionCompleteDelay.y));
        }
        StartCoroutine(OnCardActionComplete(Actions.SAPAW_COMPLETE, actionDelay));
    }
    #endregion

    #region CHOW CARD ACTION
    /// <summary>
    /// Takes the dump top into a new meld with cards from the player's hand. The call is valid only
    /// when targetIdx is the dump top and those cards plus the dump top form a meld. lastCardIdx is
    /// the player's first card, captured before the target is added; RevealCards starts the floated
    /// row at its position.
    /// </summary>
    public bool ChowCards(byte[] cardBytes, byte targetIdx, int player, float actionDelay)
    {
        List<int> cardIndeces = CardLogic.CardBytesToIndeces(cardBytes);
        GameAction.GameActions gameAction = GameAction.GameActions.CHOW;
        bool isValid = IsValidCardAction(gameAction, cardIndeces, player, new List<int>() { targetIdx });
        if (isValid && !_isActionOngoing)
        {
            _isActionOngoing = true;
            byte targetGroupId = CardLogic.GetCardAreaByPlayer(player, false);
            int lastCardIdx = cardIndeces[0];
            cardIndeces.Add(targetIdx);
            cardIndeces.Sort();
            int tempIdx = cardIndeces[0];

            foreach (int index in cardIndeces)
            {
                Card card = _CardPile[index];
                card.ResetCard(false);
                card.UnselectCard();
                card._Area = targetGroupId;
                card._GroupId = tempIdx;
            }
            RevealCards(player, cardIndeces, true, lastCardIdx);
            _soundClipManager.PlaySound("CARD_MOVE", 0.2f);
            // Waits two tween durations so the floated row settles before the meld moves. Player
            // one adds no caller delay.
            StartCoroutine(AnimateChow(cardIndeces, player, targetGroupId, targetIdx, (IsNormalPlayer(player)) ? 0f : actionDelay, _cardTweenDuration * 2));

            if (IsNormalPlayer(player))
            {
                CalculateRawHandsValue();
                SelectCards(-1);
            }
        }
        return isValid;
    }

    private IEnumerator AnimateChow(List<int> cardIndeces, int player, byte area, byte targetIdx, float actionDelay, float startDelay = 0f)
    {
        SetCardGroupOnTop(cardIndeces);
        yield return new WaitForSeconds(startDelay);

        _soundClipManager.PlaySound("CARD_MOVE");
        ArrangeCards(GetCardIndecesFromArea(area, true), GetCardAnchorByPlayer(player, false), _CardScaleMedium, true, false, true);
        // Tints the card taken from the dump pile so it stays distinct within the meld.
        _CardPile[targetIdx].ColorizeCard(Card.SkinColors.CHOW);

        yield return new WaitForSeconds(_cardTweenDuration);

        _soundClipManager.PlaySound("MELD_DROP");
        int fxIdx = (int)Mathf.Ceil(cardIndeces.Count / 2f);
        SpawnCardFX("DROP_FIRE", cardIndeces[fxIdx]);

        if (!IsNormalPlayer(player))
        {
            yield return new WaitForSeconds(
                UnityEngine.Random.Range(_cardActionCompleteDelay.x, _cardActionCompleteDelay.y));
        }
        StartCoroutine(OnCardActionComplete(Actions.CHOW_COMPLETE, actionDelay));
    }

    /// <summary>
    /// Flips the given cards face up and optionally floats them into a row. With floatCardIdx set,
    /// the cards line up from that card's position, 25 times the scale apart (25 for large, 19 for
    /// medium). With -1, each card keeps its own x. The y is the player's hand bottom row, except
    /// that a normal player one keeps the anchor card's y. Afterwards, the remaining hand of any
    /// player other than a normal player one is re-laid to close gaps.
    /// </summary>
    private void RevealCards(int player, List<int> cardIndeces, bool floatCard = true, int floatCardIdx = -1)
    {
        _soundClipManager.PlaySound("CARD_FLIP");

        float anchorX = 0f;
        float anchorY = 0f;
        if (floatCardIdx >= 0)
        {
            anchorX = _CardPile[floatCardIdx].GetRectTransform().localPosition.x;
            anchorY = _CardPile[floatCardIdx].GetRectTransform().localPosition.y;
        }
        bool normalPlayer = IsNormalPlayer(player);
        Vector3 targetFloatPos = new Vector3(anchorX, anchorY, 0f);
        Vector3 targetFloatScale = (normalPlayer) ? _CardScaleLarge : _CardScaleMedium;
        float targetFloatSpacing = Mathf.Ceil(_CardSpacing * targetFloatScale.x);

        foreach (int cardIdx in cardIndeces)
        {
            Card card = _CardPile[cardIdx];
            if (floatCard)
            {
                if (floatCardIdx == -1)
                {
                    targetFloatPos.x = card.GetRectTransform().localPosition.x;
                }
                switch (player)
                {
                    case 1:
                        targetFloatPos.y = (normalPlayer) ? anchorY : _p1HandAnchor.Bottom;
                        break;
                    case 2:
                        targetFloatPos.y = _p2HandAnchor.Bottom;
                        break;
                    case 3:
                        targetFloatPos.y = _p3HandAnchor.Bottom;
                        break;
                }
                card.SetOnTop();
                card.MoveAndScale(targetFloatPos, targetFloatScale);
                if (floatCardIdx >= 0)
                {
                    targetFloatPos.x += targetFloatSpacing;
                }
            }
            card.FlipUp();
        }
        if (!normalPlayer)
        {
            ArrangePlayerHand(player, true);
        }
    }

    /// <summary>
    /// Places an fx below and left of a card's world position. With a 45 x 62 half size, y drops by
    /// ceil(62 / 3) = 21. x shifts by ceil(45 / 3) = 15 for the sapaw buff, or by ceil(45 / 2) = 23
    /// otherwise.
    /// </summary>
    private void SpawnCardFX(string fxKey, int cardIdx)
    {
        Vector3 pivotPos = new Vector3(0, _CardPile[cardIdx].GetRectTransform().transform.position.y - Mathf.Ceil(_cardSizeHalf.y / 3));
        switch (fxKey)
        {
            case "SAPAW_BUFF":
                Vector3 meldPos = _CardPile[cardIdx].GetRectTransform().transform.position;
                pivotPos.x = meldPos.x - Mathf.Ceil(_cardSizeHalf.x / 3);
                break;
            default:
                pivotPos.x = _CardPile[cardIdx].GetRectTransform().transform.position.x - Mathf.Ceil(_cardSizeHalf.x / 2);
                break;
        }
        _particleFxManager.SpawnFX(fxKey, pivotPos);
    }

    /// <summary>
    /// For each meld in the player's area, lowers the representative card's skip count and
    /// recolours the whole meld. It stays sapaw while skips remain and returns to default, clearing
    /// the sapaw tint, once they reach zero.
    /// </summary>
    public void DecrementDrawSkips(int player)
    {
        List<int> meldGroupIds = GetDroppedMeldGroupIds(player);
        List<int> cardIndeces = new List<int>();
        foreach(int groupId in meldGroupIds)
        {
            Card card = _CardPile[groupId];
            card.DecrementSkips();
            cardIndeces = GetCardIndecesByGroupId((byte)groupId);
            ColorizeCardGroup(cardIndeces, (card._Skips > 0) ? Card.SkinColors.SAPAW : Card.SkinColors.DEFAULT, true);
        }
    }
    #endregion

    #region ARRANGE CARD ACTION
    /// <summary>
    /// Regroups player one's whole hand by the chosen method, reports its butaw value, and lays it
    /// out in the order built from the four DetachGroups calls. ArrangeCards gets sortMembers false
    /// so that order is kept. It also gets regroup true, so each card's _GroupId is rewritten from
    /// the encoded group ids.
    /// </summary>
    public void AutoArrange(CardLogic.GroupMethods sortMode = CardLogic.GroupMethods.DEFAULT, bool animate = true)
    {
        SelectCards(-1);
        List<int> groupedIndeces = CardLogic.GroupCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND), sortMode);
        UpdateHandsValue(CardLogic.CountButawValue(groupedIndeces, true));
        _soundClipManager.PlaySound("CARD_SORT");

        List<int> leftIndeces = CardLogic.MemberSort(CardLogic.DetachGroups(groupedIndeces, CardLogic.REMOVE_BUTAW, false));
        List<int> virtualIndeces = CardLogic.DetachGroups(groupedIndeces, CardLogic.RETAIN_BUTAW, true);
        leftIndeces.AddRange(CardLogic.DetachGroups(virtualIndeces, CardLogic.REMOVE_BUTAW, true));
        leftIndeces.AddRange(CardLogic.DetachGroups(virtualIndeces, CardLogic.RETAIN_BUTAW, false));

        ArrangeCards(leftIndeces, _p1HandAnchor, _CardScaleLarge, false, true, true, animate);
    }

    /// <summary>
    /// Lays encoded cards into a two-row band. rightAnchor is the top-row cursor, starting at
    /// (Left, Top), and leftAnchor the bottom-row cursor, starting at (Left, Bottom). A group gap
    /// is added only when its row already holds cards. With a 90-wide card at scale 1, the card
    /// step is 25, the group gap ceil(25 + 45) = 70, and the butaw step 44.
    /// </summary>
    private void ArrangeCards(List<int> groupedIndeces, Bounds2D cardBounds, Vector3 cardScale,
        bool sortMembers = true, bool regroup = false, bool colorizeGroups = false, bool animate = true)
    {
        Vector3 rightAnchor = new Vector3(cardBounds.Left, cardBounds.Top);
        Vector3 leftAnchor = new Vector3(cardBounds.Left, cardBounds.Bottom);
        float spacing = Mathf.Ceil(_CardSpacing * cardScale.x);
        float groupSpacing = Mathf.Ceil((_CardSpacing + _cardSizeHalf.x) * cardScale.x);
        float exceptSpacing = Mathf.Ceil(spacing * _p1ButawSpacingFactor);
        float totalSpacing = 0;
        bool goingRight = true;
        int lastId = 0;
        int prevGroupId = -1;
        int sortCount = 1;
        Card.SkinColors skinColor = Card.SkinColors.DEFAULT;
        // Members are sorted within their groups unless the caller's order must be kept.
        List<int> tempIndeces = (sortMembers) ? CardLogic.MemberSort(groupedIndeces) : groupedIndeces;

        foreach (int tempData in tempIndeces)
        {
            lastId = CardLogic.DecodeCardGroupId(tempData, true);
            Card card = _CardPile[CardLogic.DecodeCardIndex(tempData)];

            if (prevGroupId != lastId)
            {
                // The first group skips the fit test and starts the top row, unless it is the
                // butaw group, which is tested like any other. Every later group is tested again,
                // so a narrow group can return to the top row after a wide one went to the bottom.
                if (prevGroupId != -1 || lastId == (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    int tempCount = CardLogic.CountGroupMembersById(tempIndeces, lastId);
                    float tempCardLen = (tempCount - 1) * spacing;
                    // The fit test uses the group's full width: a 3-card group at cursor x needs x
                    // + 70 + 50 to stay within Right. Butaws in caller order always go to the
                    // bottom row, which is how AutoArrange and ArrangeButaws put them on the butaw
                    // line.
                    if ((rightAnchor.x + groupSpacing + tempCardLen) > cardBounds.Right
                        || (lastId == (byte)CardLogic.GroupMethods.EXCLUDE && !sortMembers))
                    {
                        goingRight = false;
                        if (leftAnchor.x != cardBounds.Left)
                        {
                            leftAnchor.x += groupSpacing;
                        }
                    }
                    else
                    {
                        goingRight = true;
                        if (rightAnchor.x != cardBounds.Left)
                        {
                            rightAnchor.x += groupSpacing;
                        }
                    }
                }
                prevGroupId = lastId;
                // The colour is decided once per group from its first card: player one's own
                // groups by size and meld status, and cards in meld areas by their remaining
                // skips.
                if (colorizeGroups && lastId != (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    if (card._Area == (byte)CardLogic.CardAreas.P1_HAND && !_isSpectator)
                    {
                        skinColor = GetSkinColor(
                            CardLogic.DetachGroupById(tempIndeces, CardLogic.CypherGroupId(lastId)));
                    }
                    else if (CardLogic.IsDropArea(card._Area) && card._Skips > 0)
                    {
                        skinColor = Card.SkinColors.SAPAW;
                    }
                    else
                    {
                        skinColor = Card.SkinColors.DEFAULT;
                    }
                }
            }
            card.SetOnTop();
            card.UnselectCard();
            card.MoveAndScale((goingRight) ? rightAnchor : leftAnchor, cardScale, animate);
            if (colorizeGroups)
            {
                if (lastId != (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    card.ColorizeCard(skinColor);
                }
                else
                {
                    card.ColorizeCard();
                }
            }
            else
            {
                card.ColorizeCard();
            }
            // The first butaw card's x becomes the start of the butaw row, so later picks and
            // ArrangeButaws line up from there.
            if (lastId == (byte)CardLogic.GroupMethods.EXCLUDE && sortCount == 1)
            {
                sortCount++;
                _butawAnchor.Left = (goingRight) ? rightAnchor.x : leftAnchor.x;
            }
            if (regroup)
            {
                card._GroupId = lastId;
            }
            // Advances the active row's cursor; butaw cards use the wider step.
            totalSpacing = (lastId == (byte)CardLogic.GroupMethods.EXCLUDE) ? exceptSpacing : spacing;
            if (goingRight)
            {
                rightAnchor.x += totalSpacing;
            }
            else
            {
                leftAnchor.x += totalSpacing;
            }
        }
    }

    /// <summary>
    /// Lays an opponent's hand, or a spectator's view of player one, at small scale 15 apart.
    /// Player two's row is right-aligned, ending at Right. The others start at Left on the top row.
    /// </summary>
    private void ArrangePlayerHand(int player, bool animate = true)
    {
        List<int> tempIndeces;
        Vector3 targetPos = Vector3.zero;
        float tempSpacing = Mathf.Ceil(_CardSpacing * _CardScaleSmall.x);

        switch (player)
        {
            case 2:
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P2_HAND);
                targetPos = new Vector3(_p2HandAnchor.Right - (tempSpacing * (tempIndeces.Count - 1)), _p2HandAnchor.Top);
                break;
            case 3:
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P3_HAND);
                targetPos = new Vector3(_p3HandAnchor.Left, _p3HandAnchor.Top);
                break;
            default:
                targetPos = new Vector3(_p1HandAnchor.Left, _p1HandAnchor.Top);
                tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND);
                break;
        }
        foreach (int tempIdx in tempIndeces)
        {
            Card card = _CardPile[tempIdx];
            card.SetOnTop();
            card.MoveAndScale(targetPos, _CardScaleSmall, animate);
            targetPos.x += tempSpacing;
        }
    }

    /// <summary>
    /// End-of-game reveal of a hand given as encoded groups, placed in the given order on the
    /// hand's bottom row. Groups of three or more are coloured secret meld or meld by IsSecretMeld;
    /// smaller groups and butaws stay default. Every player except a normal player one is also
    /// flipped face up with animation.
    /// </summary>
    public void ArrangeAndRevealEndGameCards(List<int> groupedIndeces, int player)
    {
        Vector3 targetPos = Vector3.zero;
        Vector3 targetScale = (IsNormalPlayer(player)) ? _CardScaleLarge : _CardScaleMedium;
        float tempSpacing = Mathf.Ceil(_CardSpacing * targetScale.x);
        switch (player)
        {
            case 1:
                targetPos = new Vector3(_p1HandAnchor.Left, _p1HandAnchor.Bottom);
                break;
            case 2:
                targetPos = new Vector3(_p2HandAnchor.Right - (tempSpacing * (groupedIndeces.Count - 1)), _p2HandAnchor.Bottom);
                break;
            case 3:
                targetPos = new Vector3(_p3HandAnchor.Left, _p3HandAnchor.Bottom);
                break;
        }

        int tempGroupId = -1;
        Card.SkinColors skinColor = Card.SkinColors.DEFAULT;
        foreach (int tempData in groupedIndeces)
        {
            int tempCardIdx = CardLogic.DecodeCardIndex(tempData);
            int curGroupId = CardLogic.DecodeCardGroupId(tempData, true);

            if (tempGroupId != curGroupId)
            {
                int tempCount = 0;
                if (curGroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    tempCount = CardLogic.CountGroupMembersById(groupedIndeces, curGroupId);
                }

                if (tempCount > 2)
                {
                    List<int> groupIndeces = CardLogic.DetachGroupById(groupedIndeces, CardLogic.CypherGroupId(curGroupId));
                    skinColor = (CardLogic.IsSecretMeld(groupIndeces)) ? Card.SkinColors.SECRET : Card.SkinColors.MELD;
                }
                else
                {
                    skinColor = Card.SkinColors.DEFAULT;
                }
                tempGroupId = curGroupId;
            }
            Card card = _CardPile[tempCardIdx];
            card.SetOnTop();
            card.MoveAndScale(targetPos, targetScale);
            card.ColorizeCard(skinColor);

            targetPos.x += tempSpacing;
        }
        if (!IsNormalPlayer(player))
        {
            FlipHand(player, true, false);
        }
    }

    /// <summary>
    /// Stacks a pile on its single anchor point in Order sequence, so the highest Order is drawn on
    /// top. Other areas are ignored. For the deck, the displayed count is refreshed as well.
    /// </summary>
    private void ArrangePile(byte area, bool animate)
    {
        if (area == (byte)CardLogic.CardAreas.DECK_PILE || area == (byte)CardLogic.CardAreas.DUMP_PILE)
        {
            Vector3 targetPos = (area == (byte)CardLogic.CardAreas.DUMP_PILE)
                ? new Vector3(_dumpAnchor.Left, _dumpAnchor.Top) : new Vector3(_deckAnchor.Left, _deckAnchor.Top);
            List<int> tempIndeces = GetPileIndeces(area);
            Card card = null;

            foreach (int tempIdx in tempIndeces)
            {
                card = _CardPile[tempIdx];
                card.SetOnTop();
                card.ColorizeCard();
                card.MoveAndScale(targetPos, _CardScaleLarge, animate);
            }
            if (area == (byte)CardLogic.CardAreas.DECK_PILE)
            {
                UpdateDeckCount(tempIndeces.Count);
            }
        }
    }

    /// <summary>
    /// End-of-game view of both piles at large scale, 25 apart.
    /// </summary>
    public void RevealEndPile()
    {
        float cardSpacing = Mathf.Ceil(_CardSpacing * _CardScaleLarge.x);
        RevealDeckPile(cardSpacing, _CardScaleLarge);
        RevealDumpPile(cardSpacing, _CardScaleLarge);
    }

    /// <summary>
    /// Opens the dump overlay and fans the dump pile across it, 44 apart and oldest first; the top
    /// card gets the chow tint.
    /// </summary>
    public void ViewDumpPile()
    {
        float cardSpacing = Mathf.Ceil(_CardSpacing * _CardScaleLarge.x * _p1ButawSpacingFactor);
        _ViewDump.transform.SetAsLastSibling();
        _ViewDump.SetActive(true);
        RevealPile((byte)CardLogic.CardAreas.DUMP_PILE, _viewDumpAnchor.Left, _viewDumpAnchor.Bottom, cardSpacing, _CardScaleLarge);
    }
    /// <summary>
    /// Only asks the listener to close the view. CloseDumpPile restacks the cards and hides the
    /// overlay.
    /// </summary>
    public void OnCloseDumpClick()
    {
        _responseData.Action = Actions.HIDE_DUMP_PILE;
        _responseData.Data = string.Empty;
        _onCardAction.Invoke(_responseData);
    }

    /// <summary>
    /// Restacks the dump pile at its point without tweening, then hides the overlay.
    /// </summary>
    public void CloseDumpPile()
    {
        ArrangePile((byte)CardLogic.CardAreas.DUMP_PILE, false);
        _ViewDump.SetActive(false);
    }

    public void CloseDeckPile()
    {
        ArrangePile((byte)CardLogic.CardAreas.DECK_PILE, false);
    }

    /// <summary>
    /// Fans the deck leftwards, ending at the deck point. It starts at Left - 25 * (count - 1) and
    /// walks down from the top card, so the top card is leftmost. The bottom card lands on the
    /// anchor, is drawn above the rest and gets the chow tint. With 10 cards, the row spans Left -
    /// 225 to Left.
    /// </summary>
    private void RevealDeckPile(float cardSpacing, Vector3 cardScale)
    {
        Vector3 targetPos = new Vector3(_deckAnchor.Left, _deckAnchor.Top);
        List<int> tempIndeces = GetPileIndeces((byte)CardLogic.CardAreas.DECK_PILE);
        Card card = null;
        int tempCount = tempIndeces.Count;
        targetPos.x -= (cardSpacing * (tempCount - 1));

        for (int i = tempCount - 1; i >= 0; i--)
        {
            card = _CardPile[tempIndeces[i]];
            card.SetOnTop();
            card.FlipUp(false);
            card.ColorizeCard();
            card.MoveAndScale(targetPos, cardScale);
            targetPos.x += cardSpacing;
        }
        if (card != null)
        {
            card.ColorizeCard(Card.SkinColors.CHOW);
        }
    }

    /// <summary>
    /// Fans the dump pile rightwards from its point without tweening, oldest first. The top card
    /// ends rightmost and gets the chow tint.
    /// </summary>
    private void RevealDumpPile(float cardSpacing, Vector3 cardScale)
    {
        Vector3 targetPos = new Vector3(_dumpAnchor.Left, _dumpAnchor.Top);
        List<int> tempIndeces = GetPileIndeces((byte)CardLogic.CardAreas.DUMP_PILE);
        Card card = null;
        foreach (int tempIdx in tempIndeces)
        {
            card = _CardPile[tempIdx];
            card.SetOnTop();
            card.FlipUp(false);
            card.ColorizeCard();
            card.MoveAndScale(targetPos, cardScale, false);
            targetPos.x += cardSpacing;
        }
        if (card != null)
        {
            card.ColorizeCard(Card.SkinColors.CHOW);
        }
    }

    /// <summary>
    /// General form of the dump fan, used by the overlay. It starts at the given point, steps right
    /// by cardSpacing without tweening, and tints the last (top) card.
    /// </summary>
    private void RevealPile(byte area, float anchorX, float anchorY, float cardSpacing, Vector3 cardScale)
    {
        Vector3 targetPos = new Vector3(anchorX, anchorY);
        List<int> tempIndeces = GetPileIndeces(area);
        Card card = null;
        foreach (int tempIdx in tempIndeces)
        {
            card = _CardPile[tempIdx];
            card.SetOnTop();
            card.FlipUp(false);
            card.ColorizeCard();
            card.MoveAndScale(targetPos, cardScale, false);
            targetPos.x += cardSpacing;
        }
        if (card != null)
        {
            card.ColorizeCard(Card.SkinColors.CHOW);
        }
    }

    /// <summary>
    /// Re-lays player one's butaws in value order along the butaw row and tags them all with the
    /// exclude group. Because sortMembers is false, the first card goes to the bottom-row cursor,
    /// which already sits at the butaw row's Left. So no gap is added, and the cards step 44 apart.
    /// </summary>
    private void ArrangeButaws()
    {
        List<int> tempIndeces = GetButawIndeces();
        List<int> cardData = CardLogic.EncodeCards(tempIndeces, (byte)CardLogic.GroupMethods.EXCLUDE);
        ArrangeCards(cardData, _butawAnchor, _CardScaleLarge, false, true, false);
    }
    #endregion

    /// <summary>
    /// Shows the value on the table and reports it as UPDATE_THV, with the value as text.
    /// </summary>
    private void UpdateHandsValue(int value)
    {
        _TableController.UpdateHandsValue(value);
        _responseData.Action = Actions.UPDATE_THV;
        _responseData.Data = value.ToString();
        _onCardAction.Invoke(_responseData);
    }

    private void UpdateDeckCount(int value)
    {
        _TableController.UpdateDeckCount(value);
    }

    #region GAME ASSERTION
    /// <summary>
    /// Checks a move against the current card areas. Nothing is changed except for CHOW, where the
    /// cards are appended to the caller's targetIndeces list. Any index outside the pile makes the
    /// move invalid. PICK only compares the first index with the deck top. The other moves need
    /// every card in the player's hand plus a meld: the cards themselves for DROP, the merged
    /// target for SAPAW, and the dump top with the cards for CHOW.
    /// </summary>
    public bool IsValidCardAction(GameAction.GameActions gameAction, List<int> cardIndeces, int player, List<int> targetIndeces = null)
    {
        bool isValid = false;
        byte targetArea = CardLogic.GetCardAreaByPlayer(player);
        bool idxCheck = true;
        foreach (int cardIdx in cardIndeces)
        {
            if (!IsValidCardIdx(cardIdx))
            {
                idxCheck = false;
                break;
            }
        }
        if (idxCheck)
        {
            switch (gameAction)
            {
                case GameAction.GameActions.PICK:
                    // The deck top is the card with the highest Order. An empty deck gives -1,
                    // which no valid index equals.
                    isValid = (GetPileTopIdx(true) == cardIndeces[0]);
                    break;
                case GameAction.GameActions.DUMP:
                    isValid = AreaContainsCards(targetArea, cardIndeces);
                    break;
                case GameAction.GameActions.DROP:
                    if (AreaContainsCards(targetArea, cardIndeces))
                    {
                        List<int> groupedIndeces = CardLogic.GroupCards(cardIndeces, CardLogic.GroupMethods.BEST);
                        isValid = CardLogic.IsMeld(groupedIndeces);
                    }
                    break;
                case GameAction.GameActions.SAPAW:
                    if (AreaContainsCards(targetArea, cardIndeces) && targetIndeces != null)
                    {
                        List<int> groupedIndeces = CardLogic.GroupCards(targetIndeces, CardLogic.GroupMethods.BEST);
                        isValid = CardLogic.IsMeld(groupedIndeces);
                    }
                    break;
                case GameAction.GameActions.CHOW:
                    if (AreaContainsCards(targetArea, cardIndeces) && GetPileTopIdx(false) == targetIndeces[0] && targetIndeces.Count == 1)
                    {
                        targetIndeces.AddRange(cardIndeces);
                        List<int> groupedIndeces = CardLogic.GroupCards(targetIndeces, CardLogic.GroupMethods.BEST);
                        isValid = CardLogic.IsMeld(groupedIndeces);
                    }
                    break;
            }
        }
        return isValid;
    }

    private bool IsValidCardIdx(int cardIdx)
    {
        return (cardIdx >= 0 && cardIdx < _CardPile.Length);
    }

    /// <summary>
    /// Player one when not spectating: the only case animated as the local player's own hand.
    /// </summary>
    private bool IsNormalPlayer(int player)
    {
        return (player == 1 && !_isSpectator);
    }
    #endregion

    #region GETTERS
    /// <summary>
    /// True for an empty list; otherwise every index must be in the area.
    /// </summary>
    private bool AreaContainsCards(byte area, List<int> cardIndeces)
    {
        bool containsCards = true;
        List<int> tempList = GetCardIndecesFromArea(area);
        foreach (int tempCardIdx in cardIndeces)
        {
            if (tempList.IndexOf(tempCardIdx) == -1)
            {
                containsCards = false;
                break;
            }
        }
        return containsCards;
    }
    
    /// <summary>
    /// Scans the pile in index order. It returns plain indices or, with encode, each card's encoded
    /// form, as CardLogic grouping and ArrangeCards expect. excludeIndeces removes cards by plain
    /// index.
    /// </summary>
    private List<int> GetCardIndecesFromArea(byte area, bool encode = false, List<int> excludeIndeces = null)
    {
        List<int> tempIndeces = new List<int>() { };
        foreach (Card card in _CardPile)
        {
            bool includeIndex = false;
            if (card._Area == area)
            {
                includeIndex = true;
                if (excludeIndeces != null)
                {
                    includeIndex = excludeIndeces.IndexOf(card._Value - 1) == -1;
                }
            }
            if (includeIndex)
            {
                tempIndeces.Add((encode) ? card.EncodeCard() : card._Value - 1);
            }
        }
        return tempIndeces;
    }

    /// <summary>
    /// Every card in the pile with this group id, whatever its area.
    /// </summary>
    private List<int> GetCardIndecesByGroupId(byte groupId, bool encode = false)
    {
        List<int> tempIndeces = new List<int>() { };
        foreach (Card card in _CardPile)
        {
            if (card._GroupId == groupId)
            {
                tempIndeces.Add((encode) ? card.EncodeCard() : card._Value - 1);
            }
        }
        return tempIndeces;
    }
    /// <summary>
    /// Same filter, limited to the given card indices, e.g. player one's hand only.
    /// </summary>
    private List<int> GetCardIndecesByGroupId(int groupId, List<int> cardIndeces, bool encode = false)
    {
        List<int> tempIndeces = new List<int>() { };
        foreach (int tempIdx in cardIndeces)
        {
            Card card = _CardPile[tempIdx];
            if (card._GroupId == groupId)
            {
                tempIndeces.Add((encode) ? card.EncodeCard() : card._Value - 1);
            }
        }
        return tempIndeces;
    }

    /// <summary>
    /// Returns a pile's card indices from bottom to top. Each card gets a numeric key built as
    /// text: 10 + Order, followed by the index in two digits, so Order 3 of card 7 gives 1307.
    /// Sorting the keys sorts by Order, then by index, and the last two digits are read back as the
    /// index. For Orders 0 to 89 the Order part is always two digits.
    /// </summary>
    private List<int> GetPileIndeces(byte area)
    {
        List<int> tempList = new List<int>();
        List<int> finalIndeces = new List<int>();
        foreach (Card card in _CardPile)
        {
            if (card._Area == area)
            {
                tempList.Add(Convert.ToInt32((10 + card._Order).ToString() + StringUtils.NormalizeDigits(card._Value - 1, 2)));
            }
        }
        tempList.Sort();
        foreach (int tempIdx in tempList)
        {
            finalIndeces.Add(StringUtils.RightParseInt(tempIdx.ToString(), 2));
        }
        return finalIndeces;
    }
    /// <summary>
    /// Index of the top card of the deck or, with deck false, of the dump pile. It is -1 when the
    /// pile is empty.
    /// </summary>
    public int GetPileTopIdx(bool deck = true)
    {
        List<int> pileIndeces = (deck) ? GetPileIndeces((byte)CardLogic.CardAreas.DECK_PILE) : GetPileIndeces((byte)CardLogic.CardAreas.DUMP_PILE);
        return (pileIndeces.Count > 0) ? pileIndeces[pileIndeces.Count - 1] : -1;
    }

    /// <summary>
    /// Player one's hand cards in the exclude group. They are value-sorted by default, or left in
    /// pile order when only the count matters.
    /// </summary>
    private List<int> GetButawIndeces(bool sortCards = true)
    {
        List<int> tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND);
        tempIndeces = GetCardIndecesByGroupId((byte)CardLogic.GroupMethods.EXCLUDE, tempIndeces);
        return (sortCards) ? CardLogic.ValueSort(tempIndeces) : tempIndeces;
    }

    /// <summary>
    /// Distinct group ids in a player's meld area. Each one is also the index of that meld's
    /// representative card.
    /// </summary>
    private List<int> GetDroppedMeldGroupIds(int player)
    {
        byte area = CardLogic.GetCardAreaByPlayer(player, false);
        return CardLogic.GetDistinctGroupIds(GetCardIndecesFromArea(area, true));
    }

    private void SetCardGroupOnTop(int groupId)
    {
        List<int> cardIndeces = GetCardIndecesByGroupId((byte)groupId);
        SetCardGroupOnTop(cardIndeces);
    }

    private void SetCardGroupOnTop(List<int> cardIndeces)
    {
        foreach (int tempIdx in cardIndeces)
        {
            _CardPile[tempIdx].SetOnTop();
        }
    }

    /// <summary>
    /// clearSapawColor is passed on to each card.
    /// </summary>
    private void ColorizeCardGroup(List<int> cardIndeces, Card.SkinColors skinColor, bool clearSapawColor = false)
    {
        foreach (int tempIdx in cardIndeces)
        {
            _CardPile[tempIdx].ColorizeCard(skinColor, clearSapawColor);
        }
    }

    /// <summary>
    /// Colour by group size: one card is default and two cards are group. Three or more become meld
    /// or secret meld when IsMeld holds, and group otherwise. An empty list stays default.
    /// </summary>
    private Card.SkinColors GetSkinColor(List<int> groupedIndeces)
    {
        Card.SkinColors skinColor = Card.SkinColors.DEFAULT;
        if (groupedIndeces.Count == 1)
        {
            skinColor = Card.SkinColors.DEFAULT;
        }
        else if (groupedIndeces.Count == 2)
        {
            skinColor = Card.SkinColors.GROUP;
        }
        else if (groupedIndeces.Count > 2)
        {
            if (CardLogic.IsMeld(groupedIndeces))
            {
                skinColor = CardLogic.IsSecretMeld(groupedIndeces) ? Card.SkinColors.SECRET : Card.SkinColors.MELD;
            }
            else
            {
                skinColor = Card.SkinColors.GROUP;
            }
        }
        return skinColor;
    }

    /// <summary>
    /// Copies each card's group, area, order and skips into the cached state list and returns that
    /// same list, so a caller holding it sees later refreshes. Value keeps whatever it last held.
    /// </summary>
    public List<CardState> GetCardPileState()
    {
        int stateLength = _CardPile.Length;
        for (int j = 0; j < stateLength; j++)
        {
            Card card = _CardPile[j];
            CardState cardState = _cardPileState[j];
            cardState.GroupId = card._GroupId;
            cardState.Area = card._Area;
            cardState.Order = card._Order;
            cardState.Skips = card._Skips;
        }
        return _cardPileState;
    }

    /// <summary>
    /// A grouped card in player one's hand selects its whole group. Anything else, including a
    /// butaw, selects only itself. The list is empty when nothing is selected.
    /// </summary>
    public List<int> GetSelectedCardIndeces()
    {
        List<int> selectedIndeces = new List<int>();
        if (_selectedIdx >= 0)
        {
            Card card = _CardPile[_selectedIdx];
            if (card._Area == (byte)CardLogic.CardAreas.P1_HAND && card._GroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
            {
                selectedIndeces = GetCardIndecesByGroupId((byte)card._GroupId);
            }
            else
            {
                selectedIndeces = new List<int>() { _selectedIdx };
            }
        }
        return selectedIndeces;
    }

    /// <summary>
    /// Returns the selection only when CardLogic allows merging it with the target group, or with
    /// an empty list when no target is given. Otherwise it returns an empty list.
    /// </summary>
    public List<int> GetValidSelectedCardIndeces(int targetGroupId = -1)
    {
        List<int> selectedIndeces = new List<int>();
        List<int> targetIndeces = new List<int>();
        if (_selectedIdx >= 0)
        {
            selectedIndeces = GetSelectedCardIndeces();
            if (targetGroupId >= 0)
            {
                targetIndeces = GetCardIndecesByGroupId((byte)targetGroupId);
            }
            if (!CardLogic.IsMergeable(selectedIndeces, targetIndeces))
            {
                selectedIndeces = new List<int>();
            }
        }
        return selectedIndeces;
    }

    /// <summary>
    /// Hand or meld-area anchor for players 1 to 3. Any other number yields the deck anchor.
    /// </summary>
    private Bounds2D GetCardAnchorByPlayer(int player, bool handsArea = true)
    {
        Bounds2D targetAnchor = _deckAnchor;
        switch (player)
        {
            case 1:
                targetAnchor = (handsArea) ? _p1HandAnchor : _p1DropAnchor;
                break;
            case 2:
                targetAnchor = (handsArea) ? _p2HandAnchor : _p2DropAnchor;
                break;
            case 3:
                targetAnchor = (handsArea) ? _p3HandAnchor : _p3DropAnchor;
                break;
        }
        return targetAnchor;
    }

    public byte GetCardAreaById(int cardIdx)
    {
        return _CardPile[cardIdx]._Area;
    }

    /// <summary>
    /// Members of the group the target card belongs to, plus the new cards, sorted ascending so
    /// element 0 is the smallest index.
    /// </summary>
    public List<int> MergeIndecesToMeld(List<int> cardIndeces, byte targetIdx)
    {
        List<int> mergedIndeces = GetCardIndecesByGroupId((byte)_CardPile[targetIdx]._GroupId);
        mergedIndeces.AddRange(cardIndeces);
        mergedIndeces.Sort();
        return mergedIndeces;
    }

    public int GetDeckCount()
    {
        return GetCardIndecesFromArea((byte)CardLogic.CardAreas.DECK_PILE).Count;
    }

    public int GetDumpCount()
    {
        return GetCardIndecesFromArea((byte)CardLogic.CardAreas.DUMP_PILE).Count;
    }

    /// <summary>
    /// Best possible butaw value of player one's hand, whatever grouping the player has made.
    /// CalculateRawHandsValue instead keeps the player's own groups.
    /// </summary>
    public int GetEffectiveHandsValue()
    {
        List<int> sortedIndeces = CardLogic.GroupCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND), CardLogic.GroupMethods.BEST);
        return CardLogic.CountButawValue(sortedIndeces, true);
    }
    #endregion

    #region GAME-PLAY ACTIONS
    /// <summary>
    /// Changes the highlighted selection; selectIdx is a group id for grouped cards or a card index
    /// for a butaw. The old selection's glow and all meld highlights are cleared. A grouped new
    /// selection is raised, with its glow widened to cover every member. The listener is told of
    /// every change, including -1.
    /// </summary>
    public void SelectCards(int selectIdx, bool silent = false)
    {
        if (selectIdx != _selectedIdx)
        {
            if (_selectedIdx >= 0)
            {
                // The glow sits on the group's representative card, found through the group id, or
                // on the card itself for a butaw.
                int tempIdx = (_CardPile[_selectedIdx]._GroupId != (byte)CardLogic.GroupMethods.EXCLUDE) 
                    ? _CardPile[_selectedIdx]._GroupId : _selectedIdx;
                _CardPile[tempIdx].UnselectCard();
                UnhighlightSmartActions();
            }
            if (selectIdx >= 0)
            {
                if (!silent)
                {
                    _soundClipManager.PlaySound("CARD_SELECT");
                }
                int tempCount = 1;
                if (_CardPile[selectIdx]._GroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    List<int> tempIndeces = CardLogic.GroupCards(GetCardIndecesByGroupId((byte)selectIdx), CardLogic.GroupMethods.BEST, true);
                    tempCount = tempIndeces.Count;
                    SetCardGroupOnTop(CardLogic.DecodeCardIndeces(tempIndeces));
                }
                _CardPile[selectIdx].SelectCard(GetGlowWidth(tempCount), false);
            }
            _selectedIdx = selectIdx;
            OnCardSelected(selectIdx);
        }
    }

    /// <summary>
    /// Glows every meld on the table that the current selection can be added to, and shows player
    /// one's drop guides if the selection is itself a meld. Returns whether either happened.
    /// </summary>
    public bool HighlightSmartActions()
    {
        bool isEnabled = false;
        List<int> selectedIndeces = GetSelectedCardIndeces();
        List<int> meldGroupIds = GetDroppedMeldGroupIds(1);
        meldGroupIds.AddRange(GetDroppedMeldGroupIds(2));
        meldGroupIds.AddRange(GetDroppedMeldGroupIds(3));

        foreach (int groupId in meldGroupIds)
        {
            List<int> targetIndeces = GetCardIndecesByGroupId((byte)groupId);
            if (CardLogic.IsMergeable(selectedIndeces, targetIndeces))
            {
                _CardPile[groupId].SelectCard(GetGlowWidth(targetIndeces.Count), true);
                isEnabled = true;
            }
        }
        if (CardLogic.IsMeld(CardLogic.GroupCards(selectedIndeces, CardLogic.GroupMethods.BEST)))
        {
            _TableController._P1DropPanel.ShowGuides(true, String.Empty, true);
            isEnabled = true;
        }
        return isEnabled;
    }
    
    /// <summary>
    /// Clears every meld glow, the drop guides and the dump panel glow.
    /// </summary>
    public void UnhighlightSmartActions()
    {
        List<int> meldGroupIds = GetDroppedMeldGroupIds(1);
        meldGroupIds.AddRange(GetDroppedMeldGroupIds(2));
        meldGroupIds.AddRange(GetDroppedMeldGroupIds(3));

        foreach (int groupId in meldGroupIds)
        {
            _CardPile[groupId].UnselectCard();
        }
        _TableController._P1DropPanel.ShowGuides(false, String.Empty, true);
        _TableController._DumpPanel.SetGlow(false);
    }

    /// <summary>
    /// Moves the drop-target glow to a new group; the exclude group never glows. hitGroupId is not
    /// stored here; CheckDragHit stores it.
    /// </summary>
    private void HighlightHitCards(int hitGroupId)
    {
        if (hitGroupId != _hitGroupId)
        {
            if (_hitGroupId >= 0 && _hitGroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
            {
                _CardPile[_hitGroupId].UnselectCard();
            }
            if (hitGroupId >= 0 && hitGroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
            {
                int memberCount = 1;
                if (_CardPile[hitGroupId]._GroupId != (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    List<int> tempIndeces = GetCardIndecesByGroupId((byte)hitGroupId);
                    memberCount = tempIndeces.Count;
                }
                _CardPile[hitGroupId].SelectCard(GetGlowWidth(memberCount), true);
            }
        }
    }

    /// <summary>
    /// The glow covers a fanned group at large scale. One card gives width - 1; three 90-wide cards
    /// give 90 + 2 * 25 - 1 = 139.
    /// </summary>
    private float GetGlowWidth(int members)
    {
        return (members == 1) ? (_cardSize.x - 1) : (_cardSize.x + (((members - 1) * _CardSpacing) - 1));
    }

    /// <summary>
    /// Moves the dragged cards by the gesture offset and keeps them inside player one's hand band.
    /// A butaw moves alone. A grouped card moves its whole group, whose members are looked up once
    /// when the drag switches to that group.
    /// </summary>
    private void DragCards(Card draggedCard, int draggedIdx, Vector3 offsetPos)
    {
        Vector3 rawPos;
        if (draggedCard._GroupId == (byte)CardLogic.GroupMethods.EXCLUDE)
        {
            rawPos = draggedCard.transform.localPosition + offsetPos;
            draggedCard.transform.localPosition = ClampToP1Hand(rawPos);
            if (_draggedIdx != draggedIdx)
            {
                _draggedIdx = draggedIdx;
                draggedCard.SetOnTop();
            }
        }
        else
        {
            if (_draggedIdx != draggedCard._GroupId)
            {
                _draggedIdx = draggedCard._GroupId;
                List<int> tempIndeces = CardLogic.GroupCards(GetCardIndecesByGroupId((byte)_draggedIdx), CardLogic.GroupMethods.BEST, true);
                _draggedIndeces = CardLogic.DecodeCardIndeces(tempIndeces);
            }

            int drogCount = _draggedIndeces.Count;
            int index = 1;
            foreach (int cardIdx in _draggedIndeces)
            {
                Card card = _CardPile[cardIdx];
                rawPos = card.transform.localPosition + offsetPos;
                // Each member is clamped with offsets so the group fits as a whole. Member k of n
                // keeps 25 * (k - 1) from Left and 25 * (n - k) from Right, e.g. the first of
                // three stops 50 short of Right.
                card.transform.localPosition = ClampToP1Hand(rawPos,
                    _CardSpacing * (index - 1), _CardSpacing * (drogCount - index));
                index++;
            }
        }
    }

    /// <summary>
    /// z is always zero; x and y are limited to the hand band.
    /// </summary>
    private Vector3 ClampToP1Hand(Vector2 dragPos, float offsetLeft = 0, float offsetRight = 0)
    {
        Vector3 finalPos = Vector3.zero;
        finalPos.x = Mathf.Clamp(dragPos.x, _p1HandAnchor.Left + offsetLeft, _p1HandAnchor.Right - offsetRight);
        finalPos.y = Mathf.Clamp(dragPos.y, _p1HandAnchor.Bottom, _p1HandAnchor.Top);
        return finalPos;
    }

    /// <summary>
    /// Finds the group the dragged card overlaps. Cards being dragged are left out, and overlap is
    /// tested against _CardPile[_draggedIdx] only. The distinct group ids of the hit cards are
    /// collected and the smallest wins, so one drop target is chosen even when several overlap.
    /// </summary>
    private void CheckDragHit()
    {
        List<int> rawHits = new List<int>();
        List<int> tempList = (_draggedIndeces.Count > 0) ? _draggedIndeces : new List<int>() { _draggedIdx };
        List<int> tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND, false, tempList);
        foreach (int tempIdx in tempIndeces)
        {
            if (tempIdx != _draggedIdx)
            {
                if (_CardPile[_draggedIdx].IsOverlapping(_CardPile[tempIdx].GetRectTransform()))
                {
                    if (rawHits.IndexOf(_CardPile[tempIdx]._GroupId) == -1)
                    {
                        rawHits.Add(_CardPile[tempIdx]._GroupId);
                    }
                }
            }
        }
        rawHits.Sort();
        int smallestHitIdx = (rawHits.Count > 0) ? rawHits[0] : -1;
        HighlightHitCards(smallestHitIdx);
        _hitGroupId = smallestHitIdx;
    }

    /// <summary>
    /// Finishes a drag on touch end. With no target, a single card becomes its own group where it
    /// was released; a butaw thereby leaves the butaw row, which closes up. Dropping on a butaw
    /// turns every dragged card into a butaw. Dropping on a group merges the two, regroups them by
    /// BEST and lays them out from the target's position with new group ids. A dragged group with
    /// no target stays where it was released.
    /// </summary>
    private void ProcessDragHit()
    {
        if (_draggedIdx != -1)
        {
            SelectCards(-1);
            HighlightHitCards(-1);
            bool isButaw = (_CardPile[_draggedIdx]._GroupId == (byte)CardLogic.GroupMethods.EXCLUDE);
            if (_hitGroupId == -1 && _draggedIndeces.Count <= 1)
            {
                _soundClipManager.PlaySound("CARD_DROP");
                _CardPile[_draggedIdx]._GroupId = _draggedIdx;
                if (isButaw)
                {
                    ArrangeButaws();
                }
            }
            else
            {
                List<int> tempList;
                // A hit id equal to EXCLUDE means the drag ended on a butaw card.
                if (_hitGroupId == (byte)CardLogic.GroupMethods.EXCLUDE)
                {
                    tempList = (_draggedIndeces.Count > 0) ? _draggedIndeces : new List<int>() { _draggedIdx };
                    foreach (int tempIdx in tempList)
                    {
                        _CardPile[tempIdx]._GroupId = (byte)CardLogic.GroupMethods.EXCLUDE;
                    }
                    ArrangeButaws();
                    _soundClipManager.PlaySound("CARD_SORT");
                }
                else if (_hitGroupId >= 0)
                {
                    Vector3 hitPos = _CardPile[_hitGroupId].transform.localPosition;

                    tempList = (_draggedIndeces.Count > 0) ? _draggedIndeces : new List<int>() { _draggedIdx };
                    // The target group's members are added and the combined set is regrouped with
                    // encoding, as ArrangeCards expects.
                    tempList.AddRange(GetCardIndecesByGroupId((byte)_hitGroupId));
                    tempList = CardLogic.GroupCards(tempList, CardLogic.GroupMethods.BEST, true);
                    // The bounds start at the target's own position and have a single y, so the
                    // merged group is laid along that line up to the hand's right edge.
                    ArrangeCards(tempList, new Bounds2D
                    {
                        Top = hitPos.y,
                        Left = hitPos.x,
                        Bottom = hitPos.y,
                        Right = _p1HandAnchor.Right
                    }, _CardScaleLarge, false, true, true);

                    if (isButaw)
                    {
                        ArrangeButaws();
                    }
                    _soundClipManager.PlaySound("CARD_SORT");
                }
                else
                {
                    _soundClipManager.PlaySound("CARD_DROP");
                }
            }
            CalculateRawHandsValue();
            _draggedIdx = -1;
            _draggedIndeces = new List<int>();
            _hitGroupId = -1;
        }
    }

    /// <summary>
    /// Double tap: splits a face-up group in player one's hand into single-card groups, laid in a
    /// row from the representative's position. It then recounts the hand and reselects the tapped
    /// card alone.
    /// </summary>
    private void UngroupCards(int selectedIdx)
    {
        Card card = _CardPile[selectedIdx];
        int groupId = card._GroupId;
        if (card._FlippedUp && card._Area == (byte)CardLogic.CardAreas.P1_HAND
            && groupId != (byte)CardLogic.GroupMethods.EXCLUDE)
        {
            List<int> tempList = CardLogic.GroupCards(GetCardIndecesByGroupId((byte)groupId), CardLogic.GroupMethods.BEST, true);
            int tempCount = tempList.Count;
            if (tempCount > 1)
            {
                Vector3 tempPos = _CardPile[groupId].transform.localPosition;
                // Members spread wider than the hand's normal step: ceil(25 * 1.75) + 25 = 69.
                // Three cards span 138, and the start moves left so the last card stays within
                // Right.
                float tempSpacing = Mathf.Ceil(_CardSpacing * _p1ButawSpacingFactor) + _CardSpacing;
                float tempLen = tempSpacing * (tempCount - 1);
                if ((tempPos.x + tempLen) > _p1HandAnchor.Right)
                {
                    tempPos.x = _p1HandAnchor.Right - tempLen;
                }
                foreach (int tempData in tempList)
                {
                    int tempIdx = CardLogic.DecodeCardIndex(tempData);
                    Card currCard = _CardPile[tempIdx];
                    currCard._GroupId = tempIdx;
                    currCard.SetOnTop();
                    currCard.MoveAndScale(tempPos, _CardScaleLarge);
                    currCard.ColorizeCard();
                    tempPos.x += tempSpacing;
                }
                _soundClipManager.PlaySound("CARD_SORT");
                CalculateRawHandsValue();
                SelectCards(-1);
                // Clearing first makes SelectCards run even if selectedIdx is already the selected
                // id. silent avoids a second select sound.
                SelectCards(selectedIdx, true);
            }
        }
    }

    /// <summary>
    /// Sums the butaw value of player one's hand group by group, as the player arranged it. Each
    /// group counts as a meld only if IsMeld holds for it.
    /// </summary>
    private void CalculateRawHandsValue()
    {
        List<int> tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND);
        List<int> groupIds = new List<int>();
        foreach (int tempIdx in tempIndeces)
        {
            int curGroupId = _CardPile[tempIdx]._GroupId;
            if (groupIds.IndexOf(curGroupId) == -1)
            {
                groupIds.Add(curGroupId);
            }
        }
        int tempValue = 0;
        foreach (int tempGroupId in groupIds)
        {
            List<int> groupedIndeces = CardLogic.GroupCards(
                GetCardIndecesByGroupId((byte)tempGroupId, tempIndeces), CardLogic.GroupMethods.BEST, true);
            tempValue += CardLogic.CountButawValue(groupedIndeces, CardLogic.IsMeld(groupedIndeces));
        }
        UpdateHandsValue(tempValue);
    }

    /// <summary>
    /// True if player one's hand, without the given cards, would have a best-grouping butaw value
    /// of zero.
    /// </summary>
    public bool IsTongitsAfterDump(List<int> dumpIdx)
    {
        List<int> tempIndeces = GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND, false, dumpIdx);
        return CardLogic.CountButawValue(CardLogic.GroupCards(tempIndeces, CardLogic.GroupMethods.BEST, false), true) == 0;
    }

    /// <summary>
    /// A zero butaw value gives NORMAL. Within that, an empty grouped list gives MANDATORY, and one
    /// or two entries give JOKER. Any positive value stays IDLE.
    /// </summary>
    public ActionStates GetTongitsState()
    {
        ActionStates tongitsState = ActionStates.IDLE;
        List<int> groupedIndeces = CardLogic.GroupCards(GetCardIndecesFromArea((byte)CardLogic.CardAreas.P1_HAND), CardLogic.GroupMethods.BEST);
        int butawValue = CardLogic.CountButawValue(groupedIndeces, true);
        if (butawValue == 0)
        {
            tongitsState = ActionStates.TONGITS_NORMAL;
            if (groupedIndeces.Count == 0)
            {
                tongitsState = ActionStates.TONGITS_MANDATORY;
            }
            else if (groupedIndeces.Count <= 2)
            {
                tongitsState = ActionStates.TONGITS_JOKER;
            }
        }
        return tongitsState;
    }
    #endregion

    #region GESTURE HANDLER
    /// <summary>
    /// Routes each card gesture: touch began selects, a move drags, and touch ended finishes a drag
    /// or, on a multi-click, ungroups.
    /// </summary>
    private void OnCardGesture(Card.CardGestureData cardGestureData)
    {
        switch (cardGestureData.Gesture)
        {
            case Card.Gestures.TOUCH_ENDED:
                OnCardClick(cardGestureData);
                break;
            case Card.Gestures.TOUCH_BEGAN:
                OnCardTouch(cardGestureData);
                break;
            case Card.Gestures.TOUCH_MOVED:
                OnCardDrag(cardGestureData);
                break;
        }
    }

    /// <summary>
    /// A click count of 1 completes a drag; any other count ungroups the touched card's group.
    /// </summary>
    private void OnCardClick(Card.CardGestureData cardGestureData)
    {
        if (!_isSpectator)
        {
            if (cardGestureData.ClickCount == 1)
            {
                ProcessDragHit();
            }
            else
            {
                UngroupCards(cardGestureData.CardIdx);
            }
        }
    }

    /// <summary>
    /// Face-up cards: player one's hand selects the group (the representative id, or the card
    /// itself for a butaw), meld areas report the group id, and the dump pile reports the card. A
    /// face-down deck card reports its index. Other cases do nothing.
    /// </summary>
    private void OnCardTouch(Card.CardGestureData cardGestureData)
    {
        if (!_isSpectator)
        {
            Card card = _CardPile[cardGestureData.CardIdx];
            if (card._FlippedUp)
            {
                int groupId = (_CardPile[cardGestureData.CardIdx]._GroupId != (byte)CardLogic.GroupMethods.EXCLUDE) 
                    ? _CardPile[cardGestureData.CardIdx]._GroupId : cardGestureData.CardIdx;
                switch (card._Area)
                {
                    case (byte)CardLogic.CardAreas.P1_HAND:
                        SelectCards(groupId);
                        break;
                    case (byte)CardLogic.CardAreas.P1_DROP:
                    case (byte)CardLogic.CardAreas.P2_DROP:
                    case (byte)CardLogic.CardAreas.P3_DROP:
                        OnCardSelected(groupId);
                        break;
                    case (byte)CardLogic.CardAreas.DUMP_PILE:
                        OnCardSelected(cardGestureData.CardIdx);
                        break;
                }
            }
            else if (card._Area == (byte)CardLogic.CardAreas.DECK_PILE)
            {
                OnCardSelected(cardGestureData.CardIdx);
            }
        }
    }

    /// <summary>
    /// Only face-up cards in player one's own hand can be dragged. Each move checks the drop target
    /// again.
    /// </summary>
    private void OnCardDrag(Card.CardGestureData cardGestureData)
    {
        if (!_isSpectator)
        {
            Card card = _CardPile[cardGestureData.CardIdx];
            if (card._Area == (byte)CardLogic.CardAreas.P1_HAND && card._FlippedUp)
            {
                DragCards(card, cardGestureData.CardIdx,
                new Vector3(cardGestureData.DragPos.x, cardGestureData.DragPos.y));
                CheckDragHit();
            }
        }
    }

    /// <summary>
    /// Reports a tapped card or group to the listener as CARD_SELECTED, with the index as text.
    /// </summary>
    private void OnCardSelected(int cardIdx)
    {
        _responseData.Action = Actions.CARD_SELECTED;
        _responseData.Data = cardIdx.ToString();
        _onCardAction.Invoke(_responseData);
    }
    #endregion
}
