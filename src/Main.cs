using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The start: builds each scene in code, with the objects its scripts read, as a Unity scene file
/// would hold them, and hands them to the engine stand-in's host loop. Art is a blank placeholder:
/// named materials, sprites and clips.
/// </summary>
public static class Program
{
    static void Main()
    {
        Register();
        Host.Run("menu");
    }

    public static void Register()
    {
        Host.scenes["menu"] = Menu;
        Host.scenes["game"] = Game;
    }

    static void Menu()
    {
        RenderSettings.fogEndDistance = 60;
        GameObject cam = Obj("Main Camera", null, new Vector3(0, 2, -6));
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        AudioListener listener = cam.AddComponent<AudioListener>();

        // The rider moves through glass tubes, starting inside the first.
        GameObject tube = Piece("glassTube", 0, 0);
        Object.Instantiate(tube);
        GameObject rider = Obj("menuGame", null, new Vector3(0, 0, 1));
        rider.AddComponent<SphereCollider>();
        menuGame menu = rider.AddComponent<menuGame>();
        menu.glassTube = tube;
        menu.skin = Obj("skin", rider.transform).AddComponent<SkinnedMeshRenderer>();
        menu.cars = new[] { Obj("car0", rider.transform), Obj("car1", rider.transform), Obj("car2", rider.transform) };
        menu.boom = Obj("boom", rider.transform);
        menu.skinMaterials = new[] { Named<Material>("skin0"), Named<Material>("skin1"), Named<Material>("skin2") };
        menu.skinDescriptions = new[] { "classic swimsuit", "diver", "superhero" };
        menu.skinPrice = new[] { 0, 300, 900 };
        menu.carDescriptions = new[] { "rubber ring", "banana boat", "jet ski" };
        menu.carPrice = new[] { 0, 500, 1500 };

        Transform ui = Obj("Canvas").transform;
        menu.shadow = Obj("shadow", ui).AddComponent<Image>();
        menu.shadow.color = new Color(0, 0, 0, 0);
        menu.wndMenu = Obj("wndMenu", ui);
        menu.normalModText = Label("scoreTop_0", menu.wndMenu.transform);
        menu.twirlModText = Label("scoreTop_1", menu.wndMenu.transform);
        menu.hardModText = Label("scoreTop_2", menu.wndMenu.transform);
        menu.easyModText = Label("scoreTop_3", menu.wndMenu.transform);
        // The shop stands beside the menu; the game's shop button hides the menu.
        menu.wndShop = Obj("wndShop", ui);
        menu.moneyText = Label("moneyText", menu.wndShop.transform);
        menu.itemDescription = Label("itemDescription", menu.wndShop.transform);
        menu.priceObj = Obj("priceObj", menu.wndShop.transform);
        menu.priceText = Label("priceText", menu.priceObj.transform);
        menu.btnSelectText = Label("btnSelectText", menu.wndShop.transform);
        menu.skinButton = Obj("skinButton", menu.wndShop.transform);
        menu.skinButton.AddComponent<Image>();
        menu.carButton = Obj("carButton", menu.wndShop.transform);
        menu.carButton.AddComponent<Image>();
        menu.wndWarrning = Window("wndWarrning", ui, "not enough crystals");
        menu.wndLoading = Window("wndLoading", ui, null);
        menu.canvasURL = Obj("canvasURL", ui);

        MenuManager levels = Obj("MenuManager").AddComponent<MenuManager>();
        levels.PopupMainMenu = menu.wndMenu;
        levels.PopupLevels = Window("PopupLevels", ui, "levels");
        levels.PopupOptions = Window("PopupOptions", ui, "options");
        levels.TextLoading = Window("TextLoading", ui, "loading");
        levels.TextLoadingLevel = Window("TextLoadingLevel", ui, "loading level");
        levels.ImageSoundButton = Obj("btnSound", menu.wndMenu.transform).AddComponent<Image>();
        levels.SoundEnabled = Named<Sprite>("soundOn");
        levels.SoundDisabled = Named<Sprite>("soundOff");
        levels.PanelLevels = Obj("PanelLevels", levels.PopupLevels.transform);
        levels.LevelButton = Obj("btnLevel1", levels.PanelLevels.transform);
        LevelButton first = levels.LevelButton.AddComponent<LevelButton>();
        first.LevelNumber = 1;
        first.TextLevelNumber = Label("level", levels.LevelButton.transform, "1");
        first.Locked = Label("locked", levels.LevelButton.transform, "locked").gameObject;
        first.Stars = new[] { Label("star", levels.LevelButton.transform, "*").gameObject, Label("star", levels.LevelButton.transform, "*").gameObject, Label("star", levels.LevelButton.transform, "*").gameObject };
        levels.CameraMain = camera;
        levels.CameraAudioListener = listener;
    }

