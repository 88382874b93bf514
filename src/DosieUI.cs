using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Fills the dossier panel from the current character; it runs on both OnEnable and Start, so the
/// fields refresh every time the panel is shown.
/// </summary>
public class DosieUI : MonoBehaviour
{
    // Ссылки на UI-текстовые объекты
    [Header("UI Texts")]
    public TextMeshProUGUI nameText;            // Поле под вывод имени
    public TextMeshProUGUI sexText;             // Поле под вывод пола
    public TextMeshProUGUI ageText;             // Поле под вывод возраста
    public TextMeshProUGUI dosieText;           // Поле под вывод описания

    [Header("UI Image")]
    public Image characterPhoto;                // Изображение, вывод фото

    // Персонаж, от лица которого рендерим Досье
    private CharacterData currentCharacter;

    private void Start()
    {
        // При запуске показываем данные для текущего персонажа
        ShowCurrentCharacter();
    }

    // Функция для отображения текущего персонажа
    public void ShowCurrentCharacter()
    {
        // Получаем текущего персонажа
        currentCharacter = CharactersManager.Instance.GetCurrentCharacter();

        // If there is no current character, every field keeps its previous text.
        if (currentCharacter == null)
        {
            Debug.LogWarning("Текущий персонаж не найден!");
            return;
        }

        // Отображаем данные о персонаже в текстовых полях
        nameText.text = currentCharacter.characterName;
        sexText.text = currentCharacter.sex;
        ageText.text = currentCharacter.age.ToString();
        dosieText.text = currentCharacter.dosieDescription;

        // Если есть фото, выводим его
        if (characterPhoto != null)
        {
            // Assigns even when the character has no photo, so a null sprite clears the previous
            // one.
            characterPhoto.sprite = currentCharacter.characterPhoto;
        }
    }

    // Функция, которая будет вызываться каждый раз, когда окно активно
    private void OnEnable()
    {
        // Пересчитываем данные, когда окно досье снова открывается
        ShowCurrentCharacter();
    }
}
