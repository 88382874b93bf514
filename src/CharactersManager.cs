using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's candidates and which of them is studied now.
/// </summary>
public class CharactersManager : MonoBehaviour
{
    public static CharactersManager Instance;

    [Header("Кандидаты")]
    [SerializeField] private List<CharacterData> characters = new List<CharacterData>();
    [SerializeField] private int currentIndex = 0;

    private void Awake()
    {
        // A second instance never replaces the first.
        if (Instance == null) Instance = this;
    }

    /// <summary>
    /// Null when there is no candidate at the current index; the callers warn then.
    /// </summary>
    public CharacterData GetCurrentCharacter()
    {
        if (currentIndex < 0 || currentIndex >= characters.Count)
            return null;

        return characters[currentIndex];
    }
}
