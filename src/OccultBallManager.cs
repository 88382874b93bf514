/*
 * Builds the crystal-ball question screen for the character returned by CharactersManager: there
 * is one button per close person, labelled with that person's role. A click hides the question
 * panel and shows the answer panel with that person's answer. ResetForCurrentCharacter puts the
 * panels back in the question state, clears the old answer and rebuilds the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class OccultBallManager : MonoBehaviour
{
    [Header("UI")]
    public GameObject questionPanel;
    public GameObject answerPanel;

    [Header("Текст ответа")]
    public TextMeshProUGUI answerText;

    [Header("3 кнопки ролей")]
    public Button[] roleButtons = new Button[3];

    private void Start()
    {
        answerPanel.SetActive(false);
        questionPanel.SetActive(true);

        SetupButtons();
    }

    public void SetupButtons()
    {
        CharacterData current = CharactersManager.Instance.GetCurrentCharacter();
        // With no current character it returns early, so the buttons keep their previous labels
        // and listeners.
        if (current == null)
        {
            Debug.LogWarning("Текущий персонаж не найден!");
            return;
        }

        for (int i = 0; i < roleButtons.Length; i++)
        {
            Button btn = roleButtons[i];
            if (btn == null) continue;

            // Clearing the old listeners first stops repeated setups from stacking several
            // ShowAnswer calls on a single click.
            btn.onClick.RemoveAllListeners();

            // For example, a character with two close people and three buttons hides button index
            // 2. Close people beyond the number of buttons get no button.
            if (i >= current.closePeoples.Length)
            {
                btn.gameObject.SetActive(false);
                continue;
            }

            ClosePeople people = current.closePeoples[i];
            TextMeshProUGUI label = btn.GetComponentInChildren<TextMeshProUGUI>();
            if (label != null) label.text = people.role;
            // The lambda captures this local, so each button shows the answer string read during
            // this setup.
            string answer = people.answer;
            btn.onClick.AddListener(() => ShowAnswer(answer));
            // The button is turned back on because a setup for an earlier character with fewer
            // close people may have hidden it.
            btn.gameObject.SetActive(true);
        }
    }

    private void ShowAnswer(string answer)
    {
        answerPanel.SetActive(true);
        questionPanel.SetActive(false);

        if (answerText != null)
            answerText.text = answer;
    }

    public void ResetForCurrentCharacter()
    {
        if (answerPanel != null) answerPanel.SetActive(false);
        if (questionPanel != null) questionPanel.SetActive(true);
        if (answerText != null) answerText.text = "";
        SetupButtons();
    }
}
