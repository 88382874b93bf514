// The host's part, which Unity plays in the real game: builds the game's two scenes in code as their
// scene files would hold them, loads the content, runs frames and routes typed commands as the
// player's input. None of the game's own logic lives here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The host: Main reads the content and a scene name, then hands each console line to Run, which
/// turns it into pointer events, a reflective method call or a printout and then advances one
/// frame. The two Build methods lay out whichever scene the loader hook asks for.
/// </summary>
public static class Game
{
    /// <summary>
    /// Each frame advances time by a sixtieth of a second, so "wait 0.5" runs 0.5 / (1/60) = 30
    /// frames.
    /// </summary>
    const float FrameLength = 1f / 60f;
    /// <summary>
    /// Each character becomes one Ouija letter point, laid out in rows of 11, so these 33 letters
    /// fill three rows.
    /// </summary>
    const string Letters = "АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ";

    /// <summary>
    /// Deserialized from the content file with otherwise default System.Text.Json options, so the
    /// JSON keys must match these field names exactly, case included.
    /// </summary>
    public class Content
    {
        public List<CharacterData> characters = new List<CharacterData>();
        public List<TarotCardData> tarotCards = new List<TarotCardData>();
    }

    /// <summary>
    /// Set by the Application.quitting handler and cleared again by Start.
    /// </summary>
    public static bool Quit { get; private set; }
    /// <summary>
    /// Set by Start before any scene is built; BuildTutorial reads it, so no scene may load before
    /// Start.
    /// </summary>
    static Content content;

    /// <summary>
    /// The static constructor runs before Main first uses Game, so both the host's own loads and
    /// the game's SceneManager.LoadScene calls reach the two builders.
    /// </summary>
    static Game()
    {
        // Any name other than "Tutorial" builds the main menu, so a mistyped scene name gives the
        // menu.
        SceneManager.sceneLoader = name => (name == "Tutorial" ? (Action)BuildTutorial : BuildMainMenu)();
        Application.quitting += () =>
        {
            Quit = true;
            Console.WriteLine("Application quit");
        };
    }

    /// <summary>
    /// dotnet run --project example -- [content.json] [MainMenu|Tutorial]
    /// </summary>
    public static void Main(string[] args)
    {
        // The first argument ending in .json names the content file; without one, content.json
        // beside the built program is used.
        string path = args.FirstOrDefault(a => a.EndsWith(".json")) ?? Path.Combine(AppContext.BaseDirectory, "content.json");
        // The first argument that does not end in .json names the scene.
        Start(File.ReadAllText(path), args.FirstOrDefault(a => !a.EndsWith(".json")) ?? "MainMenu");

        string line;
        // Quit is tested before each read, so a quit raised by the last command ends the loop
        // without waiting for another line; end of input also ends it.
        while (!Quit && (line = Console.ReadLine()) != null)
            Run(line);
    }

    /// <summary>
    /// Reads the content, loads the scene and runs one frame.
    /// </summary>
    public static void Start(string contentJson, string scene)
    {
        // IncludeFields is needed because the data classes keep their values in public fields,
        // which System.Text.Json otherwise skips.
        content = JsonSerializer.Deserialize<Content>(contentJson, new JsonSerializerOptions { IncludeFields = true });
        Quit = false;
        PlayerLoop.Load(scene);
        // This frame, run right after the load, lets every active script run Awake and Start
        // before the first command.
        PlayerLoop.RunFrame(FrameLength);
    }

    /// <summary>
    /// Returns the first live object with that name in creation order, or null.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name);

