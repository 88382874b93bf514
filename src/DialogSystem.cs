using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// The dialog box on this object: shows the lines one at a time, a click on the box shows the next.
/// </summary>
public class DialogSystem : MonoBehaviour, IPointerClickHandler
{
    [Header("UI")]
    [SerializeField] private TextMeshProUGUI dialogText;

    private string[] lines = new string[0];
    private int lineIndex;
    private Action onFinished;

    /// <summary>
    /// A new dialog replaces one still running, callback included.
    /// </summary>
    public void StartDialogueWithLines(string[] newLines, Action onFinished = null)
    {
        lines = newLines;
        lineIndex = 0;
        this.onFinished = onFinished;

        gameObject.SetActive(true);
        dialogText.text = lines[0];
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        lineIndex++;
        if (lineIndex < lines.Length)
        {
            dialogText.text = lines[lineIndex];
            return;
        }

        // Hidden before the callback runs, so a dialog started from it stays shown.
        Action finished = onFinished;
        onFinished = null;
        gameObject.SetActive(false);
        finished?.Invoke();
    }
}
