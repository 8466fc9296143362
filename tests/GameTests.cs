using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The "game" scene's jobs (G1-G11), through the start's own scene and the host's commands.
public class GameTests
{
    static GameObject Drop(Object prefab, GameController gc)
    {
        return (GameObject)Object.Instantiate(prefab, gc.player.plInTube.position, Quaternion.identity);
    }

    [Fact]
    public void FirstRunShowsTutorialFrozenWithChosenRiderAndTrack()
    {
        Play.Load("game", ("idSkin", 2), ("idCar", 1), ("cristals", 30));
        Play.Run("60");
        GameController gc = GameController.Instance;
        Assert.True(Play.Shown("wndTutor"));
        Assert.False(Play.Shown("wndGame"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Vector3.zero, gc.player.transform.position);
        Assert.Equal("skin2", gc.player.pc.skin.material.name);
        Assert.Equal(new[] { false, true, false }, gc.player.pc.cars.Select(c => c.activeSelf));
        Assert.InRange(Play.Count("endTube"), 6, 12);
        Assert.Equal(gc.countBlocks, Play.Count("endTube"));
        Assert.Equal(30, gc.cristals);
        Assert.Equal(1, PlayerPrefs.GetInt("tutor"));
    }

    [Fact]
    public void ReturningPlayerCountsDownThenRides()
    {
        Play.Load("game", ("tutor", 1));
        Play.Run("1");
        Assert.Equal("8", Play.Text("afterPauseText"));
        Play.Run("300");
        Assert.Equal(0, Time.timeScale);
        Play.Run("30");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Shown("wndGame"));
        Assert.False(Play.Shown("countdown"));
    }

    [Fact]
    public void ModesSetTwirlAndSpeed()
    {
        Play.Game(("mode", 1));
        Assert.True(Camera.main.GetComponent<Twirl>().enabled);
        float angle = Camera.main.GetComponent<Twirl>().angle;
        Play.Run("30");
        Assert.True(Camera.main.GetComponent<Twirl>().angle > angle);

        GameController gc = Play.Game(("mode", 2));
        Assert.False(Camera.main.GetComponent<Twirl>().enabled);
        Assert.True(gc.player.speed >= 40);
    }

    [Fact]
    public void QCountsThreeTwoOneOnUnscaledTime()
    {
        Play.Load("game");
        GameController gc = GameController.Instance;
        gc.wndLose.SetActive(true);
        Play.Run("hold Q 1");
        Assert.False(gc.wndLose.activeSelf);
        Assert.Equal("3", Play.Text("afterPauseText"));
        Play.Run("40");
        Assert.Equal("2", Play.Text("afterPauseText"));
        Play.Run("40");
        Assert.Equal("1", Play.Text("afterPauseText"));
        Assert.Equal(0, Time.timeScale);
        Play.Run("40");
        Assert.Equal(1, Time.timeScale);
        Assert.True(gc.wndGame.activeSelf);
    }

    [Fact]
    public void RideFollowsWaypointsAndScores()
    {
        GameController gc = Play.Game();
        gc.ActivateInvisible();
        Transform firstTube = gc.player.currentTube;
        Play.Run("120");
        Assert.True(gc.player.transform.position.z > 20);
        Assert.NotEqual(firstTube, gc.player.currentTube);
        Assert.True(gc.score > 10);
        Assert.True(gc.player.speed > 10);
        Assert.True(gc.shadow.color.a <= 0);
        Assert.Equal(gc.score.ToString(), Play.Text("scoreCount"));
    }

