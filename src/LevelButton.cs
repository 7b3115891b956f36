using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level button of the menu: shows ID + 1 and starts that level when tapped.
/// </summary>
public class LevelButton : MonoBehaviour
{
    public GameManager gameManager;
    public int ID;

    public void Initialize()
    {
        GetComponentInChildren<TextMeshProUGUI>().text = (ID + 1).ToString();
        GetComponent<Button>().onClick.AddListener(() => gameManager.StartGame(ID));
    }
}
