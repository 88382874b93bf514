using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class Tooltip : MonoBehaviour
{
    // General variables.
    [SerializeField] private int characterWrapLimit = 80;
    [SerializeField] private Vector2 cursorOffset = new Vector2(16f, -16f);
    
    // Tooltip elements.
    [SerializeField] private TextMeshProUGUI headerField;
    [SerializeField] private TextMeshProUGUI contentField;
    /// <summary>
    /// Enabled only while the header or content exceeds characterWrapLimit, for example 81
    /// characters against the default 80.
    /// </summary>
    [SerializeField] private LayoutElement layoutElement;
    
    // Tooltip's dimensions stuff.
    private RectTransform rectTransform;
    /// <summary>
    /// A parent Canvas is required; Update reads its transform and worldCamera every frame.
    /// </summary>
    private Canvas rootCanvas;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        
        // The root canvas is important for correct scale-independent positioning.
        rootCanvas = GetComponentInParent<Canvas>();

        // Disable raycasting on all the tooltip elements.
        var graphics = GetComponentsInChildren<Graphic>(true);
        foreach (var graphic in graphics)
        {
            // The tooltip sits under the pointer, so it must never catch pointer events meant for
            // the UI beneath it.
            graphic.raycastTarget = false;
        }
    }

    private void Update()
    {
        // Wrap the tooltip's layout if header or content exceed the character limit.
        layoutElement.enabled = headerField.text.Length > characterWrapLimit || contentField.text.Length > characterWrapLimit;

        // Follow the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rootCanvas.transform as RectTransform, Mouse.current.position.ReadValue(), rootCanvas.worldCamera, out var position);
        // The position is in the root canvas's local space, so the default offset puts the tooltip
        // 16 units right of and 16 below the pointer, at any canvas scale.
        rectTransform.anchoredPosition = position + cursorOffset;
    }

    public void SetText(string header, string content = "")
    {
        headerField.text = header;
        contentField.text = content;
        
        // Hides the content in the tooltip if there is no content.
        contentField.gameObject.SetActive(!string.IsNullOrEmpty(content));
    }
}
