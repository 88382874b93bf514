/*
 * Spells a stored answer on a board by gliding the planchette from letter point to letter point
 * and writing each character into a text field. Awake indexes the inspector's letter points by
 * uppercase key, and Start wires the button and, one frame later, shows the current character's
 * question. A press fetches that character's answer, counts one use and runs a coroutine chain:
 * AnswerEnumerator waits, SpellWord walks the characters, and MoveToPoint eases toward each point.
 * The use count is static, so every instance shares it and only the two reset methods clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class OuijaPlanchetteController : MonoBehaviour
{
    [System.Serializable]
    public class LetterPoint
    {
        /// <summary>
        /// Matched case-insensitively, since Awake uppercases it, but SpellWord looks up one
        /// character at a time, so only single-character entries are ever reached.
        /// </summary>
        public string letter;
        public Transform point;
    }

    [Header("Letter Points")]
    public List<LetterPoint> letterPoints = new List<LetterPoint>();
    private Dictionary<string, Transform> letterDictionary;

    [Header("Planchette")]
    public Transform planchetteTransform;

    [Header("UI")]
    public TextMeshProUGUI questionText;
    public TextMeshProUGUI outputText;
    public Button ouijaButton;

    [Header("Settings")]
    public float moveSpeed = 2f;
    public float waitTime = 0.5f;
    public float delayBeforeAnswer = 0.3f;

    [Header("Use Limit")]
    public int maxUsesPerGame = 2;

    private Coroutine runningRoutine;
    private string preparedAnswer = "";
    private bool isWriting = false;

    /// <summary>
    /// Static, so it counts presses across all instances and is left unchanged by Awake and
    /// ResetForCurrentCharacter.
    /// </summary>
    private static int usesThisGame = 0;

    private void Awake()
    {
        // With no planchette assigned, this object itself is moved.
        if (planchetteTransform == null)
            planchetteTransform = transform;

        letterDictionary = new Dictionary<string, Transform>();

        // Entries with no point or an empty letter are skipped; when two letters give the same key
        // after uppercasing, e.g. 'a' and 'A', the first entry in the list wins.
        foreach (LetterPoint item in letterPoints)
        {
            if (item == null) continue;
            if (item.point == null) continue;
            if (string.IsNullOrEmpty(item.letter)) continue;

            string key = item.letter.ToUpper();

            if (!letterDictionary.ContainsKey(key))
            {
                letterDictionary.Add(key, item.point);
            }
        }
    }

    private IEnumerator Start()
    {
        if (ouijaButton != null)
        {
            // Removing first keeps the handler registered once even if the button already carries
            // it.
            ouijaButton.onClick.RemoveListener(OnOuijaButtonPressed);
            ouijaButton.onClick.AddListener(OnOuijaButtonPressed);
        }

        // Waiting one frame makes the reset run after the Start methods of objects already in the
        // scene.
        yield return null;
        ResetForCurrentCharacter();
    }

    public void ShowQuestionFromCurrentCharacter()
    {
        CharacterData currentCharacter = GetCurrentCharacter();

        if (currentCharacter == null)
            return;

        if (questionText != null)
            questionText.text = currentCharacter.questionQuidgi;

        // Cached here, but OnOuijaButtonPressed fetches the answer again on each press.
        preparedAnswer = currentCharacter.answerQuidgi;

        if (outputText != null)
            outputText.text = "";
    }

    public void OnOuijaButtonPressed()
    {
        // Rejected presses return before any state changes, and an empty answer also returns
        // before the use is counted, so it costs no use.
        if (usesThisGame >= maxUsesPerGame)
            return;

        if (isWriting)
            return;

        CharacterData currentCharacter = GetCurrentCharacter();

        if (currentCharacter == null)
            return;

        preparedAnswer = currentCharacter.answerQuidgi;

        if (string.IsNullOrEmpty(preparedAnswer))
        {
            Debug.LogWarning("Ответ для спиритической доски пустой!");
            return;
        }

        // The use is counted and the button hidden before spelling starts; nothing here shows the
        // button again, which is left to ResetForCurrentCharacter or the debug reset.
        usesThisGame++;

        HideButton();

        if (runningRoutine != null)
            StopCoroutine(runningRoutine);

        runningRoutine = StartCoroutine(AnswerEnumerator(preparedAnswer));
    }

    private IEnumerator AnswerEnumerator(string answer)
    {
        isWriting = true;

        if (outputText != null)
            outputText.text = "";

        yield return new WaitForSeconds(delayBeforeAnswer);

        // Uppercasing matches the dictionary keys, so an answer "yes" finds the points stored
        // under Y, E and S.
        yield return StartCoroutine(SpellWord(answer.ToUpper()));

        // Reached only when spelling finishes; a stop from ResetForCurrentCharacter clears these
        // itself.
        isWriting = false;
        runningRoutine = null;
    }

    private IEnumerator SpellWord(string text)
    {
        foreach (char letter in text)
        {
            string currentLetter = letter.ToString();

            if (currentLetter == " ")
            {
                if (outputText != null)
                    outputText.text += " ";

                yield return new WaitForSeconds(waitTime);
                continue;
            }

            if (!letterDictionary.ContainsKey(currentLetter))
            {
                if (outputText != null)
                    outputText.text += currentLetter;

                Debug.LogWarning("Нет точки для буквы: " + currentLetter);

                yield return new WaitForSeconds(waitTime);
                continue;
            }

            Transform targetPoint = letterDictionary[currentLetter];

            yield return StartCoroutine(MoveToPoint(targetPoint.position));

            if (outputText != null)
                outputText.text += currentLetter;

            yield return new WaitForSeconds(waitTime);
        }
    }

    private IEnumerator MoveToPoint(Vector3 targetPosition)
    {
        if (planchetteTransform == null)
            yield break;

        // Each frame covers the fraction deltaTime times moveSpeed of the remaining distance, so
        // the planchette slows near the point: at 60 fps and moveSpeed 2 that is about 3.3% per
        // frame. Lerp clamps the fraction at 1, so a long frame jumps straight to the target.
        while (Vector3.Distance(planchetteTransform.position, targetPosition) > 0.01f)
        {
            planchetteTransform.position = Vector3.Lerp(
                planchetteTransform.position,
                targetPosition,
                Time.deltaTime * moveSpeed
            );

            yield return null;
        }

        // Closes the last gap under 0.01 so each letter ends exactly on its point.
        planchetteTransform.position = targetPosition;
    }

    public void ResetForCurrentCharacter()
    {
        if (runningRoutine != null)
        {
            // Stops the nested spelling and moving routines too, not just the outer one.
            StopAllCoroutines();
            runningRoutine = null;
        }

        isWriting = false;

        // With no current character this returns early and keeps the previous question and answer.
        ShowQuestionFromCurrentCharacter();

        if (outputText != null)
            outputText.text = "";

        // Once the limit is used up, every reset keeps the button hidden.
        if (usesThisGame < maxUsesPerGame)
        {
            ShowButton();
        }
        else
        {
            HideButton();
        }
    }

    private void ShowButton()
    {
        if (ouijaButton == null)
            return;

        ouijaButton.gameObject.SetActive(true);
        ouijaButton.interactable = true;
    }

    private void HideButton()
    {
        if (ouijaButton == null)
            return;

        ouijaButton.interactable = false;
        ouijaButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null, after logging a warning, when the manager singleton or its current character
    /// is missing; each caller treats null as nothing to do.
    /// </summary>
    private CharacterData GetCurrentCharacter()
    {
        if (CharactersManager.Instance == null)
        {
            Debug.LogWarning("CharactersManager.Instance не найден!");
            return null;
        }

        CharacterData currentCharacter = CharactersManager.Instance.GetCurrentCharacter();

        if (currentCharacter == null)
        {
            Debug.LogWarning("Текущий персонаж не найден!");
            return null;
        }

        return currentCharacter;
    }

    /// <summary>
    /// Restores the button and clears the count and the writing flag, but leaves any spelling
    /// routine running.
    /// </summary>
    [ContextMenu("Reset Ouija Uses For Debug")]
    public void ResetOuijaUsesForDebug()
    {
        usesThisGame = 0;
        isWriting = false;
        ShowButton();
    }

    /// <summary>
    /// Clears only the shared count; the button follows on the next ResetForCurrentCharacter.
    /// </summary>
    public static void ResetOuijaUses()
    {
        usesThisGame = 0;
    }
}
