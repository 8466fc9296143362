/*
 * Handles game-screen buttons: pausing and resuming by setting Time.timeScale, reloading the
 * "game" scene, handing AfterAds to GBNHZshow.Instance.afterAds as a reload callback, and leaving
 * for the menu with the "enterShopOnMenu" flag stored.
 */
using UnityEngine;

public class buttonsManager : MonoBehaviour
{
    GameController gc;

    // Use this for initialization
    void Start()
    {
        gc = GetComponent<GameController>();
    }

    #region buttons
    public void AfterAds()
    {
        Application.LoadLevel("game");
    }

    public void SetAfterAds()
    {
        GBNHZshow.Instance.afterAds = AfterAds;
    }

    public void _btnReplayWithoutAds()
    {
        // Time.timeScale keeps its value across scene loads, so the reloaded scene starts paused
        // until something sets it back to 1.
        Time.timeScale = 0;
        Application.LoadLevel("game");
    }

    public void _btnReplay()
    {
        Time.timeScale = 0;
    }

    public void _btnPause()
    {
        Time.timeScale = 0;
    }

    public void _btnUnpause()
    {
        Time.timeScale = 1;
    }

    public void _btnEnterShop()
    {
        Time.timeScale = 1;
        PlayerPrefs.SetInt("enterShopOnMenu", 1);

        GameController.Instance._ToMenu();
    }
    #endregion
}
