/*
 * Asset holding a card's name, face sprite and tooltip description.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewTarotCard", menuName = "Tarot/Card")]
public class TarotCardData : ScriptableObject
{
    public string cardName;
    public Sprite cardSprite;

    [Header("Значение")]
    public string baseDescription;
}
