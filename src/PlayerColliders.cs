/*
 * Reacts to the player's trigger contacts by tag. Obstacles end the run unless a shield is active,
 * both prize tags add crystals, and nitro refills the boost timer. All game state is reached
 * through the PlayerControl found in Start, so Start must run before any trigger arrives.
 */
using UnityEngine;

public class PlayerColliders : MonoBehaviour {
    private PlayerControl pl;

    private void Start() {
        pl = FindObjectOfType<PlayerControl>();
    }

    private void Update() {

    }

    private void OnTriggerEnter(Collider coll) {
        if (coll.CompareTag("obstacle"))
        {
            if (pl.gc.shieldActive)
            {
                if (pl.gc.shieldValue > 0)
                {
                    
                }
            }
            else
            {
                // The "lanridor" counter cycles 0, 1, 2, 0 across lost runs. A run lost at 2
                // resets it to 0.
                if (PlayerPrefs.GetInt("lanridor") < 2)
                {
                    PlayerPrefs.SetInt("lanridor",PlayerPrefs.GetInt("lanridor") + 1);
                }
                else
                {
                    PlayerPrefs.SetInt("lanridor",0);
                }
                pl.gc.SavePlayerPrefs();
                pl.gc.wndGame.SetActive(false);
                pl.gc.wndLose.SetActive(true);
                // Disabling the component stops Unity from calling its per-frame methods, which
                // freezes player control once the lose window is shown.
                pl.enabled = false;
                pl.gc.soundsManager.PlayOneShot(pl.gc.soundsBox[3]);
                Destroy(coll.gameObject);
            }
        }
        else if (coll.CompareTag("prize_1"))
        {
            pl.gc.soundsManager.PlayOneShot(pl.gc.soundsBox[0]);
            pl.gc.cristals += 10;
            LANRIDORFlurry.Instance.pSetEventStr("cristal");
            Destroy(coll.gameObject);
        }
        else if (coll.CompareTag("prize_2"))
        {
            // This branch matches prize_1 except for the sound clip, index 1 instead of 0.
            pl.gc.soundsManager.PlayOneShot(pl.gc.soundsBox[1]);
			pl.gc.cristals += 10;
            LANRIDORFlurry.Instance.pSetEventStr("cristal");
            Destroy(coll.gameObject);
		}
        else if(coll.CompareTag("nitro"))
        {
            // The timer is set to its maximum rather than increased, so picking up nitro while
            // boosted only refills it.
            pl.nitroTimer = pl.nitroTimeMax;
            LANRIDORFlurry.Instance.pSetEventStr("nitro");
            Destroy(coll.gameObject);
        }
    }
}