    [Fact]
    public void SteeringPastTheWallOfTheTubeCrashes()
    {
        GameController gc = Play.Game(("mode", 2), ("scoreTop_2", 1));
        Play.Run("hold A 40");
        Assert.True(gc.isEndGame);
        Assert.False(gc.player.pc.car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(gc.player.pc.ragdollPelvis.isKinematic);
        Assert.False(gc.player.pc.waterParticle.activeSelf);
        Assert.False(Play.Shown("wndLose"));
        Play.Run("120");
        Assert.True(Play.Shown("wndLose"));
        Assert.True(Play.Shown("x2Button"));
        Assert.False(gc.player.enabled);
        Assert.Equal(gc.score.ToString(), Play.Text("scoreMaxLose"));
        Assert.Equal(gc.score, PlayerPrefs.GetInt("scoreTop"));
        Assert.Equal(gc.score, PlayerPrefs.GetInt("scoreTop_2"));
    }

    [Fact]
    public void SteeringMovesTheRiderSidewaysUntilTheKeyIsLetGo()
    {
        GameController gc = Play.Game();
        Play.Run("hold A 10");
        float left = gc.player.rotateValue;
        Assert.True(left < -0.4f);
        Assert.False(gc.player.isPressed);
        Assert.True(gc.player.plInTube.localPosition.x < 0);
        Play.Run("10");
        Assert.Equal(left, gc.player.rotateValue, 1);
    }

    [Fact]
    public void PassingAPieceLaysTheNextAndDropsTheOneBehind()
    {
        GameController gc = Play.Game();
        int laid = gc.countBlocks;
        Transform first = gc.player.currentTube;
        for (int i = 0; i < 10; i++)
        {
            gc.ActivateInvisible();
            Play.Run("60");
        }
        Assert.False(gc.isEndGame);
        Assert.True(gc.countBlocks >= laid + 5);
        Assert.True(first == null);
        Assert.True(Play.Count("endTube") < gc.countBlocks - 4);
    }

    [Fact]
    public void ItemsGiveCrystalsBoostAndEndTheRun()
    {
        GameController gc = Play.Game();
        Drop(gc.coinPrefab, gc);
        Play.Run("1");
        Assert.Equal(1, gc.cristals);
        Assert.Equal("1", Play.Text("cristalsCount"));
        float speed = gc.player.speed;
        Drop(gc.speedPrefab, gc);
        Play.Run("1");
        Assert.Equal(speed + 5, gc.player.speed, 1);
        Assert.Equal(75, Camera.main.fieldOfView, 0);
        Drop(gc.coinPrefab, gc);
        Play.Run("1");
        Assert.Equal(3, gc.cristals);
        Drop(gc.invisiblePrefab, gc);
        Play.Run("1");
        Drop(gc.wallPrefab, gc);
        Play.Run("1");
        Assert.False(gc.isEndGame);
        Play.Run("600");
        Drop(gc.wallPrefab, gc);
        Play.Run("1");
        Assert.True(gc.isEndGame);
    }

    [Fact]
    public void BoostLastsFiveSecondsAndStacksOnlyItsTimer()
    {
        GameController gc = Play.Game();
        float speed = gc.player.speed;
        gc.ActivateSpeed();
        Play.Run("240");
        gc.ActivateSpeed();
        Play.Run("240");
        Assert.True(gc.isSpeedActive);
        Assert.InRange(gc.player.speed, speed + 5, speed + 5.1f);
        Play.Run("70");
        Assert.False(gc.isSpeedActive);
        Assert.InRange(gc.player.speed, speed, speed + 0.1f);
        Assert.Equal(65, Camera.main.fieldOfView, 0);
    }

    [Fact]
    public void SteeringIntoTheStillObstacleTakesItsPrizeThenLoses()
    {
        GameController gc = Play.Game(("lanridor", 2));
        Assert.Single(GameObject.FindGameObjectsWithTag("prize_1").Concat(GameObject.FindGameObjectsWithTag("prize_2")));
        Play.Run("hold D 12", "40");
        Assert.Equal(10, gc.cristals);
        Assert.True(Play.Shown("wndLose"));
        Assert.False(gc.player.enabled);
        Assert.Equal(0, PlayerPrefs.GetInt("lanridor"));
        Assert.Equal(gc.score, PlayerPrefs.GetInt("scoreTop_0"));
    }

    static GameObject[] Prizes(obstController o)
    {
        return GameObject.FindGameObjectsWithTag("prize_1").Concat(GameObject.FindGameObjectsWithTag("prize_2"))
            .Where(p => p.transform.parent == o.transform).ToArray();
    }

    [Fact]
    public void ObstaclesSpinOrDropAPrizeBehindAndNeverSpinInModeThree()
    {
        GameController gc = Play.Game();
        GameObject original = GameObject.Find("obstacle");
        int spun = 0;
        for (int i = 0; i < 40; i++)
        {
            gc.gameMode = i < 20 ? 0 : 3;
            obstController o = ((GameObject)Object.Instantiate(original)).GetComponent<obstController>();
            int before = Prizes(o).Length;
            Play.Run("1");
            GameObject[] prizes = Prizes(o);
            Assert.Equal(o.isRotate ? before : before + 1, prizes.Length);
            Assert.True(o.isRotate || prizes.Last().transform.localPosition.z <= -3);
            if (o.isRotate) spun += i < 20 ? 1 : 100;
        }
        Assert.InRange(spun, 1, 19);
    }

    [Fact]
    public void NitroMultipliesTheScoreAndWidensTheView()
    {
        GameController gc = Play.Game();
        Play.Run("hold A 12", "30");
        Assert.Null(GameObject.Find("nitro"));
        Assert.Equal(5, gc.player.nitroMultiply);
        Play.Run("20");
        Assert.True(Camera.main.fieldOfView > 70);
    }
}
