using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the level list. Stars: -1 locked, 0 open with none, above 0 done with that many.
/// </summary>
public class LevelButton : MonoBehaviour
{
    public int LevelNumber;
    public Text TextLevelNumber;
    public GameObject Locked;
    public GameObject[] Stars;
    int stars;

    public void SetStars(int count)
    {
        stars = count;
        Locked.SetActive(count < 0);
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < count);
        }
    }

    // The button's click: an open level loads the game.
    public void Click()
    {
        if (stars >= 0)
        {
            FindObjectOfType<MenuManager>().btnLevel(LevelNumber);
        }
    }
}
