/*
 * A UI card that shows its face or back, animates moves, scaling and two-stage flips through tween
 * components, and turns pointer input into gesture events for a single listener. Pointer down,
 * drag and up all write into one shared CardGestureData and invoke _onCardGesture, so
 * SetGestureListener must run before any input reaches the card. A flip is two 90-degree
 * rotations: OnCardFlipComplete ends the first, swaps face and back while the card is edge-on, and
 * starts the second. TouchLock blocks all pointer handling until a coroutine clears it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Card : JalraNix.MonoActorBase, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    /// <summary>
    /// Each card reuses one instance of this for every event it raises. CardIdx is always _Value -
    /// 1.
    /// </summary>
    [Serializable]
    public class CardGestureData
    {
        public Card.Gestures    Gesture;
        public int              CardIdx;
        public Vector2          DragPos;
        public Vector2          PointerTouchOffset;
        public int              ClickCount;

        public CardGestureData()
        {
            this.Reset();
        }

        public void Reset()
        {
            Gesture = Gestures.DEFAULT;
            CardIdx = 0;
            DragPos = Vector2.zero;
            PointerTouchOffset = Vector2.zero;
            ClickCount = 0;
        }
    }

    public enum Gestures
    {
        DEFAULT = 0,
        TOUCH_BEGAN = 1,
        TOUCH_MOVED = 2,
        TOUCH_ENDED = 3
    }

    public enum SkinColors
    {
        DEFAULT = 0,
        MELD = 1,
        SECRET = 2,
        GROUP = 3,
        SAPAW = 4,
        CHOW = 5
    }

    private class CardGestureEvent : UnityEvent<Card.CardGestureData> { }

    [SerializeField]
    private GameObject              _CardBack;
    [SerializeField]
    private GameObject              _CardFace;
    [SerializeField]
    private GameObject              _CardGlow;
    [SerializeField]
    private JalraNix.UI.TweenScaleUI _tweenScale;
    [SerializeField]
    private JalraNix.UI.TweenPositionUI _tweenPosition;
    [SerializeField]
    private JalraNix.UI.TweenRotateVerticalUI _tweenRotation;
    [SerializeField]
    private Image                   _CardBackSkin;

    public int                      _Value;
    public int                      _GroupId;
    public int                      _Skips;
    public int                      _Order;
    public bool                     _FlippedUp;
    /// <summary>
    /// ResetCard restores 80. OnPointerUp only reports a double click when this is 81.
    /// </summary>
    public byte                     _Area = 80;

    [SerializeField]
    private float                   _TouchSensitivity = 0.3f;
    private CardGestureData         _cardGestureData = new CardGestureData();
    private CardGestureEvent        _onCardGesture;
    private RectTransform           _rect;
    private RectTransform           _cardFaceRect;
    private RectTransform           _glowRect;
    private Image                   _cardFaceSkin;
    private JalraNix.UI.TweenColorImage _glowTweener;
    /// <summary>
    /// Awake captures the glow's starting size. SelectCard replaces only x, so the height always
    /// stays as captured.
    /// </summary>
    private Vector2                 _glowWidth;
    private Color                   _colorDefault = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color                   _colorMeld = new Color(0.51f, 0.95f, 0.39f, 1.0f);
    private Color                   _colorSecret = new Color(0.32f, 1.0f, 1.0f, 1.0f);
    private Color                   _colorGroup = new Color(0.7f, 0.7f, 0.7f, 1.0f);
    private Color                   _colorSapaw = new Color(1.0f, 0.95f, 0.47f, 1.0f);
    private Color                   _colorChow = new Color(1.0f, 0.62f, 1.0f, 1.0f);
    /// <summary>
    /// Holds the last requested colour, even when ColorizeCard did not apply it.
    /// </summary>
    private SkinColors              _skinColor = SkinColors.DEFAULT;
    private float                   _prevClickTime;
    private float                   _prevTouchTime;
    private bool                    _touchLocked;


    /// <summary>
    /// Caches components from the child objects. The glow size is read here, so its layout must be
    /// final before Awake.
    /// </summary>
    private void Awake()
    {
        _rect = this.GetComponent<RectTransform>();
        _cardFaceRect = _CardFace.GetComponent<RectTransform>();
        _cardFaceSkin = _CardFace.GetComponent<Image>();
        _glowRect = _CardGlow.GetComponent<RectTransform>();
        _glowTweener = _CardGlow.GetComponent<JalraNix.UI.TweenColorImage>();
        _glowWidth = new Vector2(_glowRect.rect.width, _glowRect.rect.height);
    }


    /// <summary>
    /// Animates only when the face is down. In every other case the state is set at once, including
    /// an animated call on a card already face up. The event id tells OnCardFlipComplete which
    /// stage has finished.
    /// </summary>
    public void FlipUp(bool animate = true)
    {
        if (_FlippedUp == false && animate == true)
        {
            _tweenRotation._TweenEventId = "CARD_FLIP_UP";
            RotateCard(true);
        }
        else
            ForceFlipCard(true);
    }

    public void FlipDown(bool animate = true)
    {
        if (_FlippedUp == true && animate == true)
        {
            _tweenRotation._TweenEventId = "CARD_FLIP_DOWN";
            RotateCard(true);
        }
        else
            ForceFlipCard(false);
    }

    /// <summary>
    /// Keeps _FlippedUp and the active states of face and back in agreement.
    /// </summary>
    private void ForceFlipCard(bool flipUp)
    {
        _FlippedUp = flipUp;
        _CardFace.SetActive(_FlippedUp);
        _CardBack.SetActive(!_FlippedUp);
    }

    /// <summary>
    /// True starts the first half of a flip (+90, linear). False starts the second half from
    /// OnCardFlipComplete (-90, easeOutSine).
    /// </summary>
    private void RotateCard(bool clockwise = true)
    {
        if (clockwise)
        {
            _tweenRotation.RotateTo = +90.0f;
            _tweenRotation._TweenEaseType = LeanTweenType.linear;
        }
        else
        {
            _tweenRotation.RotateTo = -90.0f;
            _tweenRotation._TweenEaseType = LeanTweenType.easeOutSine;
        }

        _tweenRotation.enabled = true;
    }

    /// <summary>
    /// When animated, the target goes to the tween component and the component is enabled.
    /// OnCardScaleComplete disables it again.
    /// </summary>
    public void ScaleCard(Vector3 scaleTo, bool animate = true)
    {
        if (animate)
        {
            _tweenScale._ScaleTo = scaleTo;
            _tweenScale.enabled = true;
        }
        else
            this.transform.localScale = scaleTo;
    }

    public void MoveCard(Vector3 moveTo, bool animate = true)
    {
        if (animate)
        {
            _tweenPosition.MoveTo = moveTo;
            _tweenPosition.enabled = true;
        }
        else
            this.transform.localPosition = moveTo;
    }

    public void MoveAndScale(Vector3 moveTo, Vector3 scaleTo, bool animate = true)
    {
        ScaleCard(scaleTo, animate);
        MoveCard(moveTo, animate);
    }

    public void CancelCardTween()
    {
        _tweenPosition.StopTween();
        _tweenScale.StopTween();
        _tweenRotation.StopTween();
    }

    /// <summary>
    /// Leaves the component disabled until the next animated MoveCard enables it.
    /// </summary>
    public void OnCardMoveComplete()
    {
        _tweenPosition.enabled = false;
    }

    public void OnCardScaleComplete()
    {
        _tweenScale.enabled = false;
    }

    /// <summary>
    /// Trace for FlipUp on a face-down card: CARD_FLIP_UP rotates +90. Its completion shows the
    /// face, sets CARD_FLIP and rotates -90. That completion clears the id. If _FlippedUp already
    /// matches when a first stage ends, no second stage runs. Any other id does nothing.
    /// </summary>
    public void OnCardFlipComplete()
    {
        switch (_tweenRotation._TweenEventId)
        {
            case "CARD_FLIP_UP":
            {
                // Disabling first means the enable inside RotateCard switches the component from
                // off to on.
                _tweenRotation.enabled = false;
                if (_FlippedUp == false)
                {
                    ForceFlipCard(true);
                    _tweenRotation._TweenEventId = "CARD_FLIP";
                    RotateCard(false);
                }
            } break;

            case "CARD_FLIP_DOWN":
            {
                _tweenRotation.enabled = false;
                if (_FlippedUp == true)
                {
                    ForceFlipCard(false);
                    _tweenRotation._TweenEventId = "CARD_FLIP";
                    RotateCard(false);
                }
            } break;

            case "CARD_FLIP":
            {
                _tweenRotation._TweenEventId = string.Empty;
                _tweenRotation.enabled = false;
            } break;
        }
    }

    /// <summary>
    /// Every event overwrites the same object. A listener that keeps the reference will see later
    /// gestures' values.
    /// </summary>
    private void RaiseCardGestureEvent(Gestures gesture, int cardIdx, Vector2 dragPos, Vector2 pointerTouchOffet, int clickCount = 0)
    {
        _cardGestureData.Gesture = gesture;
        _cardGestureData.CardIdx = cardIdx;
        _cardGestureData.DragPos = dragPos;
        _cardGestureData.PointerTouchOffset = pointerTouchOffet;
        _cardGestureData.ClickCount = clickCount;
        _onCardGesture.Invoke(_cardGestureData);
    }

    /// <summary>
    /// _prevClickTime updates on every unlocked up, so each quick up after the first reports 2.
    /// With sensitivity 0.3, ups at 1.0 and 1.2 report 1 and then 2, provided _Area is 81.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (_touchLocked == false)
        {
            int clickCount = 1;
            float now = Time.time;
            if (now - _prevClickTime < _TouchSensitivity && _Area == 81)
                clickCount = 2;

            _prevClickTime = now;
            RaiseCardGestureEvent(Gestures.TOUCH_ENDED, _Value - 1, Vector2.zero, Vector2.zero, clickCount);
        }
    }

    /// <summary>
    /// The press point, in the card's local space, becomes PointerTouchOffset. _prevTouchTime
    /// updates even when TOUCH_BEGAN is skipped. With 0.3, downs at 1.0, 1.5 and 2.0 raise only the
    /// first, because each gap of 0.5 is under 0.6.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (_touchLocked == false)
        {
            Vector2 dragPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out dragPos);
            float now = Time.time;
            if (now - _prevTouchTime > _TouchSensitivity * 2.0f)
            {
                RaiseCardGestureEvent(Gestures.TOUCH_BEGAN, _Value - 1, Vector2.zero, dragPos);
            }

            _prevTouchTime = now;
        }
    }

    /// <summary>
    /// Subtracts the offset stored by the last raised event. After a down at local (20,-10), a drag
    /// point of (35,-4) gives DragPos (15,6). The offset passes through unchanged. TOUCH_ENDED
    /// stores a zero offset.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (_touchLocked == false)
        {
            Vector2 dragPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out dragPos);
            RaiseCardGestureEvent(Gestures.TOUCH_MOVED, _Value - 1, dragPos - _cardGestureData.PointerTouchOffset, _cardGestureData.PointerTouchOffset);
        }
    }

    /// <summary>
    /// Each call starts its own coroutine, so an earlier call's coroutine can unlock before a later
    /// call's delay ends. ResetCard(true) also clears the lock.
    /// </summary>
    public void TouchLock(float delay = 0.9f)
    {
        _touchLocked = true;
        StartCoroutine(DelayedTouchUnlock(delay));
    }

    private IEnumerator DelayedTouchUnlock(float delay)
    {
        yield return new WaitForSeconds(delay);
        _touchLocked = false;
    }

    /// <summary>
    /// Compares the zero-based value with the group id. After ResetCard the group id is 99.
    /// </summary>
    public bool IsBaseCard()
    {
        return ((_Value - 1) == _GroupId);
    }

    public RectTransform GetRectTransform()
    {
        return _rect;
    }

    public float GetTweenPositionDuration()
    {
        return _tweenPosition._Duration;
    }

    /// <summary>
    /// Both rectangles use this card's face size, shrunk by 10 on each axis, with local positions
    /// as corners. The result only holds when both cards share a parent. For a 100x140 face the
    /// size is 90x130, so cards at x 0 and 85 overlap, and cards at 0 and 95 do not.
    /// </summary>
    public bool IsOverlapping(RectTransform other)
    {
        float width = (_cardFaceRect.rect.width - 10.0f);
        float height = (_cardFaceRect.rect.height - 10.0f);

        Rect userRect = new Rect(_rect.localPosition.x, _rect.localPosition.y, width, height);
        Rect otherRect = new Rect(other.localPosition.x, other.localPosition.y, width, height);

        return userRect.Overlaps(otherRect);
    }

    /// <summary>
    /// Only the first call creates the event and adds a listener. Later calls change nothing, even
    /// when the first call passed null.
    /// </summary>
    public void SetGestureListener(UnityAction<CardGestureData> onCardGesture)
    {
        if (_onCardGesture == null)
        {
            _onCardGesture = new CardGestureEvent();
            if (onCardGesture != null)
            {
                _onCardGesture.RemoveAllListeners();
                _onCardGesture.AddListener(onCardGesture);
            }
        }
    }

    /// <summary>
    /// Clears grouping and placement state only. The value, flip state, colour and glow stay as
    /// they are, and the touch lock clears only on a full reset.
    /// </summary>
    public void ResetCard(bool fullReset = false)
    {
        _GroupId = 99;
        _Skips = 0;
        _Order = 0;
        _Area = 80;
        if (fullReset)
        {
            _touchLocked = false;
        }
    }

    public void SetCardBackSkin(Sprite backSkin)
    {
        if (backSkin != null)
            _CardBackSkin.sprite = backSkin;
    }

    public void SetOnTop()
    {
        _rect.SetAsLastSibling();
    }

    /// <summary>
    /// Passes the zero-based value, matching CardIdx in gesture events.
    /// </summary>
    public int EncodeCard()
    {
        return CardLogic.EncodeCard(_GroupId, (_Value - 1), _Skips);
    }

    /// <summary>
    /// Does nothing while the glow is active, so a second call's width or colour is ignored until
    /// UnselectCard. A meld pulses white with alpha 1 to 0.6. Otherwise the glow pulses yellow with
    /// alpha 1 to 0.5.
    /// </summary>
    public void SelectCard(float glowWidth, bool isMeld = false)
    {
        if (_CardGlow.activeSelf == false)
        {
            _glowWidth.x = glowWidth;
            _glowRect.sizeDelta = _glowWidth;
            _glowTweener.ColorFrom = (isMeld == true) ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(1.0f, 1.0f, 0.0f, 1.0f);
            _glowTweener.ColorTo = (isMeld == true) ? new Color(1.0f, 1.0f, 1.0f, 0.6f) : new Color(1.0f, 1.0f, 0.0f, 0.5f);
            _glowTweener.enabled = true;
            _CardGlow.SetActive(true);
        }
    }

    public void UnselectCard()
    {
        _glowTweener.enabled = false;
        _CardGlow.SetActive(false);
    }

    /// <summary>
    /// Once SAPAW is applied, the next call leaves the face colour alone unless clearSapawColor is
    /// set, yet it still records its colour. So SAPAW, then MELD (no change), then GROUP ends grey.
    /// </summary>
    public void ColorizeCard(SkinColors skinColor = SkinColors.DEFAULT, bool clearSapawColor = false)
    {
        if (_skinColor != SkinColors.SAPAW || clearSapawColor == true)
        {
            switch (skinColor)
            {
                case SkinColors.GROUP: _cardFaceSkin.color = _colorGroup; break;
                case SkinColors.MELD: _cardFaceSkin.color = _colorMeld; break;
                case SkinColors.SECRET: _cardFaceSkin.color = _colorSecret; break;
                case SkinColors.SAPAW: _cardFaceSkin.color = _colorSapaw; break;
                case SkinColors.CHOW: _cardFaceSkin.color = _colorChow; break;
                default: _cardFaceSkin.color = _colorDefault; break;
            }
        }

        _skinColor = skinColor;
    }

    /// <summary>
    /// Stops at zero, and any negative value is reset to zero.
    /// </summary>
    public void DecrementSkips()
    {
        if (_Skips <= 0)
            _Skips = 0;
        else
            _Skips--;
    }
}
