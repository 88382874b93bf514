/*
 * A clickable UI element that makes its Graphic color pulse between the original color and
 * highlightColor until it is first clicked. On that click it restores the original color and
 * reports its TriggerType to TutorialManager.Instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialTrigger : MonoBehaviour, IPointerClickHandler
{
    public enum TriggerType
    {
        OccultBar,
        TarotCards,
        OuijaPlanchette,
        Dosie,
    }

    [SerializeField] private TriggerType triggerType;

    private bool triggered = false;
    private Graphic graphic;
    private Color originalColor;
    [SerializeField] private Color highlightColor = new Color(1f, 0.85f, 0.2f, 1f);
    [SerializeField] private float pulseSpeed = 2f;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
        if (graphic != null)
            originalColor = graphic.color;
    }

    private void Update()
    {
        if (triggered || graphic == null) return;

        // The sine's range of -1 to 1 is mapped to 0 to 1 for Lerp. With pulseSpeed 2, one full
        // pulse takes π seconds, about 3.14.
        float t = (Mathf.Sin(Time.time * pulseSpeed) + 1f) * 0.5f;
        graphic.color = Color.Lerp(originalColor, highlightColor, t);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Later clicks are ignored, so each trigger reports only once.
        if (triggered) return;
        triggered = true;

        if (graphic != null)
            graphic.color = originalColor;

        // With no manager instance, the click still stops the pulsing but nothing gets reported.
        TutorialManager.Instance?.OnTriggerEntered(triggerType);
    }
}