    static void Game()
    {
        RenderSettings.fogEndDistance = 20;
        GameObject cam = Obj("Main Camera", null, new Vector3(0, 2, -6));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().fieldOfView = 65;
        cam.AddComponent<Twirl>().enabled = false;
        cam.AddComponent<AudioListener>();

        GameObject control = Obj("GameController");
        GameController gc = control.AddComponent<GameController>();
        control.AddComponent<buttonsManager>();
        gc.soundsManager = control.AddComponent<AudioSource>();
        gc.musicsManager = control.AddComponent<AudioSource>();
        gc.soundsBox = new[] { Named<AudioClip>("prize_1"), Named<AudioClip>("prize_2"), Named<AudioClip>("click"), Named<AudioClip>("crash"), Named<AudioClip>("coin") };
        gc.allBlocks = 6;
        gc.blockBox = Obj("blockBox").transform;
        gc.timeImmunityMaximum = 10;
        gc.matStandartDif = Named<Material>("standartDif");
        gc.matOpacity = Named<Material>("opacity");
        gc.biomMaterials = new[] { Named<Material>("biom0"), Named<Material>("biom1"), Named<Material>("biom2") };
        // In SliderPart's order: turns bend the yaw, level changes the pitch.
        gc.sliders = new Object[] { Piece("direct", 0, 0), Piece("directToDown", 20, 0), Piece("downToDirect", -20, 0),
            Piece("hardDirect", 0, 60), Piece("hardDown", 0, 60), Piece("softDirect", 0, 30), Piece("softDown", 0, 30) };
        gc.coinPrefab = Item("coin", Obstacle.ObstacleType.Coin);
        gc.wallPrefab = Item("wall", Obstacle.ObstacleType.Wall);
        gc.speedPrefab = Item("speed", Obstacle.ObstacleType.Speed);
        gc.invisiblePrefab = Item("invisible", Obstacle.ObstacleType.Invisible);

        Transform ui = Obj("Canvas").transform;
        gc.wndGame = Obj("wndGame", ui);
        gc.scoreCount = Label("scoreCount", gc.wndGame.transform);
        gc.cristalsCount = Label("cristalsCount", gc.wndGame.transform);
        gc.shieldElements = Elements("shield", gc.wndGame.transform);
        gc.immunityElements = Elements("immunity", gc.wndGame.transform);
        gc.wndLose = Window("wndLose", ui, "you lose");
        gc.scoreCountLose = Label("scoreCountLose", gc.wndLose.transform);
        gc.scoreMaxLose = Label("scoreMaxLose", gc.wndLose.transform);
        gc.cristalsCountLose = Label("cristalsCountLose", gc.wndLose.transform);
        gc.x2Button = Label("x2Button", gc.wndLose.transform, "x2").gameObject;
        gc.wndPause = Window("wndPause", ui, "pause");
        gc.wndTutor = Window("wndTutor", ui, "tutorial: A and D steer, Q starts");
        gc.wndLoading = Window("wndLoading", ui, "loading");
        gc.afterPauseText = Label("afterPauseText", Window("countdown", ui, null).transform);
        GameObject shop = Window("wndShop", ui, null);
        gc.cristalsCountShop = Label("cristalsCountShop", shop.transform);
        gc.shieldElementsShop = Elements("shield", shop.transform);
        gc.immunityElementsShop = Elements("immunity", shop.transform);
        gc.shadow = Obj("shadow", ui).AddComponent<Image>();
        gc.shadow.color = new Color(0, 0, 0, 1);
        gc.shielEffect = Obj("shielEffect", ui);
        gc.shielEffect.AddComponent<Image>();
        gc.shielEffect.AddComponent<shieldTween>();
        gc.immunityEffect = Window("immunityEffect", ui, null);
        gc.immunityEffect.AddComponent<Image>();

        GameObject rider = Obj("player");
        PlayerControl player = rider.AddComponent<PlayerControl>();
        player.speed = 10;
        player.nitroTimeMax = 5;
        player.playerSkins = new[] { Named<Material>("skin0"), Named<Material>("skin1"), Named<Material>("skin2") };
        rider.AddComponent<Rigidbody>().isKinematic = true;
        rider.AddComponent<SphereCollider>().radius = 0.5f;
        GameObject inTube = Obj("plInTube", rider.transform);
        inTube.AddComponent<SphereCollider>().radius = 0.35f;
        inTube.AddComponent<ItemTrigger>();
        inTube.AddComponent<PlayerColliders>();
        player.plInTube = inTube.transform;
        player.plInTube2 = Obj("plInTube2", inTube.transform).transform;
        gc.playerShipBox = Obj("playerShipBox", player.plInTube2);
        gc.playerPrefab = Ship();
        Obj("shipHeading").AddComponent<shipHeading>().speedTr = rider.transform;

        // The tube obstacle and a nitro pickup lie on the first piece, one to each side.
        Transform firstPiece = Obj("firstPiece").transform;
        firstPiece.rotation = Quaternion.Euler(30, 0, 0);
        GameObject obstacle = Obj("obstacle", firstPiece, new Vector3(1.2f, -0.3f, 12));
        obstacle.tag = "obstacle";
        obstacle.AddComponent<MeshRenderer>().material = gc.matStandartDif;
        obstacle.AddComponent<MeshCollider>().radius = 0.4f;
        obstacle.AddComponent<obstController>().prizes = new[] { Pickup("prize_1", null), Pickup("prize_2", null) };
        gc.obstacles = new[] { obstacle };
        gc.nitroBlock = Pickup("nitro", firstPiece);
        gc.nitroBlock.transform.localPosition = new Vector3(-1.2f, -0.3f, 12);
    }

