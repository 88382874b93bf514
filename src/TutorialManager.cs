/*
 * Runs the tutorial as a series of dialogues played through DialogSystem. On Start it hides the
 * three tool triggers and plays the intro, and the intro's completion callback shows them. Each
 * TutorialTrigger click calls OnTriggerEntered, which plays that tool's lines. Once three clicks
 * have already been counted, the dialogue for a click is given OnTutorialFinished as its callback.
 * That method sets isActive to false, hides every child of panels except "ExitButton", and plays
 * the closing line.
 */
using System;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this only when it is empty, so if a second manager appears, Instance still
    /// points at the first one.
    /// </summary>
    public static TutorialManager Instance;

    static readonly string[] introLines = {
        "Добро пожаловать в нашу секту!",
        "Ты заключил неудачную сделку, и теперь обязан служить культу, исполняя его волю...",
        "Твоя задача — выбрать подходящего кандидата для вступления в братство.",
        "Будь осторожен: среди претендентов могут быть те, кто стремится разрушить культ изнутри.",
        "Используй доступные инструменты, чтобы раскрыть их истинную сущность.",
        "Изучи сцену — взаимодействуй с каждым из предметов, чтобы узнать их возможности.",
    };

    static readonly string[] occultBarLines = {
        "Хрустальный шар позволяет услышать мысли окружающих.",
        "Он показывает, что думают о человеке те, кто его знает.",
        "Используй это, чтобы составить первое впечатление о кандидате.",
    };

    static readonly string[] tarotLines = {
        "Карты Таро уточняют досье на кандидата.",
        "Разные комбинации карт раскрывают разные стороны его личности.",
    };

    static readonly string[] ouijaLines = {
        "Доска Уиджа — самый прямой путь к истине.",
        "Она даёт один конкретный ответ: предатель перед тобой или нет.",
        "Но помни: доску можно использовать только один раз.",
        "Выбирай момент с умом.",
    };

    static readonly string[] dosieLines = {
        "Это досье — здесь находится вся информация о кандидате.",
        "Также здесь ты принимаешь финальное решение о кандидате — принять или отказать.",
        "Выбирай с умом!"
    };

    static readonly string[] finishLines = {
        "На этом всё. Удачи!"
    };

    [SerializeField] private DialogSystem dialogSystem;

    [Header("Triggers — активируются после вводного диалога")]
    [SerializeField] private GameObject occultBarTrigger;
    [SerializeField] private GameObject tarotCardsTrigger;
    [SerializeField] private GameObject ouijaPlanchetteTrigger;
    [SerializeField] private CharacterData firstCharacterData;
    [SerializeField] private GameObject panels;

    /// <summary>
    /// Number of trigger clicks handled so far, raised only after the matching dialogue has
    /// started.
    /// </summary>
    private int triggerCounter = 0;
    /// <summary>
    /// Set to false only by OnTutorialFinished.
    /// </summary>
    public bool isActive = true;
    
    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    private void Start()
    {
        // The triggers stay hidden until the intro's callback runs, so they cannot be clicked
        // during the intro.
        SetTriggersActive(false);
        PlayDialog(introLines, OnIntroFinished);
    }

    public void OnTriggerEntered(TutorialTrigger.TriggerType type)
    {
        // The test uses the count from before this click. Since each trigger reports only once,
        // four clicks go like this: the first three (counter 0 to 2) get no callback, and the
        // fourth (counter 3) ends the tutorial. Any later call also gets the callback.
        Action onFinished = (triggerCounter >= 3) ? OnTutorialFinished : null;

        switch (type)
        {
            case TutorialTrigger.TriggerType.OccultBar:
                PlayDialog(occultBarLines, onFinished);
                break;
            case TutorialTrigger.TriggerType.TarotCards:
                PlayDialog(tarotLines, onFinished);
                break;
            case TutorialTrigger.TriggerType.OuijaPlanchette:
                PlayDialog(ouijaLines, onFinished);
                break;
            case TutorialTrigger.TriggerType.Dosie:
                PlayDialog(dosieLines, onFinished);
                break;
        }

        triggerCounter++;
    }

    private void PlayDialog(string[] lines, Action onFinished = null)
    {
        dialogSystem.StartDialogueWithLines(lines, onFinished);
    }

    /// <summary>
    /// Null references are skipped. The Dosie trigger has no field here, so the scene alone decides
    /// whether it is active.
    /// </summary>
    private void SetTriggersActive(bool active)
    {
        if (occultBarTrigger != null)   occultBarTrigger.SetActive(active);
        if (tarotCardsTrigger != null)  tarotCardsTrigger.SetActive(active);
        if (ouijaPlanchetteTrigger != null) ouijaPlanchetteTrigger.SetActive(active);
    }

    private void OnIntroFinished()
    {
        SetTriggersActive(true);
    }

    /// <summary>
    /// Keeps the panels root shown and turns off each child except the one named "ExitButton", so the
    /// player can still leave the finished tutorial.
    /// </summary>
    private void OnTutorialFinished()
    {
        isActive = false;
        for (int i = 0; i < panels.transform.childCount; i++)
        {
            if (panels.transform.GetChild(i).gameObject.name != "ExitButton")
                panels.transform.GetChild(i).gameObject.SetActive(false);
        }

        // The closing line gets no callback, so nothing else runs after it.
        PlayDialog(finishLines);
    }
}
