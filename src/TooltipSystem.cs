/*
 * Makes one tooltip reachable through static calls: Awake records this instance and hides its
 * tooltip, and Show, Hide and SetText then act on that recorded tooltip.
 */
using UnityEngine;

public class TooltipSystem : MonoBehaviour
{
    // Static instance used by the static methods.
    private static TooltipSystem current;
    
    // Tooltip reference.
    public Tooltip tooltip;
    
    private void Awake()
    {
        // If several instances exist, the last to run Awake receives every static call; any call
        // made before an Awake finds this field null.
        current = this;
        
        tooltip.gameObject.SetActive(false);
    }

    public static void Show()
    {
        current.tooltip.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        current.tooltip.gameObject.SetActive(false);
    }
    
    public static void SetText(string header, string content = "")
    {
        current.tooltip.SetText(header, content);
    }
}
