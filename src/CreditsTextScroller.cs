/*
 * Scrolls a TextMeshPro text upward like film credits by moving its RectTransform's anchored y at
 * scrollSpeed units per second, starting from startY. When y reaches endY the scroll either stops
 * or, with loop set, jumps back to startY and keeps going. Awake finds the text and its
 * RectTransform, and Start copies creditsContent into the text, resets the position and starts
 * playing if playOnStart is set. Update checks only isPlaying, so PlayCredits and StopCredits can
 * pause and resume the scroll at any point.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Скроллит текст вверх как в классических титрах.
/// Вешается на любой GameObject с TextMeshProUGUI.
/// Текст задаётся в инспекторе — можно менять без кода.
/// </summary>
public class CreditsTextScroller : MonoBehaviour
{
    [Header("Текст титров")]
    public TextMeshProUGUI creditsText;
    [TextArea(5, 20)]
    public string creditsContent;

    [Header("Настройки движения")]
    public float scrollSpeed = 50f;
    public float startY = -600f;
    public float endY = 800f;

    [Header("Поведение")]
    public bool playOnStart = true;
    public bool loop = false;

    private RectTransform textRect;
    private bool isPlaying = false;

    private void Awake()
    {
        // Falls back to a TextMeshProUGUI on this GameObject; if there is none, textRect stays
        // null and both Update and ResetCredits do nothing.
        if (creditsText == null)
            creditsText = GetComponent<TextMeshProUGUI>();

        if (creditsText != null)
            textRect = creditsText.GetComponent<RectTransform>();
    }

    private void Start()
    {
        if (creditsText != null)
            creditsText.text = creditsContent;

        ResetCredits();

        if (playOnStart)
            PlayCredits();
    }

    private void Update()
    {
        if (!isPlaying || textRect == null) return;

        // Movement is scaled by frame time: with the defaults of 50 per second from -600 to 800,
        // one pass covers 1400 units in about 28 seconds.
        textRect.anchoredPosition += Vector2.up * scrollSpeed * Time.deltaTime;

        // The check runs after the move, so the text can pass endY by up to one frame's step
        // before it resets or stops.
        if (textRect.anchoredPosition.y >= endY)
        {
            if (loop)
            {
                ResetCredits();
                PlayCredits();
            }
            else
            {
                StopCredits();
            }
        }
    }

    public void PlayCredits() => isPlaying = true;
    public void StopCredits() => isPlaying = false;

    public void ResetCredits()
    {
        if (textRect != null)
            textRect.anchoredPosition = new Vector2(textRect.anchoredPosition.x, startY);
    }

    /// <summary>
    /// Resetting leaves isPlaying unchanged, so a running scroll restarts from startY and a stopped
    /// one stays where it is.
    /// </summary>
    public void SetCreditsText(string newText)
    {
        creditsContent = newText;
        if (creditsText != null)
            creditsText.text = creditsContent;
        ResetCredits();
    }
}
