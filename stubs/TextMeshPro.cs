// Stand-in for TextMesh Pro: only the members the game's scripts call. It renders nothing.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }

    /// <summary>
    /// value is the chosen option's index; -1 means nothing chosen.
    /// </summary>
    public class TMP_Dropdown : UnityEngine.Behaviour
    {
        public int value;
    }
}
