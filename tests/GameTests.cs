/*
 * Drives the game headlessly through text commands passed to Game.Run and inspects scene objects
 * by name through Game.Find. Each test loads a scene with either the content.json beside the test
 * binary or inline JSON. It plays a command sequence, then asserts on UI text, active state,
 * anchored positions, sprite names and captured console output. The constructor runs before every
 * test, so it gives each test a fresh output writer and clears the static game state that would
 * otherwise carry from one test into the next.
 */
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test loads a scene as the example program does and plays it through the same commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// This is a static initializer, so if content.json is not copied to the output directory the
    /// type initializer throws and every test in the class fails.
    /// </summary>
    static readonly string ShippedContent = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content.json"));
    /// <summary>
    /// Holds this test's console output, which tests search for warnings and the quit message.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Console.SetOut is process-wide, so game code writing to Console after this point writes
        // into this test's writer.
        Console.SetOut(output);
        // A new run of the game starts with no Ouija use and no tooltip scheduled.
        OuijaPlanchetteController.ResetOuijaUses();
        // The field is non-public, so reflection is used to clear it. If it is renamed, GetField
        // returns null and the constructor throws a NullReferenceException, which fails every
        // test.
        typeof(TarotCard).GetField("delay", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// A null contentJson falls back to the shipped content. Passing "{}" loads a scene with no
    /// candidates.
    /// </summary>
    static void Load(string scene, string contentJson = null) => Game.Start(contentJson ?? ShippedContent, scene);

    static void Run(params string[] commands)
    {
        foreach (string command in commands) Game.Run(command);
    }

    /// <summary>
    /// Loads the tutorial and clicks through the intro, which shows the tool triggers.
    /// </summary>
    static void Tutorial(string contentJson = null)
    {
        Load("Tutorial", contentJson);
        ClickThroughIntro();
    }

    static void ClickThroughIntro()
    {
        // Five clicks reach the step whose text starts with "Изучи сцену", and the sixth closes
        // Dialog and activates the tool triggers.
        for (int i = 0; i < 6; i++) Run("click Dialog");
    }

    static GameObject Find(string name) => Game.Find(name);
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Uses activeInHierarchy, so an object also counts as inactive when any of its parents is
    /// inactive.
    /// </summary>
    static bool Active(string name) => Find(name).activeInHierarchy;
    /// <summary>
    /// The cast throws InvalidCastException for an object that has a plain Transform rather than a
    /// RectTransform.
    /// </summary>
    static Vector2 Anchored(string name) => ((RectTransform)Find(name).transform).anchoredPosition;

    /// <summary>
    /// The closePeoples text is spliced in raw as array items, and the answer is inserted
    /// unescaped, so any quotes in them must already be JSON-escaped. For example, OneCandidate("",
    /// "") gives an empty closePeoples array and an empty answer.
    /// </summary>
    static string OneCandidate(string closePeoples, string answer = "Да") =>
        "{\"characters\": [{\"characterName\": \"Тест\", \"closePeoples\": [" + closePeoples + "], \"answerQuidgi\": \"" + answer + "\"}]}";

    // Main menu

    [Fact]
    public void MainMenuStartsTheTutorialWithOuijaUsesClearedAndExits()
    {
        Tutorial();
        // Two uses, each followed by a reset, use up the allowance and leave the button hidden.
        Run("click OuijaPlanchette", "wait 0", "click OuijaButton", "send OuijaPanel ResetForCurrentCharacter",
            "click OuijaButton", "send OuijaPanel ResetForCurrentCharacter");
        Assert.False(Active("OuijaButton"));

        // The constructor already cleared the uses, so a visible button after starting from the
        // menu shows that the start path clears them again.
        Load("MainMenu");
        Run("click StartButton", "wait 0");
        ClickThroughIntro();
        Run("click OuijaPlanchette", "wait 0");
        Assert.True(Active("OuijaButton"));

        // The first ExitButton click leaves the tutorial for the menu, and the second, on the
        // menu, quits.
        Run("click ExitButton");
        Assert.NotNull(Find("StartButton"));
        Run("click ExitButton");
        Assert.True(Game.Quit);
        Assert.Contains("Application quit", output.ToString());
    }

    // Credits

    [Fact]
    public void CreditsRiseFromStartYAndStopAtEndY()
    {
        Load("MainMenu");
        Assert.StartsWith("Культ", Text("Credits"));
        Run("wait 1");
        // After one second the text has risen about 50 units from -600. The upper bound allows 10%
        // for frame stepping.
        Assert.InRange(Anchored("Credits").y, -600f + 50f, -600f + 50f * 1.1f);

        Run("wait 30");
        float stopped = Anchored("Credits").y;
        // A 1400-unit rise at about 50 per second takes about 28 s, so 31 s in total is enough to
        // reach the 800 end, and the text is held there.
        Assert.InRange(stopped, 800f, 801f);
        Run("wait 1");
        Assert.Equal(stopped, Anchored("Credits").y);
    }

    [Fact]
    public void LoopingCreditsStartAgainFromStartY()
    {
        Load("MainMenu");
        // The loop field is set on the component before any time passes, so the whole run below
        // uses looping.
        Find("Credits").GetComponent<CreditsTextScroller>().loop = true;
        Run("wait 30");
        // After passing the end, the text has restarted near -600 rather than stopping at 800.
        Assert.InRange(Anchored("Credits").y, -600f, -400f);
    }

    // Dropdown sample

    [Fact]
    public void SampleButtonShowsBothChosenIndices()
    {
        Load("MainMenu");
        Run("select Dropdown 2", "select DropdownWithPlaceholder 0", "click SampleButton");
        // The text shows each dropdown's chosen index, in order, after a line break.
        Assert.Equal("Selected values:\n2 - 0", Text("SampleText"));
    }

    [Fact]
    public void SampleButtonShowsAnErrorWhenNothingIsChosen()
    {
        Load("MainMenu");
        // The placeholder dropdown is left unchosen, which is enough to produce the error.
        Run("select Dropdown 2", "click SampleButton");
        Assert.Equal("Error: Please make a selection", Text("SampleText"));
    }

    // Screen fader

    [Fact]
    public void FadeOutEndsOpaqueAndFadeInClear()
    {
        Load("MainMenu");
        Image fader = Find("Fader").GetComponent<Image>();
        Assert.Equal(0f, fader.color.a);
        // Half a second is enough for a full fade, since the alpha is checked for exactly 1 and
        // then exactly 0.
        Run("send Fader FadeOut", "wait 0.5");
        Assert.Equal(1f, fader.color.a);
        Run("send Fader FadeIn", "wait 0.5");
        Assert.Equal(0f, fader.color.a);
    }

    // Tutorial

    [Fact]
    public void TutorialPlaysTheIntroThenEndsOnTheFourthTrigger()
    {
        Load("Tutorial");
        Assert.Equal("Добро пожаловать в нашу секту!", Text("DialogText"));
        Run("click Dialog", "click Dialog", "click Dialog", "click Dialog", "click Dialog");
        Assert.StartsWith("Изучи сцену", Text("DialogText"));
        Assert.False(Active("OccultBar"));
        Run("click Dialog");
        Assert.False(Active("Dialog"));
        Assert.True(Active("OccultBar") && Active("TarotCards") && Active("OuijaPlanchette"));

        // Each of the four triggers is clicked once, and the dossier, as the fourth, brings the
        // dialog back.
        Run("click OccultBar", "click TarotCards", "click OuijaPlanchette", "click Dosie");
        Assert.StartsWith("Это досье", Text("DialogText"));
        Run("click Dialog", "click Dialog", "click Dialog");
        Assert.True(Active("Dialog"));
        Assert.Equal("На этом всё. Удачи!", Text("DialogText"));
        Assert.True(Active("ExitButton"));
        foreach (string panel in new[] { "OccultBallPanel", "TarotPanel", "OuijaPanel", "DosiePanel" })
            Assert.False(Active(panel));
    }

    [Fact]
    public void ATriggerCountsOnceHoweverOftenItIsClicked()
    {
        Tutorial();
        // Four clicks on one trigger count as one, so the ending dialog does not appear, and the
        // dialog clicks leave the ball panel open.
        Run("click OccultBar", "click OccultBar", "click OccultBar", "click OccultBar");
        Run("click Dialog", "click Dialog", "click Dialog");
        Assert.False(Active("Dialog"));
        Assert.True(Active("OccultBallPanel"));
    }

    // Dossier

    [Fact]
    public void DossierShowsTheCurrentCandidate()
    {
        // The intro is not clicked through here, so the dossier opens even while the intro dialog
        // is showing.
        Load("Tutorial");
        Run("click Dosie");
        Assert.Equal("Анна Волкова", Text("NameText"));
        Assert.Equal("Женский", Text("SexText"));
        Assert.Equal("34", Text("AgeText"));
        Assert.StartsWith("Бухгалтер", Text("DosieText"));
        Assert.Equal("anna_photo", Find("Photo").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void NoCurrentCandidateLeavesTheDossierAsItWas()
    {
        // With "{}" there is no current candidate, so the dossier keeps whatever text it already
        // had and a warning is logged.
        Load("Tutorial", "{}");
        Find("NameText").GetComponent<TextMeshProUGUI>().text = "прежнее";
        Run("click Dosie");
        Assert.Equal("прежнее", Text("NameText"));
        Assert.Contains("Warning: Текущий персонаж не найден!", output.ToString());
    }

    // Crystal ball

    [Fact]
    public void RoleButtonsShowWhatEachClosePersonThinks()
    {
        Tutorial();
        Run("click OccultBar");
        // The labels follow the order of the candidate's closePeoples roles.
        Assert.Equal(new[] { "Мать", "Коллега", "Сосед" }, new[] { Text("RoleLabel1"), Text("RoleLabel2"), Text("RoleLabel3") });
        Run("click RoleButton2");
        Assert.False(Active("QuestionPanel"));
        Assert.Equal("Она проверяет каждую цифру дважды и никому не доверяет.", Text("AnswerText"));
    }

    [Fact]
    public void RoleButtonsBeyondTheClosePeopleAreHidden()
    {
        // With two close people, the buttons from the third onward are inactive.
        Tutorial(OneCandidate("{\"role\": \"Мать\"}, {\"role\": \"Брат\"}"));
        Run("click OccultBar");
        Assert.True(Active("RoleButton2"));
        Assert.False(Active("RoleButton3"));
    }

    // Ouija board

    [Fact]
    public void OuijaSpellsTheUpperCasedAnswerWithThePlanchette()
    {
        Tutorial();
        Run("click OuijaPlanchette", "wait 0");
        Assert.Equal("Хочет ли она разрушить культ изнутри?", Text("QuestionText"));
        // Twelve seconds is enough to spell the whole answer, and the planchette ends on the
        // object named after its last letter.
        Run("click OuijaButton", "wait 12");
        Assert.Equal("ДА", Text("OutputText"));
        Assert.Equal(Find("А").transform.position, Find("Planchette").transform.position);

        // A reset while the answer is spelled stops the spelling and the planchette.
        Run("send OuijaPanel ResetForCurrentCharacter", "click OuijaButton", "wait 1", "send OuijaPanel ResetForCurrentCharacter");
        Vector3 stopped = Find("Planchette").transform.position;
        Run("wait 12");
        Assert.Equal("", Text("OutputText"));
        Assert.Equal(stopped, Find("Planchette").transform.position);
    }

    [Fact]
    public void OuijaAllowsTwoUsesAGameAndAnEmptyAnswerCostsNone()
    {
        // An empty answer only logs a warning and leaves the button active, so no use is spent.
        Tutorial(OneCandidate("", ""));
        Run("click OuijaPlanchette", "wait 0", "click OuijaButton");
        Assert.Contains("Warning: Ответ для спиритической доски пустой!", output.ToString());
        Assert.True(Active("OuijaButton"));

        // The answer is set on the live character object, so the next press spells it without
        // reloading.
        Find("CharactersManager").GetComponent<CharactersManager>().GetCurrentCharacter().answerQuidgi = "Да";
        Run("click OuijaButton");
        Assert.False(Active("OuijaButton"));
        Run("send OuijaPanel ResetForCurrentCharacter", "click OuijaButton", "send OuijaPanel ResetForCurrentCharacter");
        Assert.False(Active("OuijaButton"));

        Vector3 start = Find("Planchette").transform.position;
        // Calling the handler directly bypasses the hidden button. The planchette stays still, so
        // the limit holds inside the handler too.
        Run("send OuijaPanel OnOuijaButtonPressed", "wait 1");
        Assert.Equal(start, Find("Planchette").transform.position);
    }

    // Tarot table and tooltip

    [Fact]
    public void ACardDraggedIntoAFreeSlotEndsCentredFaceUp()
    {
        Tutorial();
        // After one second the card has moved under the slot, centred on it, and turned to its
        // face sprite.
        Run("click TarotCards", "drag Card1 Slot1", "wait 1");
        Assert.Equal("Slot1", Find("Card1").transform.parent.name);
        Assert.Equal(0f, Anchored("Card1").x, 0.01f);
        Assert.Equal(0f, Anchored("Card1").y, 0.01f);
        Assert.Equal("fool", Find("Card1").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void CardsMissingAFreeSlotGoBackAndTheResetFreesTheSlots()
    {
        Tutorial();
        // Dropping on "-" hits no slot, so the card returns to the deck at its own home x.
        Run("click TarotCards", "drag Card2 -");
        Assert.Equal("Deck", Find("Card2").transform.parent.name);
        Assert.Equal(-80f, Anchored("Card2").x, 0.01f);

        // Slot1 is already held by Card1, so Card3 is sent back to the deck.
        Run("drag Card1 Slot1", "drag Card3 Slot1", "wait 1");
        Assert.Equal("Deck", Find("Card3").transform.parent.name);

        // The reset frees the slot and returns the card to its deck position, face down.
        Run("send TarotPanel ResetForCurrentCharacter", "wait 1");
        Assert.False(Find("Slot1").GetComponent<TarotCardSlot>().IsOccupied);
        Assert.Equal("Deck", Find("Card1").transform.parent.name);
        Assert.Equal(-160f, Anchored("Card1").x, 0.01f);
        Assert.Equal("card_back", Find("Card1").GetComponent<Image>().sprite.name);

        // A reset while the card is still turning leaves it face down.
        Run("drag Card1 Slot1", "send TarotPanel ResetForCurrentCharacter", "wait 1");
        Assert.Equal("card_back", Find("Card1").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void HoveringATurnedCardShowsItsTooltipAfterHalfASecond()
    {
        Tutorial();
        // The card turns under the pointer, which then leaves it before any hover.
        Run("click TarotCards", "drag Card1 Slot1", "wait 1", "leave Card1", "hover Card1", "wait 0.3");
        Assert.False(Active("Tooltip"));
        Run("wait 0.3");
        Assert.True(Active("Tooltip"));
        Assert.Equal("Шут", Text("Header"));
        Assert.Equal("Начало пути, беспечность, доверчивость.", Text("Content"));
        // For this short content the layout element stays disabled, so the text is not wrapped.
        Assert.False(Find("Tooltip").GetComponent<LayoutElement>().enabled);
        Run("leave Card1");
        Assert.False(Active("Tooltip"));
    }

    [Fact]
    public void TheTooltipWrapsPastTheCharacterLimit()
    {
        Tutorial();
        Run("click TarotCards", "drag Card2 Slot2", "wait 1", "hover Card2", "wait 0.6");
        // Card2's longer content enables the layout element, which makes the tooltip wrap.
        Assert.True(Find("Tooltip").GetComponent<LayoutElement>().enabled);
    }
}
