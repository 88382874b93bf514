/*
 * Runs a UI tarot card that is dragged out of a fanned deck and dropped into a slot. Initialize
 * has to run before the first Update, since Update uses rectTransform and only Initialize assigns
 * it. Each frame the rotation sums the fan angle, an idle sine sway and a drag tilt, while scale
 * and shadow offset are animated with DOTween on hover, drag and placement. On a drop over a slot,
 * TarotCardSlot reparents the card and calls PlaceInSlot; otherwise OnEndDrag sends it back to the
 * deck. Flipping swaps in the face sprite, after which hovering shows a delayed tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup), typeof(RectTransform), typeof(Shadow))]
public class TarotCard : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image cardImage;
    [SerializeField] private Sprite cardBackSprite;
    [SerializeField] private float dragSmoothing = 18f;

    [Header("Idle sway")]
    [SerializeField] private float swayAmplitude = 4f;
    [SerializeField] private float swaySpeed = 1.2f;

    [Header("Z scale")]
    [SerializeField] private float hoverScale = 1.12f;
    [SerializeField] private float dragScale = 1.06f;
    [SerializeField] private float scaleDuration = 0.2f;

    [Header("Drag tilt")]
    [SerializeField] private float tiltStrength = 0.3f;
    [SerializeField] private float tiltSmoothing = 10f;
    [SerializeField] private float maxTilt = 20f;

    [Header("Drop shadow")]
    [SerializeField] private Color shadowColor = new Color(0, 0, 0, 0.5f);
    [SerializeField] private Vector2 shadowNormal = new Vector2(4, -4);
    [SerializeField] private Vector2 shadowHover = new Vector2(9, -9);
    [SerializeField] private Vector2 shadowDrag = new Vector2(16, -16);

    public TarotCardData Data { get; private set; }

    /// <summary>
    /// Static, so all cards share one pending tooltip call and a newer hover replaces the
    /// reference.
    /// </summary>
    private static LTDescr delay;

    private Canvas rootCanvas;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    private Shadow dropShadow;
    private Tween shadowTween;

    private Transform deckParent;
    /// <summary>
    /// Set only when a drag begins; until then it is zero, which ResetToPosition and ReturnToDeck
    /// would use.
    /// </summary>
    private Vector2 deckLocalPosition;
    private Vector2 dragTargetPosition;
    private Vector2 dragOffset;

    private bool isDragging;
    private bool isPlaced;
    private bool isFlipped;

    private float swayPhase;
    private float tiltAngle;
    private float tiltTarget;
    private float fanAngle;
    private float originalFanAngle;
    /// <summary>
    /// Eased each frame toward fanAngle, or toward zero while dragging, so a card straightens as it
    /// is picked up and swings back when dropped.
    /// </summary>
    private float currentFanAngle;

    public void Initialize(TarotCardData data, Canvas canvas, Transform deck)
    {
        Data = data;
        rootCanvas = canvas;
        deckParent = deck;
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        dropShadow = GetComponent<Shadow>();
        dropShadow.effectColor = shadowColor;
        dropShadow.effectDistance = shadowNormal;
        cardImage.sprite = cardBackSprite;
        // A random phase keeps cards in the same deck from swaying in step.
        swayPhase = Random.Range(0f, Mathf.PI * 2f);
    }

    public void SetFanAngle(float angle)
    {
        fanAngle = angle;
        originalFanAngle = angle;
        currentFanAngle = angle;
    }

    public void ResetToPosition(float duration = 0.4f)
    {
        // DOKill(true) completes running tweens first, so their end values are applied before the
        // new ones begin, and a running flip turns the card face up before it is reset face down.
        transform.DOKill(true);

        isPlaced = false;
        isFlipped = false;
        fanAngle = originalFanAngle;
        cardImage.sprite = cardBackSprite;
        TooltipSystem.Hide();

        // Keeping world position means the card starts from where it is on screen and the tween
        // below carries it back into the deck.
        transform.SetParent(deckParent, true);

        rectTransform
            .DOAnchorPos(deckLocalPosition, duration)
            .SetEase(Ease.OutBack);
        transform
            .DOScale(1f, duration)
            .SetEase(Ease.OutSine);

        AnimateShadow(shadowNormal);
    }

    private void Update()
    {
        currentFanAngle = Mathf.Lerp(
            currentFanAngle,
            isDragging ? 0f : fanAngle,
            Time.deltaTime * tiltSmoothing
        );

        // The sway is a sine of amplitude swayAmplitude degrees, so the default swings the card
        // between -4 and +4, and it stops while dragging.
        float sway = isDragging ? 0f
            : Mathf.Sin(Time.time * swaySpeed + swayPhase) * swayAmplitude;

        tiltAngle = Mathf.Lerp(tiltAngle, isDragging ? tiltTarget : 0f,
            Time.deltaTime * tiltSmoothing);

        rectTransform.localRotation = Quaternion.Euler(0f, 0f,
            currentFanAngle + sway + tiltAngle);

        // Position is driven here only while dragging, so placement and reset tweens are left
        // alone otherwise.
        if (!isDragging) return;

        rectTransform.anchoredPosition = Vector2.Lerp(
            rectTransform.anchoredPosition,
            dragTargetPosition,
            Time.deltaTime * dragSmoothing);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isDragging) return;

        if (!isPlaced)
        {
            transform.DOKill(true);
            transform.DOScale(hoverScale, scaleDuration).SetEase(Ease.OutBack);
            AnimateShadow(shadowHover);
        }

        if (isFlipped)
        {
            TooltipSystem.SetText(Data.cardName, Data.baseDescription);
            // The tooltip appears only after the pointer has stayed 0.5 seconds; OnPointerExit
            // cancels it.
            delay = LeanTween.delayedCall(0.5f, () => { TooltipSystem.Show(); });
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isDragging) return;

        if (!isPlaced)
        {
            transform.DOKill(true);
            transform.DOScale(1f, scaleDuration).SetEase(Ease.OutSine);
            AnimateShadow(shadowNormal);
        }

        if (isFlipped)
        {
            // Null until a turned card was hovered, e.g. when a card turns under the pointer.
            if (delay != null)
                LeanTween.cancel(delay.uniqueId);
            TooltipSystem.Hide();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (isPlaced) return;

        transform.DOKill(true);
        transform.DOScale(dragScale, scaleDuration).SetEase(Ease.OutSine);
        AnimateShadow(shadowDrag);

        deckLocalPosition = rectTransform.anchoredPosition;

        // Reparenting to the root canvas and moving to the last sibling draws the card above the
        // deck and slots while dragged.
        transform.SetParent(rootCanvas.transform, true);
        transform.SetAsLastSibling();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rootCanvas.transform as RectTransform,
            eventData.position,
            rootCanvas.worldCamera,
            out Vector2 localP);

        // The offset keeps the grab point under the pointer: a card at (100, 0) grabbed at local
        // (120, 10) gets offset (-20, -10), so a pointer at (220, 10) targets (200, 0).
        dragOffset = rectTransform.anchoredPosition - localP;
        dragTargetPosition = rectTransform.anchoredPosition;

        // Turning off raycasts lets the drop raycast find the slot under the card instead of the
        // card itself.
        canvasGroup.blocksRaycasts = false;
        isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isPlaced) return;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rootCanvas.transform as RectTransform,
            eventData.position,
            rootCanvas.worldCamera,
            out Vector2 localP);

        dragTargetPosition = localP + dragOffset;

        // Dragging right tilts clockwise: a delta of 10 pixels gives -3 degrees at strength 0.3,
        // clamped to plus or minus maxTilt.
        tiltTarget = Mathf.Clamp(-eventData.delta.x * tiltStrength,
            -maxTilt, maxTilt);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isPlaced) return;

        isDragging = false;

        transform.DOKill(true);
        transform.DOScale(1f, scaleDuration).SetEase(Ease.OutSine);
        AnimateShadow(shadowNormal);

        canvasGroup.blocksRaycasts = true;

        // A card dropped onto a slot has already been reparented and marked placed by PlaceInSlot,
        // because the drop event fires before end drag, so only a card still on the root canvas
        // returns to the deck.
        if (transform.parent == rootCanvas.transform)
        {
            ReturnToDeck();
        }
    }

    /// <summary>
    /// Unlike PlaceInSlot, this leaves the position where it is.
    /// </summary>
    public void Place()
    {
        isPlaced = true;
        isDragging = false;
        fanAngle = 0f;
        canvasGroup.blocksRaycasts = true;
        transform.DOKill(true);
        transform.DOScale(1f, scaleDuration).SetEase(Ease.OutSine);
        AnimateShadow(shadowNormal);
    }

    public void PlaceInSlot(float duration = 0.35f)
    {
        isPlaced = true;
        isDragging = false;
        fanAngle = 0f;
        canvasGroup.blocksRaycasts = true;

        transform.DOKill(true);

        // Zero anchored position is the slot's centre, because TarotCardSlot centres the anchors
        // and pivot before calling this.
        rectTransform
            .DOAnchorPos(Vector2.zero, duration)
            .SetEase(Ease.OutBack);

        transform
            .DOScale(1f, duration)
            .SetEase(Ease.OutBack);

        AnimateShadow(shadowNormal);
    }

    /// <summary>
    /// Moves back at once, with no tween.
    /// </summary>
    public void ReturnToDeck()
    {
        transform.SetParent(deckParent, true);
        rectTransform.anchoredPosition = deckLocalPosition;
    }

    public void SetData(TarotCardData data)
    {
        Data = data;
    }

    public void Flip(float duration = 0.6f)
    {
        // The card narrows to zero width, swaps to its face sprite at the midpoint, then widens
        // back; a duration of 0.6 gives two 0.3 second halves.
        float half = duration / 2f;

        transform.DOKill(true);

        transform
            .DOScaleX(0f, half)
            .SetEase(Ease.InSine)
            .OnComplete(() =>
            {
                cardImage.sprite = Data.cardSprite;
                isFlipped = true;

                transform
                    .DOScaleX(1f, half)
                    .SetEase(Ease.OutSine);
            });
    }

    /// <summary>
    /// The shadow tween has no transform target, so transform.DOKill leaves it running; the stored
    /// handle is how the previous one is stopped.
    /// </summary>
    private void AnimateShadow(Vector2 target)
    {
        shadowTween?.Kill();
        shadowTween = DOTween
            .To(() => dropShadow.effectDistance,
                v => dropShadow.effectDistance = v,
                target, scaleDuration)
            .SetEase(Ease.OutSine);
    }
}
