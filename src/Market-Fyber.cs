/*
 * Runs a menu scene that is also a shop for skins and cars, keeping coins, owned items and
 * equipped items in PlayerPrefs. Start loads the saved state and scores. The UI handlers
 * (ChangeMode, ChangeItem, BuyItem, StartGame) change either the browsed index or the equipped
 * index. UpdateMarket then saves money and the equipped ids and redraws the tabs, button label,
 * price and description. Once isStarted is set, Update fades the screen and loads the "game"
 * scene. Meanwhile the object keeps flying forward, and OnTriggerEnter chains new tube pieces
 * ahead of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class menuGame : MonoBehaviour {

    /// <summary>
    /// Cache filled lazily by Instance on first access; it stays null if no menuGame exists in the
    /// scene.
    /// </summary>
    private static menuGame _instance;
	public GameObject glassTube;
	public GameObject previousTube;
    public bool isStarted;
    public Image shadow;
	public Text easyModText;
	public Text normalModText;
	public Text twirlModText;
	public Text hardModText;
	private float speed;
	private float alpha;
	public int money;
	public Text moneyText;
	public Text btnSelectText;
	public GameObject priceObj;
    /// <summary>
    /// idSkin and idCar are the equipped items that get saved, while isSkinSelected and
    /// isCarSelected are the items being browsed; BuyItem and UpdateMarket compare each pair.
    /// </summary>
    public int idSkin;
    public int isSkinSelected;
    public int idCar;
    public int isCarSelected;
    public bool skinMode;
    public GameObject wndWarrning;
    public GameObject wndMenu;
    public GameObject wndShop;
    public GameObject wndLoading;

    [Header("WaterSlider")]
    public GameObject canvasURL;
	public SkinnedMeshRenderer skin;
	public GameObject[] cars;
	public Material[] skinMaterials;
	public GameObject skinButton;
	public GameObject carButton;
    public GameObject boom;
	public Text itemDescription;
	public Text priceText;
	public string[] skinDescriptions;
	public string[] carDescriptions;
	public int[] carPrice;
	public int[] skinPrice;

    public static menuGame Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<menuGame>();
            }
            return _instance;
        }
    }

	// Use this for initialization
	void Start () {
		alpha = 0;
		speed = 15;
		// Browsing starts on the equipped item; a saved index outside the arrays would throw on
		// the next lines.
		isSkinSelected = idSkin = PlayerPrefs.GetInt ("idSkin", 0);
		isCarSelected = idCar = PlayerPrefs.GetInt ("idCar", 0);
		skin.material = skinMaterials[idSkin];
        // Every car is hidden first so that only the equipped one is visible.
        for (int i = 0; i < cars.Length; i++) {
			cars[i].SetActive(false);
		}
		cars [idCar].SetActive (true);
		skinMode = true;
        wndLoading.SetActive(true);

        money = PlayerPrefs.GetInt("cristals", 0);

        // On first run, skin 0 and car 0 are marked owned, so the defaults show PLAY instead of
        // BUY.
        if(PlayerPrefs.GetInt("init", 0) == 0)
        {
            // init setup
            PlayerPrefs.SetInt("init", 1);
            PlayerPrefs.SetInt("boughtSkin0", 1);
            PlayerPrefs.SetInt("boughtCar0", 1);
        }

        // One-shot flag that opens the shop instead of the main menu; it is cleared so the next
        // visit shows the menu.
        if (PlayerPrefs.GetInt("enterShopOnMenu", 0) == 1)
        {
            wndMenu.SetActive(false);
            wndShop.SetActive(true);
            PlayerPrefs.SetInt("enterShopOnMenu", 0);
        }

        priceObj.SetActive(false);

        // The keys scoreTop_0 to scoreTop_3 fill the normal, twirl, hard and easy fields in that
        // order.
        normalModText.text = PlayerPrefs.GetInt("scoreTop_0").ToString();
        twirlModText.text = PlayerPrefs.GetInt("scoreTop_1").ToString();
        hardModText.text = PlayerPrefs.GetInt("scoreTop_2").ToString();
        easyModText.text = PlayerPrefs.GetInt("scoreTop_3").ToString();
		UpdateMarket ();
    }
	
	// Update is called once per frame
	void Update () {
		// Movement runs every frame at 15 units per second, whether or not the game has started.
		transform.position += transform.forward * speed * Time.deltaTime;
        if (isStarted) {
			// While the fog end distance is above 2, it shrinks by 80 per second, clamped at 0.
			if(RenderSettings.fogEndDistance>2)
			RenderSettings.fogEndDistance =Mathf.Max(0 , RenderSettings.fogEndDistance - Time.deltaTime*80);
			// Alpha grows by deltaTime, so the black fade takes about one second before the scene
			// loads.
			shadow.color = new Color (0, 0, 0, alpha += Time.deltaTime);
			if (alpha >= 1) {
				Application.LoadLevel("game");
			}
		}
	}

	public void ChangeMode(bool isSkinMode)
	{
		skinMode = isSkinMode;
		UpdateMarket ();
	}

	/// <summary>
	/// side is added to the browsed index of the active category, wrapping at both ends.
	/// </summary>
	public void ChangeItem(int side)
	{
		if (skinMode) {
			_ChangeSkin(side);
		} else {
			_ChangeCar (side);
		}
		UpdateMarket ();
	}

	/// <summary>
	/// Always starts mode 3; setting isStarted through _selectModeAndStart is what triggers the
	/// fade in Update.
	/// </summary>
	public void StartGame()
	{
        _selectModeAndStart(3);
        wndShop.SetActive(false);
        wndLoading.SetActive(true);
        canvasURL.SetActive(false);
        GBNHZshow.Instance.Show("startgame");
        LANRIDORFlurry.Instance.pSetEventStr("Tap Play Game MM");
    }

	/// <summary>
	/// One button with three roles that match the label set by UpdateMarket: BUY for an unowned
	/// item, PLAY when the browsed item is already equipped, and SELECT to equip an owned one.
	/// </summary>
	public void BuyItem()
	{
		if (skinMode) {
			if (PlayerPrefs.GetInt ("boughtSkin" + isSkinSelected, 0) == 0) {
				_BuySkin ();
			} else {
				if (idSkin == isSkinSelected) {
					StartGame ();
				} else {
					_SelectSkin ();
				}
			}
		} else {
			if (PlayerPrefs.GetInt ("boughtCar" + isCarSelected, 0) == 0) {
				_BuyCar ();
			} else {
                if (idCar == isCarSelected)
                {
						StartGame ();
				} else {
					_SelectCar ();
				}
			}
		}
	    UpdateMarket ();
	}

	public void _ChangeCar(int side)
	{
		// The current model is hidden before the index moves, so exactly one car stays active.
		cars[isCarSelected].SetActive(false);
		isCarSelected += side;
		// Wrap example with 5 cars: at 0 with side -1 gives (-1+5)%5 = 4, and at 4 with side +1
		// gives (5+5)%5 = 0.
		isCarSelected = (isCarSelected+cars.Length)%cars.Length;
		cars[isCarSelected].SetActive(true);
		UpdateMarket ();
	}
	public void _ChangeSkin(int side)
	{
		isSkinSelected += side;
		isSkinSelected = (isSkinSelected+skinMaterials.Length)%skinMaterials.Length;
		skin.material = skinMaterials[isSkinSelected];
		UpdateMarket ();
	}

	public void _BuyCar()
	{
		// Nothing changes if money is short. Ownership is saved immediately, while the reduced
		// money is saved by the UpdateMarket call below.
		if (CheckBuy (carPrice [isCarSelected])) {
			PlayerPrefs.SetInt("boughtCar" + isCarSelected, 1);
			GBNHZshow.Instance.Show("buyitem");
			money -= carPrice [isCarSelected];
            LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Car" + isCarSelected);
        }
		UpdateMarket ();
	}

	/// <summary>
	/// Only equips in memory; PlayerPrefs gets idSkin when BuyItem then calls UpdateMarket.
	/// </summary>
	public void _SelectSkin()
	{
        idSkin = isSkinSelected;

    }

	public void _SelectCar()
	{
        idCar = isCarSelected;
	}

	public void _BuySkin()
	{
		if (CheckBuy (skinPrice [isSkinSelected])) {
			PlayerPrefs.SetInt("boughtSkin" + isSkinSelected, 1);
			GBNHZshow.Instance.Show("buyitem");
			money -= skinPrice [isSkinSelected];
			LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Skin" + isSkinSelected);
        }
		UpdateMarket ();
	}

    public void _ExitShop()
    {
    }


    /// <summary>
    /// Every call saves money, idSkin and idCar. It then highlights the active tab (full alpha, 1.2
    /// scale) and dims the other (half alpha, scale 1). The price panel is shown only for unowned
    /// items.
    /// </summary>
    private void UpdateMarket()
	{
		PlayerPrefs.SetInt ("cristals", money);
		PlayerPrefs.SetInt ("idSkin", idSkin);
		PlayerPrefs.SetInt ("idCar", idCar);
		if (skinMode) {
			skinButton.GetComponent<Image>().color = new Color (1, 1, 1, 1);
			carButton.GetComponent<Image>().color = new Color (1, 1, 1, 0.5f);
			skinButton.transform.localScale = new Vector3(1.2f, 1.2f, 1);
			carButton.transform.localScale = new Vector3(1, 1, 1);
			
			if (PlayerPrefs.GetInt ("boughtSkin" + isSkinSelected, 0) == 1) {
				priceObj.SetActive(false);
				if (idSkin != isSkinSelected) {
					btnSelectText.text = "SELECT";
				} else {
					btnSelectText.text = "PLAY";
				}
			} else {
				priceObj.SetActive(true);
				btnSelectText.text = "BUY";
			}
			priceText.text = skinPrice [isSkinSelected].ToString ();
			itemDescription.text = skinDescriptions [isSkinSelected];
		} else {
			carButton.GetComponent<Image>().color = new Color (1, 1, 1, 1);
			skinButton.GetComponent<Image>().color = new Color (1, 1, 1, 0.5f);
			carButton.transform.localScale = new Vector3(1.2f, 1.2f, 1);
			skinButton.transform.localScale = new Vector3(1, 1, 1);
			priceText.text = carPrice [isCarSelected].ToString ();
			if (PlayerPrefs.GetInt ("boughtCar" + isCarSelected, 0) == 1) {
				priceObj.SetActive(false);
				if (idCar != isCarSelected) {
					btnSelectText.text = "SELECT";
				} else {
					btnSelectText.text = "PLAY";
				}
			} else {
				priceObj.SetActive(true);
				btnSelectText.text = "BUY";
			}
			itemDescription.text = carDescriptions [isCarSelected];
		}
		moneyText.text = money.ToString ();
	}

	/// <summary>
	/// On an endTube trigger, a new piece spawns at the end marker imEnder of the newest piece and
	/// links back to it. The piece two steps back is destroyed: with newest B whose previousBlock
	/// is A, A is removed, C spawns at B's end, and C becomes previousTube.
	/// </summary>
	void OnTriggerEnter(Collider coll)
	{
		if(coll.CompareTag("endTube"))
		{
			if(previousTube!=null)
			{
				Destroy(previousTube.GetComponent<EndBlock>().previousBlock);
				GameObject tube = Instantiate(glassTube, previousTube.GetComponent<EndBlock>().imEnder.position, previousTube.GetComponent<EndBlock>().imEnder.rotation);
				tube.GetComponent<EndBlock>().previousBlock = previousTube;
				previousTube = tube;
			} else {
				// With no piece spawned yet, the tube that owns the hit collider is used as the
				// base.
				GameObject tube = Instantiate(glassTube, coll.transform.parent.GetComponent<EndBlock>().imEnder.position, coll.transform.parent.GetComponent<EndBlock>().imEnder.rotation);
				tube.GetComponent<EndBlock>().previousBlock = coll.transform.parent.gameObject;
				previousTube = tube;
			}
		}
	}

	/// <summary>
	/// Saves idMode under "mode" and reports a labelled event for ids 0 to 3; any other id is saved
	/// with no event.
	/// </summary>
	public void _selectModeAndStart(int idMode)
	{
		PlayerPrefs.SetInt ("mode", idMode);
		if (idMode == 0) {
			LANRIDORFlurry.Instance.pSetEventKeyVal ("select ", " STANDART MODE(0)");
		} else if (idMode == 1) {
			LANRIDORFlurry.Instance.pSetEventKeyVal ("select ", " TWIRL MODE(1)");
		} else if(idMode == 2){
			LANRIDORFlurry.Instance.pSetEventKeyVal ("select ", " SPEED MODE(2)");
		} else if(idMode == 3){
			LANRIDORFlurry.Instance.pSetEventKeyVal ("select ", " EASY MODE(3)");
		}
		isStarted = true;
	}

	/// <summary>
	/// Adds value and saves the total; UpdateMarket saves it again and refreshes the money text.
	/// </summary>
	public void GimmeMoney(int value)
	{
		money += value;
		PlayerPrefs.SetInt ("cristals", money);
		UpdateMarket ();
	}

	/// <summary>
	/// Equal money is enough: 100 money buys an item priced 100.
	/// </summary>
	public bool CheckBuy(int price)
	{
		return money >= price;
	}
}
