using UnityEngine;

/// <summary>
/// The tarot table: deals each card under the deck its data in a fan and turns a card face up once
/// a slot takes it.
/// </summary>
public class TarotManager : MonoBehaviour
{
    [Header("Стол")]
    [SerializeField] private Canvas rootCanvas;
    [SerializeField] private Transform deck;
    [SerializeField] private TarotCardSlot[] slots;

    [Header("Карты")]
    [SerializeField] private TarotCardData[] cardsData;
    // Degrees between the two outer cards of the fan.
    [SerializeField] private float fanSpread = 30f;

    private void Awake()
    {
        TarotCard[] cards = deck.GetComponentsInChildren<TarotCard>(true);
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].Initialize(cardsData[i], rootCanvas, deck);

            // Evenly around 0, so the middle card stands straight.
            float share = cards.Length > 1 ? (float)i / (cards.Length - 1) - 0.5f : 0f;
            cards[i].SetFanAngle(share * fanSpread);
        }

        foreach (TarotCardSlot slot in slots)
            slot.OnCardPlaced.AddListener(placed => placed.PlacedCard.Flip());
    }

    /// <summary>
    /// Frees every slot and sends its card back to the deck face down.
    /// </summary>
    public void ResetForCurrentCharacter()
    {
        foreach (TarotCardSlot slot in slots)
        {
            TarotCard card = slot.Release();
            if (card != null)
                card.ResetToPosition();
        }
    }
}
