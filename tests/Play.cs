using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene through the program's own start, as a user would, on fresh prefs and a fixed seed.
static class Play
{
    public static void Load(string scene, params (string key, int value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        Time.timeScale = 1;
        Host.quit = false;
        UnityEngine.Random.InitState(7);
        Program.Register();
        Host.Load(scene);
    }

    // The host's own commands, a line each.
    public static void Run(params string[] commands)
    {
        foreach (string c in commands) Host.Execute(c);
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    public static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static int Count(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag).Length;
    }

    // A returning player's game after its 8-unit countdown.
    public static GameController Game(params (string key, int value)[] prefs)
    {
        Load("game", prefs.Append(("tutor", 1)).ToArray());
        Run("330");
        return GameController.Instance;
    }
}
