using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu: persists level unlocks and stars in PlayerPrefs, builds the level buttons and toggles
/// sound.
/// </summary>
public class MenuManager : MonoBehaviour
{
    [Header("GUI")]
    public GameObject PopupMainMenu;
    public GameObject PopupLevels;
    public GameObject PopupOptions;
    public GameObject TextLoading;
    public GameObject TextLoadingLevel;

    [Header("Кнопка Звук Вкл/Выкл")]
    public Image ImageSoundButton;
    public Sprite SoundEnabled;
    public Sprite SoundDisabled;

    [Header("Кнопки выбора уровня")]
    public GameObject PanelLevels;
    public GameObject LevelButton;
    public LevelButton[] LevelButtons;

    [Header("Главная камера")]
    public Camera CameraMain;
    public AudioListener CameraAudioListener;

    [Header("Звуки")]
    float ftimer = 0;                    // таймер для задержки клика

    [Header("Игровые параметры")]
    public int LevelMax = 6;             // количество уровней игры


    //==============================================
    // клик по ссылке на маркет
    //==============================================
    public void OpenGameURL(string sURL)
    {
        Application.OpenURL(sURL);
    }

    //==============================================
    // кнопка "Выйти из игры"
    //==============================================
    public void btnQuit()
    {
        Application.Quit();
    }

    //==============================================
    // кнопка "Играть", если отметок уровня не существует - открываем 1-ый уровень
    //==============================================
    public void btnStart()
    {
        // Restores time here because pause leaves timeScale at 0.
        Time.timeScale = 1f;

        // "levelMax" is rewritten from LevelMax on every Awake, so with a single level this skips
        // the level list.
        if (PlayerPrefs.GetInt("levelMax") == 1)
        {
            PlayerPrefs.SetInt("levelCurrent", 1);
            TextLoading.SetActive(true);
            Application.LoadLevel("Game");
        }
        else
        {
            PopupMainMenu.SetActive(false);
            PopupLevels.SetActive(true);
        }
    }

    //==============================================
    // кнопка "Уровень n", запускаем игру
    //==============================================
    public void btnLevel(int n)
    {
        Debug.Log("<color=yellow><b>Уровень " + n + " загружен</b></color>");
        Time.timeScale = 1f;
        PlayerPrefs.SetInt("levelCurrent", n);                   // текущий уровень для загрузки
        TextLoadingLevel.SetActive(true);
        Application.LoadLevel("Game");
    }

    //==============================================
    // загружаем установки PlayerPrefs
    //==============================================
    public void PlayerPrefsLoad()
    {
        PlayerPrefs.SetInt("levelMax", LevelMax);               // кол-во уровней

        // если первый запуск, создаем ключи
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
        }

        if (!PlayerPrefs.HasKey("scores"))
        {
            PlayerPrefs.SetInt("scores", 0);
        }

        if (!PlayerPrefs.HasKey("levelCurrent"))
        {
            PlayerPrefs.SetInt("levelCurrent", 0);
        }

        // Установка ключа для первого уровня/этапа
        if (!PlayerPrefs.HasKey("levelStars1"))
        {
            PlayerPrefs.SetInt("levelStars1", 0);
        }

        // Star values: -1 locked, 0 open with no stars, above 0 completed. A completed level opens
        // the next one. A missing key reads as 0, so it stays untouched until created as -1.
        for (int i = 1; i <= LevelMax; i++)
        {
            // установка звезд уровня, если игрок еще не открыл -1
            // если открыт и не больше открытых, что уровень не больше прошлого и больше/равно кол-ву очков
            if (!PlayerPrefs.HasKey("levelStars" + i))
            {
                PlayerPrefs.SetInt("levelStars" + i, -1); 
            }
            else
            {
                // Skipping the last level avoids creating a key past LevelMax.
                if (PlayerPrefs.GetInt("levelStars" + i) > 0 && i != PlayerPrefs.GetInt("levelMax"))
                {
                    if (PlayerPrefs.GetInt("levelStars" + (i+1)) == -1)
                    {
                        PlayerPrefs.SetInt("levelStars" + (i+1), 0);
                    }
                }
            }
        }


        // убирать может рука, если не хочется мучаться, но тогда и всего остального, что касается более чем LevelMax уровня!
        if (LevelMax != 1)
        {
            // Buttons are only built and filled when there is more than one level.
            LevelButtons = new LevelButton[LevelMax];                  // задаем игровой массив с кнопками уровня

            // The scene's template button is level 1; clones for levels 2..LevelMax go to index
            // i-1.
            LevelButtons[0] = LevelButton.GetComponent<LevelButton>();         // уровень 1 (0) - обязателен, добавляем в массив

            for (int i = 2; i <= LevelMax; i++)
            {
                GameObject go = Instantiate(LevelButton);                      // переменная game object для создаваемого уровня

                go.transform.parent = PanelLevels.transform;                   // задаем родителем каждый созданный объект - родителем является панель с уровнями
                go.name = "btnLevel" + i;                                      // задаем объекту имя "btnLevel"+i (i - номер уровня/этапа)

                go.GetComponent<LevelButton>().LevelNumber = i;                // передаем текущий уровень

                go.GetComponent<LevelButton>().TextLevelNumber.text = i.ToString();    // ставим цифру уровня на один лвл больше предыдущего

                // Reparenting keeps the world transform, so the local scale is reset to 1
                // afterward.
                go.transform.localScale = new Vector3(1f, 1f, 1f);             // задаем размер кнопкам уровня - не нграет роти, пуусть будет

                LevelButtons[i-1] = go.GetComponent<LevelButton>();            // передаем следующий уровень 
            }

            LoadLevelButtons();                                       // загружаем кол-во доступных уровней
        }

        // звук включен или нет, ставим на камере
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CameraAudioListener.enabled = true;
        }
        else
        {
            CameraAudioListener.enabled = false;
        }
    }

    //==============================================
    // кнопка "Грузим доступные уровни"
    //==============================================
    public void LoadLevelButtons()
    {
        for (int i = 0; i < LevelMax; i++)
        {
            // Index i reads key i+1, so button 0 shows "levelStars1".
            LevelButtons[i].SetStars(PlayerPrefs.GetInt("levelStars" + (i + 1)));       // задаем звезды выбранного уровня (PlayerPrefs 1 = 0 -> i = 0)
        }
    }

    //==============================================
    // кнопка "Звук: Вкл/Выкл"
    //==============================================
    public void btnSoundOnOff()
    {
        bool osound;
        // This toggle uses the "sound" key that PlayerPrefsLoad reads: 0 turns the listener on and
        // stores 1. The camera must be named "Main Camera" and have an AudioListener.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            PlayerPrefs.SetInt("sound", 1);
            osound = true;
            ImageSoundButton.sprite = SoundEnabled;
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
            osound = false;
            ImageSoundButton.sprite = SoundDisabled;
        }
        AudioListener al = GameObject.Find("Main Camera").GetComponent<AudioListener>();
        al.enabled = osound;
    }

    void Awake()
    {
        PlayerPrefsLoad();                  // загружаем основные игровые настройки
    }

    // Update is called once per frame
    void Update()
    {
        // Unscaled, so it keeps counting while timeScale is 0.
        ftimer += Time.unscaledDeltaTime;          // считаем время для задержек
    }
}
