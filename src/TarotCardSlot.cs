/*
 * Drop target holding at most one card: dropping a TarotCard onto a free slot reparents it,
 * centres its anchors and pivot, animates it in through PlaceInSlot and raises OnCardPlaced.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TarotCardSlot : MonoBehaviour, IDropHandler
{
    public TarotCard PlacedCard { get; private set; }

    [HideInInspector]
    public UnityEvent<TarotCardSlot> OnCardPlaced = new UnityEvent<TarotCardSlot>();

    public bool IsOccupied => PlacedCard != null;

    /// <summary>
    /// Records the card without moving it or raising OnCardPlaced.
    /// </summary>
    public void ForcePlace(TarotCard card)
    {
        PlacedCard = card;
    }

    public TarotCard Release()
    {
        TarotCard released = PlacedCard;
        PlacedCard = null;
        return released;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Drops on a taken slot and drags of anything but a card are ignored.
        if (IsOccupied) return;

        TarotCard card = eventData.pointerDrag?.GetComponent<TarotCard>();
        if (card == null) return;

        PlacedCard = card;

        card.transform.SetParent(transform, true);

        RectTransform cardRect = card.GetComponent<RectTransform>();

        cardRect.anchorMin = new Vector2(0.5f, 0.5f);
        cardRect.anchorMax = new Vector2(0.5f, 0.5f);
        cardRect.pivot = new Vector2(0.5f, 0.5f);

        card.PlaceInSlot();

        OnCardPlaced.Invoke(this);
    }
}