    /// <summary>
    /// Runs one command, then one frame.
    /// </summary>
    public static void Run(string line)
    {
        // The line splits into at most four words, so everything after the third word, spaces
        // included, stays one argument: "send Dialog Foo a b" gives words[3] = "a b".
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // The second word is looked up even for wait, where it is a number and simply yields null.
        GameObject target = words.Length > 1 ? Find(words[1]) : null;

        if (words[0] == "wait")
        {
            // Invariant culture makes "0.25" parse the same under any locale; 0.25 s rounds to 15
            // frames.
            for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameLength); i > 0; i--)
                PlayerLoop.RunFrame(FrameLength);
        }
        else if (words.Length == 1 && words[0] == "show")
        {
            // Prints every non-empty text on an active object, with newlines escaped so that each
            // text stays on one output line.
            foreach (TextMeshProUGUI text in PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<TextMeshProUGUI>()))
                if (text.text != "") Console.WriteLine($"{text.gameObject.name}: {text.text.Replace("\n", "\\n")}");
        }
        else if (target == null)
        {
            Console.WriteLine($"No such object or command: {line}");
        }
        else
        {
            Command(words, target);
        }

        // Every command, including a failed one, is followed by one frame, so the Start calls,
        // coroutines and tweens it set off move on.
        PlayerLoop.RunFrame(FrameLength);
    }

    static void Command(string[] words, GameObject target)
    {
        // The pointer sits at the target's world position, the sum of its own and its parents'
        // positions.
        var pointer = new PointerEventData { position = target.transform.position };
        // Only pointer commands need an active target; select, send and show also work on hidden
        // objects.
        if (!target.activeInHierarchy && (words[0] is "click" or "hover" or "leave" or "drag"))
        {
            Console.WriteLine($"{target.name} is inactive");
            return;
        }

        switch (words[0])
        {
            case "click":
                // Only the target's own click handlers get the click, so clicking a child label
                // does not press the button above it.
                Send<IPointerClickHandler>(target, h => h.OnPointerClick(pointer));
                break;
            case "hover":
                // Hover also moves the mouse, so scripts reading Mouse.current see the pointer
                // over the target.
                Mouse.current.position.value = pointer.position;
                Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(pointer));
                break;
            case "leave":
                Send<IPointerExitHandler>(target, h => h.OnPointerExit(pointer));
                break;
            case "drag":
                // A "-" as the third word drops on nothing; a name that matches no object does the
                // same.
                Drag(target, words[2] == "-" ? null : Find(words[2]));
                break;
            case "select":
                // The index goes straight into the field; it is not checked against any option
                // list.
                target.GetComponent<TMP_Dropdown>().value = int.Parse(words[2]);
                break;
            case "send":
                // The fourth word, if there is one, becomes the text for the method's string
                // parameters.
                Call(target, words[2], words.Length > 3 ? words[3] : null);
                break;
            case "show":
                Show(target);
                break;
            default:
                Console.WriteLine($"Unknown command: {words[0]}");
                break;
        }
    }

    /// <summary>
    /// Calls every component of type T on that object, in the order the components were added.
    /// </summary>
    static void Send<T>(GameObject target, Action<T> handle)
    {
        foreach (T handler in target.GetComponents<T>())
            handle(handler);
    }

    /// <summary>
    /// Drags from the object's position onto the drop target (the canvas origin for none) over ten
    /// frames, drops, then ends the drag.
    /// </summary>
    static void Drag(GameObject dragged, GameObject dropTarget)
    {
        Vector2 from = dragged.transform.position;
        Vector2 to = dropTarget ? (Vector2)dropTarget.transform.position : Vector2.zero;
        // pointerDrag names the dragged object for the drop target's OnDrop.
        var pointer = new PointerEventData { pointerDrag = dragged, position = from };

        Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(pointer));
        // Ten equal steps, each followed by a frame so tweens and coroutines run during the drag:
        // from (0, 100) to (400, 0), the first step moves to (40, 90) with delta (40, -10).
        for (int i = 1; i <= 10; i++)
        {
            Vector2 next = Vector2.Lerp(from, to, i / 10f);
            // delta is measured from the previous step's position, before position moves on.
            pointer.delta = next - pointer.position;
            pointer.position = Mouse.current.position.value = next;
            Send<IDragHandler>(dragged, h => h.OnDrag(pointer));
            PlayerLoop.RunFrame(FrameLength);
        }

        // OnDrop reaches the target before OnEndDrag reaches the dragged object, so the end
        // handler runs after the drop has been handled.
        if (dropTarget) Send<IDropHandler>(dropTarget, h => h.OnDrop(pointer));
        Send<IEndDragHandler>(dragged, h => h.OnEndDrag(pointer));
    }

    /// <summary>
    /// Calls the public method of the first component that has it; an IEnumerator result is started
    /// as a coroutine.
    /// </summary>
    static void Call(GameObject target, string methodName, string text)
    {
        foreach (Component component in target.GetComponents<Component>())
        {
            // Takes the first public method of that name, inherited ones included, whatever its
            // overloads or parameters.
            MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName);
            if (method == null) continue;

            // Each string parameter gets the command's text, or null when none was given; every
            // other parameter gets its declared default value.
            object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(string) ? text : p.DefaultValue).ToArray();
            if (method.Invoke(component, args) is IEnumerator routine)
                ((MonoBehaviour)component).StartCoroutine(routine);
            // Only the first component that has the method is called.
            return;
        }
        Console.WriteLine($"{target.name} has no method {methodName}");
    }

    static void Show(GameObject target)
    {
        // Every object's transform here is a RectTransform, so the cast holds.
        var rect = (RectTransform)target.transform;
        string state = $"{target.name}: active {target.activeInHierarchy}, parent {(rect.parent ? rect.parent.name : "-")}, " +
            $"anchored {rect.anchoredPosition}, position {rect.position}, scale {rect.localScale}, rotation {rect.localRotation.eulerAngles}";

        if (target.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) state += $", text \"{text.text.Replace("\n", "\\n")}\"";
        if (target.GetComponent<Image>() is Image image) state += $", sprite {(image.sprite ? image.sprite.name : "none")}";
        // Text and Image are both Graphic, so either gives the alpha, printed with at most two
        // decimals: 0.5 as 0.5, 1 as 1.
        if (target.GetComponent<Graphic>() is Graphic graphic) state += string.Format(CultureInfo.InvariantCulture, ", alpha {0:0.##}", graphic.color.a);
        if (target.GetComponent<Button>() is Button button) state += $", interactable {button.interactable}";
        Console.WriteLine(state);
    }

    // Scene building: objects, components and serialized fields, as a scene file holds them.

    static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        // The object is parented without keeping its world position, so x and y are offsets from
        // the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Adds a component and sets its fields, private ones included, from name and value pairs.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        // Arguments come in pairs of field name, then value. GetField on typeof(T) finds T's own
        // private fields and inherited public ones, but not private fields declared in a base
        // class.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, fields[i + 1]);
        return component;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, float x, float y, string text = "")
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(Make(name, parent, x, y));
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, GameObject parent, float x, float y, UnityAction onClick = null)
    {
        GameObject go = Make(name, parent, x, y);
        Add<Image>(go);
        Button button = Add<Button>(go);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static void BuildMainMenu()
    {
        // The menu manager is made first so its methods can be wired below as button listeners.
        MainMenuManager menu = Add<MainMenuManager>(Make("MainMenuManager"));
        GameObject canvas = Make("Canvas");
        Add<Canvas>(canvas);

        MakeButton("StartButton", canvas, 0f, 100f, menu.StartTutorial);
        MakeButton("ExitButton", canvas, 0f, -100f, menu.Exit);

        GameObject credits = Make("Credits", canvas, 400f, 0f);
        Add<TextMeshProUGUI>(credits);
        // creditsContent is set as a private field, the way a scene file would set it.
        Add<CreditsTextScroller>(credits, "creditsContent", "Культ\n\nИдея, код и тексты — команда культа\nСпасибо, что играли!");

        GameObject sample = Make("DropdownSample", canvas, -400f, 0f);
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(Make("Dropdown", sample, 0f, 90f));
        TMP_Dropdown withPlaceholder = Add<TMP_Dropdown>(Make("DropdownWithPlaceholder", sample, 0f, 30f));
        // The value -1 starts this dropdown with nothing chosen.
        withPlaceholder.value = -1;
        DropdownSample dropdownSample = Add<DropdownSample>(sample, "text", Text("SampleText", sample, 0f, -30f),
            "dropdownWithoutPlaceholder", dropdown, "dropdownWithPlaceholder", withPlaceholder);
        MakeButton("SampleButton", sample, 0f, -90f, dropdownSample.OnButtonClick);

        GameObject fader = Make("Fader", canvas);
        // The Image is added before ScreenFader, because arguments are evaluated first, and
        // becomes the fader's fadeImage.
        Add<ScreenFader>(fader, "fadeImage", Add<Image>(fader));
    }

    static void BuildTutorial()
    {
        // The candidates come from the content file; the manager gets this same list object, not a
        // copy.
        Add<CharactersManager>(Make("CharactersManager"), "characters", content.characters);
        MainMenuManager menu = Add<MainMenuManager>(Make("MainMenuManager"));
        GameObject tutorial = Make("TutorialManager");

        GameObject canvasObject = Make("Canvas");
        Canvas canvas = Add<Canvas>(canvasObject);
        TooltipSystem tooltipSystem = Add<TooltipSystem>(canvasObject);

        // The table's tools: each shows its own panel and hides the others.
        GameObject panels = Make("Panels", canvasObject);
        // Panel i belongs to tool i, and tool i gets TriggerType value i, so the order here, in
        // toolNames and in that enum must agree.
        GameObject[] panel = { Make("OccultBallPanel", panels), Make("TarotPanel", panels), Make("OuijaPanel", panels), Make("DosiePanel", panels) };
        string[] toolNames = { "OccultBar", "TarotCards", "OuijaPlanchette", "Dosie" };
        GameObject[] tools = new GameObject[4];
        for (int i = 0; i < tools.Length; i++)
        {
            // A fresh copy on each pass, because the lambda below would otherwise capture the
            // loop's single i, which ends at 4.
            GameObject own = panel[i];
            // The tools sit in a row at x = -450, -150, 150 and 450.
            tools[i] = Make(toolNames[i], canvasObject, -450f + 300f * i, -450f);
            Add<Image>(tools[i]);
            Add<TutorialTrigger>(tools[i], "triggerType", (TutorialTrigger.TriggerType)i);
            Add<Button>(tools[i]).onClick.AddListener(() =>
            {
                // Showing one panel hides the other three.
                foreach (GameObject p in panel) p.SetActive(p == own);
            });
        }

        // Crystal ball.
        GameObject question = Make("QuestionPanel", panel[0]);
        Button[] roleButtons = new Button[3];
        for (int i = 0; i < roleButtons.Length; i++)
        {
            // RoleButton1 to RoleButton3 sit at y = 80, 0 and -80, each with a RoleLabel child.
            roleButtons[i] = MakeButton("RoleButton" + (i + 1), question, 0f, 80f - 80f * i);
            Text("RoleLabel" + (i + 1), roleButtons[i].gameObject, 0f, 0f);
        }
        GameObject answer = Make("AnswerPanel", panel[0]);
        Add<OccultBallManager>(panel[0], "questionPanel", question, "answerPanel", answer,
            "answerText", Text("AnswerText", answer, 0f, 0f), "roleButtons", roleButtons);

        // Tarot table.
        GameObject deck = Make("Deck", panel[1], 0f, -200f);
        // All five cards share this one back sprite.
        var back = new Sprite { name = "card_back" };
        for (int i = 0; i < 5; i++)
        {
            // The cards sit under Deck at x = -160 to 160, in steps of 80.
            GameObject card = Make("Card" + (i + 1), deck, -160f + 80f * i, 0f);
            Add<TarotCard>(card, "cardImage", Add<Image>(card), "cardBackSprite", back);
        }
        TarotCardSlot[] slots = new TarotCardSlot[3];
        for (int i = 0; i < slots.Length; i++)
        {
            GameObject slot = Make("Slot" + (i + 1), panel[1], -200f + 200f * i, 150f);
            Add<Image>(slot);
            slots[i] = Add<TarotCardSlot>(slot);
        }
        // TarotManager gives card i the data at index i, so the content needs at least one tarot
        // card per card under Deck, which is five here.
        Add<TarotManager>(panel[1], "rootCanvas", canvas, "deck", deck.transform, "slots", slots, "cardsData", content.tarotCards.ToArray());

        // Ouija board.
        GameObject planchette = Make("Planchette", panel[2]);
        // Letter i goes to column i % 11 and row i / 11, so index 12 lands at (-200, 90). Each
        // point's object is named by its letter.
        List<OuijaPlanchetteController.LetterPoint> points = Letters.Select((letter, i) => new OuijaPlanchetteController.LetterPoint
        {
            letter = letter.ToString(),
            point = Make(letter.ToString(), panel[2], -250f + 50f * (i % 11), 150f - 60f * (i / 11)).transform,
        }).ToList();
        Add<OuijaPlanchetteController>(panel[2], "letterPoints", points, "planchetteTransform", planchette.transform,
            "questionText", Text("QuestionText", panel[2], 0f, -100f), "outputText", Text("OutputText", panel[2], 0f, -150f),
            "ouijaButton", MakeButton("OuijaButton", panel[2], 0f, -220f));

        // Dossier.
        Add<DosieUI>(panel[3], "nameText", Text("NameText", panel[3], 0f, 200f), "sexText", Text("SexText", panel[3], 0f, 160f),
            "ageText", Text("AgeText", panel[3], 0f, 120f), "dosieText", Text("DosieText", panel[3], 0f, 0f),
            "characterPhoto", Add<Image>(Make("Photo", panel[3], -250f, 150f)));

        // The panels are hidden only after everything under them is built, so their scripts first
        // wake when a tool shows the panel.
        foreach (GameObject p in panel) p.SetActive(false);
        // The exit button hangs on Panels rather than on a panel, so it stays visible whichever
        // panel is shown.
        MakeButton("ExitButton", panels, 450f, 450f, menu.MainMenu);

        GameObject dialog = Make("Dialog", canvasObject, 0f, -300f);
        Add<Image>(dialog);
        DialogSystem dialogSystem = Add<DialogSystem>(dialog, "dialogText", Text("DialogText", dialog, 0f, 0f));
        // The dialog box starts hidden; DialogSystem shows its object when a dialog starts.
        dialog.SetActive(false);

        GameObject tip = Make("Tooltip", canvasObject);
        Add<Image>(tip);
        tooltipSystem.tooltip = Add<Tooltip>(tip, "headerField", Text("Header", tip, 0f, 20f),
            "contentField", Text("Content", tip, 0f, -20f), "layoutElement", Add<LayoutElement>(tip));

        // firstCharacterData is null when the content has no candidates.
        Add<TutorialManager>(tutorial, "dialogSystem", dialogSystem, "occultBarTrigger", tools[0], "tarotCardsTrigger", tools[1],
            "ouijaPlanchetteTrigger", tools[2], "firstCharacterData", content.characters.FirstOrDefault(), "panels", panels);
    }
}
