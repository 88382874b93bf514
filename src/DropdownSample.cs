using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    /// <summary>
    /// Only the placeholder dropdown is checked, with -1 meaning nothing chosen. The output shows
    /// indices, for example "2 - 0".
    /// </summary>
    public void OnButtonClick()
    {
        // Displays an error if nothing is selected for the dropdown with placeholder.
        text.text = dropdownWithPlaceholder.value > -1 ? ("Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " + dropdownWithPlaceholder.value.ToString()) 
            : "Error: Please make a selection";
    }
}
