/*
 * Marks a scene object as one of four obstacle kinds.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
    public enum ObstacleType { Wall, Coin, Speed, Invisible };
    public ObstacleType type;
}
