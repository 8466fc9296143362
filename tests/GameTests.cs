/*
 * Each test loads the "game" scene through Play.Load, with PlayerPrefs pairs set first, or takes
 * the GameController that Play.Game returns. It then drives the scene with Play.Run commands: a
 * bare count, "hold" with a key and a count, or "call" with a target and method. The checks read
 * GameController fields, which windows Play.Shown reports, object texts, Time.timeScale and the
 * stored PlayerPrefs. Tests that reload the scene compare GameController.Instance before and after
 * to tell whether a new scene began.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The "game" scene's jobs, through the start's own scene and the host's commands.
public class GameTests
{
    /// <summary>
    /// Copies an item prefab to the rider's spot inside the tube, so its effect shows a single Run
    /// step later, as the item test relies on.
    /// </summary>
    static GameObject Drop(Object prefab, GameController gc)
    {
        return (GameObject)Object.Instantiate(prefab, gc.player.plInTube.position, Quaternion.identity);
    }

    [Fact]
    public void FirstRunShowsTutorialFrozenWithChosenRiderAndTrack()
    {
        // No tutor key is set, so the run shows the tutorial with timeScale held at 0, leaves the
        // rider at the origin and writes tutor = 1.
        Play.Load("game", ("idSkin", 2), ("idCar", 1), ("cristals", 30));
        Play.Run("60");
        GameController gc = GameController.Instance;
        Assert.True(Play.Shown("wndTutor"));
        Assert.False(Play.Shown("wndGame"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Vector3.zero, gc.player.transform.position);
        Assert.Equal("skin2", gc.player.pc.skin.material.name);
        // idCar 1 turns on only the second of the three cars, and idSkin 2 picks the material
        // named skin2.
        Assert.Equal(new[] { false, true, false }, gc.player.pc.cars.Select(c => c.activeSelf));
        Assert.InRange(Play.Count("endTube"), 6, 12);
        // The start lays 6 to 12 pieces counted as endTube, and countBlocks must match that count
        // exactly.
        Assert.Equal(gc.countBlocks, Play.Count("endTube"));
        Assert.Equal(30, gc.cristals);
        Assert.Equal(1, PlayerPrefs.GetInt("tutor"));
    }

    [Fact]
    public void ReturningPlayerCountsDownThenRides()
    {
        // tutor = 1 skips the tutorial and starts a countdown from 8 that holds timeScale at 0.
        // Play is still frozen after 301 steps and running by 331.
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
        // Mode 1 turns the camera's Twirl on and its angle keeps growing. Mode 2 turns it off and
        // starts the rider at a speed of at least 40.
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
        // Q hides the lose window and starts a 3-2-1 count. Because timeScale stays 0, the count
        // must advance on unscaled time, one number per 40 steps, and play resumes after the third
        // block of 40.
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
        // Invisibility stops walls from ending the run, as the item test shows, so the 120 steps
        // can carry the rider past z = 20 onto another piece.
        gc.ActivateInvisible();
        Transform firstTube = gc.player.currentTube;
        Play.Run("120");
        Assert.True(gc.player.transform.position.z > 20);
        Assert.NotEqual(firstTube, gc.player.currentTube);
        Assert.True(gc.score > 10);
        Assert.True(gc.player.speed > 10);
        // By this point the shadow has faded out fully and the ship has tilted away from identity.
        Assert.True(gc.shadow.color.a <= 0);
        Assert.NotEqual(Quaternion.identity, gc.player.ship.rotation);
        Assert.Equal(gc.score.ToString(), Play.Text("scoreCount"));
    }

    [Fact]
    public void SteeringPastTheWallOfTheTubeCrashes()
    {
        // Mode 2 with scoreTop_2 at 1. Holding A steers into the wall, the car and ragdoll stop
        // being kinematic and the spray goes off, but the lose window waits for the 120 steps
        // after.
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
        // The score is stored both as the overall best and under the mode's own key, here
        // scoreTop_2.
        Assert.Equal(gc.score, PlayerPrefs.GetInt("scoreTop"));
        Assert.Equal(gc.score, PlayerPrefs.GetInt("scoreTop_2"));
    }

    [Fact]
    public void SteeringMovesTheRiderSidewaysUntilTheKeyIsLetGo()
    {
        GameController gc = Play.Game();
        // Holding A for 10 steps swings rotateValue below -0.4 and moves the rider left. Once the
        // key is let go, the value holds to one decimal place for the next 10 steps.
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
            // Each round turns on invisibility so that walls cannot stop the ride, then runs 60
            // steps.
            gc.ActivateInvisible();
            Play.Run("60");
        }
        Assert.False(gc.isEndGame);
        // At least five pieces are laid beyond the start's, and the first piece is destroyed, so
        // it compares equal to null. Fewer than countBlocks - 4 remain: with 20 laid, at most 15
        // may be left.
        Assert.True(gc.countBlocks >= laid + 5);
        Assert.True(first == null);
        Assert.True(Play.Count("endTube") < gc.countBlocks - 4);
    }

    [Fact]
    public void ItemsGiveCrystalsBoostAndEndTheRun()
    {
        GameController gc = Play.Game();
        // A coin adds one crystal and updates its counter text. The boost adds 5 to speed and
        // widens the view to 75. The next coin, taken while boosting, takes the count from 1 to 3.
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
        // A wall met during invisibility leaves the run going, but after 600 more steps the same
        // kind of wall ends it.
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
        // A second boost at step 240 neither adds another 5 nor lets the first one end. At step
        // 480 it is still on at +5, and by step 550 the base speed and the view of 65 are back.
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
        // lanridor = 2 leaves exactly one object tagged prize_1 or prize_2. Steering right into
        // the still obstacle takes 10 crystals, then the run is lost and lanridor is reset to 0.
        // With no mode set, the score lands in scoreTop_0.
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
            // The first 20 copies are made in mode 0 and the last 20 in mode 3.
            gc.gameMode = i < 20 ? 0 : 3;
            obstController o = ((GameObject)Object.Instantiate(original)).GetComponent<obstController>();
            int before = Prizes(o).Length;
            Play.Run("1");
            GameObject[] prizes = Prizes(o);
            // A spinning copy gains no prize. A still one gains one, lying behind it at a local z
            // of -3 or less.
            Assert.Equal(o.isRotate ? before : before + 1, prizes.Length);
            Assert.True(o.isRotate || prizes.Last().transform.localPosition.z <= -3);
            // A spin counts 1 in mode 0 and 100 in mode 3, so a total of 1 to 19 demands that some
            // but not all mode-0 copies spin and that no mode-3 copy does.
            if (o.isRotate) spun += i < 20 ? 1 : 100;
        }
        Assert.InRange(spun, 1, 19);
    }

    [Fact]
    public void NitroMultipliesTheScoreAndWidensTheView()
    {
        GameController gc = Play.Game();
        // Steering left for 12 steps and riding 30 takes the nitro pickup, which is gone
        // afterwards, and sets the score multiplier to 5. Twenty steps later the view is wider
        // than 70.
        Play.Run("hold A 12", "30");
        Assert.Null(GameObject.Find("nitro"));
        Assert.Equal(5, gc.player.nitroMultiply);
        Play.Run("20");
        Assert.True(Camera.main.fieldOfView > 70);
    }

    [Fact]
    public void ButtonsPauseReplayAndEnterTheShop()
    {
        GameController gc = Play.Game();
        // Pause and unpause toggle timeScale. Replay without ads loads a new scene whose
        // controller starts frozen.
        Play.Run("call buttonsManager._btnPause");
        Assert.Equal(0, Time.timeScale);
        Play.Run("call buttonsManager._btnUnpause");
        Assert.Equal(1, Time.timeScale);

        Play.Run("call buttonsManager._btnReplayWithoutAds");
        Assert.NotSame(gc, GameController.Instance);
        Assert.Equal(0, Time.timeScale);

        gc = GameController.Instance;
        // _btnReplay followed by SetAfterAds keeps the same controller. The scene reloads only
        // once the show call reports replay, and it is the game scene again.
        Play.Run("call buttonsManager._btnReplay", "call buttonsManager.SetAfterAds");
        Assert.Same(gc, GameController.Instance);
        Play.Run("call GBNHZshow.Show replay");
        Assert.NotSame(gc, GameController.Instance);
        Assert.Equal("game", Host.scene);

        // Entering the shop loads the menu scene with the shop window open instead of the main
        // menu.
        Play.Run("call buttonsManager._btnEnterShop");
        Assert.Equal("menu", Host.scene);
        Assert.True(Play.Shown("wndShop"));
        Assert.False(Play.Shown("wndMenu"));
    }

    [Fact]
    public void ExtraLifeCostsFourHundredFiftyCrystals()
    {
        // 449 crystals are one short, so the purchase changes nothing and no countdown starts. One
        // more makes 450, which the extra life after a crash spends entirely.
        GameController gc = Play.Game(("cristals", 449));
        Play.Run("call GameController._amazonNewLife");
        Assert.Equal(449, gc.cristals);
        Assert.False(Play.Shown("countdown"));
        gc.GimmeMoney(1);
        Play.Run("hold A 40", "120", "call GameController._amazonNewLife", "1");
        Assert.Equal(0, PlayerPrefs.GetInt("cristals"));
        Assert.Equal("0", gc.cristalsCountLose.text);
        // The extra life restarts with a count from 3. After 130 steps the rider is alive with the
        // spray on, and a second crash ends the run.
        Assert.Equal("3", Play.Text("afterPauseText"));
        Play.Run("130");
        Assert.False(gc.player.isDead);
        Assert.True(gc.player.pc.waterParticle.activeSelf);
        Play.Run("hold A 40");
        Assert.True(gc.isEndGame);
    }

    [Fact]
    public void DebugKeysMakeObstaclesSeeThroughAndBack()
    {
        GameController gc = Play.Game();
        GameObject obstacle = GameObject.Find("obstacle");
        // E swaps the obstacle to matOpacity and turns off its collider, and S puts matStandartDif
        // and the collider back.
        Play.Run("hold E 1");
        Assert.Same(gc.matOpacity, obstacle.GetComponent<MeshRenderer>().material);
        Assert.False(obstacle.GetComponent<MeshCollider>().enabled);
        Play.Run("hold S 1");
        Assert.Same(gc.matStandartDif, obstacle.GetComponent<MeshRenderer>().material);
        Assert.True(obstacle.GetComponent<MeshCollider>().enabled);
    }

    [Fact]
    public void ShieldAndImmunityCountsAndEffects()
    {
        Play.Load("game", ("shieldValue", 2), ("immunityValue", 1));
        GameController gc = GameController.Instance;
        // Each row of three icons shows as many as the stored value: two shields and one immunity,
        // in the game and the shop alike.
        Assert.Equal(new[] { true, true, false }, gc.shieldElements.Select(e => e.activeSelf));
        Assert.Equal(new[] { true, true, false }, gc.shieldElementsShop.Select(e => e.activeSelf));
        Assert.Equal(new[] { true, false, false }, gc.immunityElements.Select(e => e.activeSelf));
        Assert.Equal(new[] { true, false, false }, gc.immunityElementsShop.Select(e => e.activeSelf));
        // After Q and the countdown, the shield image's alpha keeps changing within about 0.3 to
        // 1, and the fog end moves outward.
        Play.Run("hold Q 1", "150");
        float fog = RenderSettings.fogEndDistance;
        Image shield = gc.shielEffect.GetComponent<Image>();
        float alpha = shield.color.a;
        Play.Run("20");
        Assert.NotEqual(alpha, shield.color.a);
        Assert.InRange(shield.color.a, 0.29f, 1.01f);
        Assert.True(RenderSettings.fogEndDistance > fog);
        // shipHeading ends up turned to the rider's forward, within 0.01.
        Assert.NotEqual(Quaternion.identity, Object.FindObjectOfType<shipHeading>().transform.rotation);
        Assert.True(Vector3.Distance(gc.player.transform.forward, Object.FindObjectOfType<shipHeading>().transform.forward) < 0.01f);
    }

    [Fact]
    public void BestScoreIsKeptWhenARunScoresLess()
    {
        // Bests above anything this run can reach stay stored and are shown on the lose window.
        GameController gc = Play.Game(("scoreTop", 999), ("scoreTop_0", 998));
        Play.Run("hold A 40", "130");
        Assert.True(Play.Shown("wndLose"));
        Assert.Equal("999", Play.Text("scoreMaxLose"));
        Assert.Equal(999, PlayerPrefs.GetInt("scoreTop"));
        Assert.Equal(998, PlayerPrefs.GetInt("scoreTop_0"));
    }

    [Fact]
    public void GetPartByTypeMapsTurnsLevelsAndStraights()
    {
        GameController gc = Play.Game();
        // In these cases a set last flag gives a turn, hard when the third flag is set and on the
        // direct level when the first is set. A clear last flag gives a level change when the
        // second flag is set, with its direction taken from the first, and otherwise a straight
        // direct part.
        Assert.Equal(GameController.SliderPart.hardDirect, gc.GetPartByType(true, false, true, true));
        Assert.Equal(GameController.SliderPart.hardDown, gc.GetPartByType(false, true, true, true));
        Assert.Equal(GameController.SliderPart.softDirect, gc.GetPartByType(true, true, false, true));
        Assert.Equal(GameController.SliderPart.softDown, gc.GetPartByType(false, false, false, true));
        Assert.Equal(GameController.SliderPart.directToDown, gc.GetPartByType(true, true, true, false));
        Assert.Equal(GameController.SliderPart.downToDirect, gc.GetPartByType(false, true, false, false));
        Assert.Equal(GameController.SliderPart.direct, gc.GetPartByType(false, false, true, false));
    }

    // Walks a long generated track: each piece fits the level the slide is on, level changes flip
    // it, the biome changes only every biomCounterMax pieces, and buildings go beside turns.
    [Fact]
    public void TrackGeneratorKeepsPiecesOnTheirLevel()
    {
        GameController gc = Play.Game();
        // Lays 300 more pieces without running, so the walk from the rider's piece along nextBlock
        // covers them all.
        for (int i = 0; i < 300; i++) gc.SpawnBlock();
        EndBlock piece = gc.player.currentTube.GetComponent<EndBlock>();
        bool direct = true, mirrored = false;
        int sinceBiome = 0;
        Material biome = piece.GetComponent<MeshRenderer>().material;
        var seen = new System.Collections.Generic.HashSet<GameController.SliderPart>();
        while (piece.nextBlock != null)
        {
            EndBlock next = piece.nextBlock.GetComponent<EndBlock>();
            GameController.SliderPart t = next.type;
            seen.Add(t);
            // Turns are the parts at or after hardDirect in SliderPart's declared order, so this
            // check depends on that order.
            bool turn = t >= GameController.SliderPart.hardDirect, afterTurn = piece.type >= GameController.SliderPart.hardDirect;
            if (t == GameController.SliderPart.directToDown || t == GameController.SliderPart.hardDirect || t == GameController.SliderPart.softDirect)
                Assert.True(direct);
            if (t == GameController.SliderPart.downToDirect || t == GameController.SliderPart.hardDown || t == GameController.SliderPart.softDown)
                Assert.False(direct);
            // direct tracks the level the slide is on: a level-change piece flips it only after
            // its own check has passed.
            if (t == GameController.SliderPart.directToDown || t == GameController.SliderPart.downToDirect) direct = !direct;
            if (turn) Assert.False(piece.buildings.gameObject.activeSelf);
            if (afterTurn) Assert.False(next.buildings.gameObject.activeSelf);
            mirrored |= next.transform.localScale.x < 0;
            Material m = next.GetComponent<MeshRenderer>().material;
            // A new material is allowed only once the old one has run for at least biomCounterMax
            // - 1 further pieces: with biomCounterMax 5, that is four.
            if (m != biome) Assert.True(sinceBiome >= gc.biomCounterMax - 1);
            if (m != biome) sinceBiome = 0; else sinceBiome++;
            biome = m;
            piece = next;
        }
        // At least one piece is mirrored on x, and all seven parts checked above turn up along the
        // track.
        Assert.True(mirrored);
        Assert.Equal(7, seen.Count);
    }
}