    // The player's model: the cars on a body that can be thrown, and the ragdoll with the skin.
    static GameObject Ship()
    {
        GameObject ship = Prefab("playerShip");
        PlayerContainer pc = ship.AddComponent<PlayerContainer>();
        pc.car = Obj("car", ship.transform);
        pc.car.AddComponent<Rigidbody>().isKinematic = true;
        pc.cars = new[] { Obj("car0", pc.car.transform), Obj("car1", pc.car.transform), Obj("car2", pc.car.transform) };
        GameObject ragdoll = Obj("ragdoll", ship.transform);
        pc.ragdoll = ragdoll.AddComponent<RagdollHelper>();
        GameObject pelvis = Obj("pelvis", ragdoll.transform);
        pc.ragdollPelvis = pelvis.AddComponent<Rigidbody>();
        pc.ragdollPelvis.isKinematic = true;
        pc.skin = pelvis.AddComponent<SkinnedMeshRenderer>();
        pc.waterParticle = Obj("waterParticle", ship.transform);
        return ship;
    }

    // A piece of track 20 long from its origin along +Z, bending by pitch and yaw on the way, with
    // five waypoints, and imEnder and the end trigger where it ends.
    static GameObject Piece(string name, float pitch, float yaw)
    {
        GameObject piece = Prefab(name);
        piece.AddComponent<MeshRenderer>();
        EndBlock end = piece.AddComponent<EndBlock>();
        end.wayPoints = new Transform[5];
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < end.wayPoints.Length; i++)
        {
            pos += Quaternion.Euler(pitch * (i + 0.5f) / end.wayPoints.Length, yaw * (i + 0.5f) / end.wayPoints.Length, 0) * Vector3.forward * 4;
            end.wayPoints[i] = Obj("wayPoint" + i, piece.transform, pos).transform;
        }
        end.imEnder = Obj("imEnder", piece.transform, pos).transform;
        end.imEnder.localRotation = Quaternion.Euler(pitch, yaw, 0);
        end.endTrigger = Obj("endTrigger", piece.transform, pos);
        end.endTrigger.tag = "endTube";
        end.endTrigger.AddComponent<SphereCollider>();
        end.buildings = Obj("buildings", piece.transform).transform;
        return piece;
    }

    static GameObject Item(string name, Obstacle.ObstacleType type)
    {
        GameObject item = Pickup("Item", null);
        item.name = name;
        item.AddComponent<Obstacle>().type = type;
        return item;
    }

    // A trigger tagged with its name; a prefab when it has no parent.
    static GameObject Pickup(string tag, Transform parent)
    {
        GameObject go = parent == null ? Prefab(tag) : Obj(tag, parent);
        go.tag = tag;
        go.AddComponent<SphereCollider>().radius = 0.35f;
        return go;
    }

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.isPrefab = true;
        return go;
    }

    static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    // A hidden window, with a title when it has one.
    static GameObject Window(string name, Transform parent, string title)
    {
        GameObject go = Obj(name, parent);
        if (title != null)
        {
            Label("title", go.transform, title);
        }
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject[] Elements(string name, Transform parent)
    {
        GameObject[] elements = new GameObject[3];
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i] = Obj(name + i, parent);
            elements[i].AddComponent<Image>();
        }
        return elements;
    }

    static T Named<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }
}
