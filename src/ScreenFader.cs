/*
 * Fades a full-screen image's alpha between clear and opaque over fadeDuration, starting clear;
 * callers yield on FadeOut or FadeIn, and the first instance to wake becomes Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public static ScreenFader Instance;

    [SerializeField] private float fadeDuration = 0.4f;
    [SerializeField] private Image fadeImage;
    
    private void Awake()
    {
        if (!Instance)
            Instance = this;
        
        SetAlpha(0f);
    }

    public IEnumerator FadeOut()
    {
        yield return Fade(0f, 1f);
    }

    public IEnumerator FadeIn()
    {
        yield return Fade(1f, 0f);
    }

    private IEnumerator Fade(float from, float to)
    {
        float elapsed = 0f;
        SetAlpha(from);

        // A fadeDuration of zero or less skips the loop and sets the end alpha at once; an elapsed
        // time past the duration is harmless because Mathf.Lerp clamps t to 0..1.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            SetAlpha(Mathf.Lerp(from, to, elapsed / fadeDuration));
            yield return null;
        }

        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        Color c = fadeImage.color;
        c.a = alpha;
        fadeImage.color = c;
    }
}
