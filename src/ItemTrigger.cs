/*
 * Handles the player's trigger entering objects tagged "Item" and dispatches on their Obstacle
 * type, ignoring everything once the player is dead. A wall ends the run unless invisibility is
 * active and is left in place. Coins and power-ups are applied through GameController and then
 * destroyed.
 */
using UnityEngine;

public class ItemTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Item")
        {
            if (GameController.Instance.player.isDead)
            {
                return;
            }
            Obstacle.ObstacleType itemType = coll.gameObject.GetComponent<Obstacle>().type;
            switch (itemType)
            {
                case Obstacle.ObstacleType.Wall:
                    if (!GameController.Instance.isInvisibleActive)
                    {
                        GameController.Instance.EndGame();
                    }
                    break;
                case Obstacle.ObstacleType.Coin:
                    // A coin is worth 1 crystal, or 2 while the speed boost is active, and plays
                    // sound 4.
                    int moneyToAdd = 1;
                    if (GameController.Instance.isSpeedActive)
                    {
                        moneyToAdd = 2;
                    }
                    GameController.Instance.soundsManager.PlayOneShot(GameController.Instance.soundsBox[4]);
                    GameController.Instance.GimmeMoney(moneyToAdd);
                    Destroy(coll.gameObject);
                    break;
                case Obstacle.ObstacleType.Invisible:
                    GameController.Instance.ActivateInvisible();
                    Destroy(coll.gameObject);
                    break;
                case Obstacle.ObstacleType.Speed:
                    GameController.Instance.ActivateSpeed();
                    Destroy(coll.gameObject);
                    break;
            }
        }
    }
}
