using UnityEngine;

/// <summary>
/// One candidate: the dossier, what close people think of them and the Ouija question with its
/// answer.
/// </summary>
[CreateAssetMenu(fileName = "NewCharacter", menuName = "Characters/Character")]
public class CharacterData : ScriptableObject
{
    [Header("Досье")]
    public string characterName;
    public string sex;
    public int age;
    [TextArea(3, 10)]
    public string dosieDescription;
    public Sprite characterPhoto;

    [Header("Хрустальный шар")]
    public ClosePeople[] closePeoples;

    [Header("Доска Уиджа")]
    public string questionQuidgi;
    public string answerQuidgi;
}

/// <summary>
/// A close person's role and what they think of the candidate.
/// </summary>
[System.Serializable]
public class ClosePeople
{
    public string role;
    public string answer;
}
