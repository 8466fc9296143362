/*
 * Sets up an obstacle once at spawn: a random spin direction, whether it spins (never in game mode
 * 3), and a random spin speed. A non-spinning obstacle gets a random prize attached as a child.
 * FixedUpdate applies the spin around the local forward axis.
 */
using UnityEngine;

public class obstController : MonoBehaviour {
    public bool isRotate;
    public float speedRotate;
    public int direction;
    public GameObject[] prizes;
    public GameController gc;

    // Use this for initialization
    void Start () {
        gc = FindObjectOfType<GameController>();
        // The integer range gives -1, 0 or 1, so rolls repeat until direction is -1 or 1.
        do
        {
            direction = Random.Range(-1, 2);
        } while (direction == 0);
        if (gc.gameMode != 3)
        {
            if (Random.Range(0, 2) == 1)
            {
                isRotate = true;
            }
            else
            {
                isRotate = false;
            }
        }
        else
        {
            isRotate = false;
        }

        // The integer overload gives 0 to 249 degrees per second.
        speedRotate = Random.Range(0, 250);
        if (!isRotate) {
            // The update step sets i to 0 or 1 and then adds one, so i is at least 1 and the body
            // runs once.
            for (int i = 0; i < 1; i = Random.Range(0, 2), i++)
            {
                GameObject prize = Instantiate(prizes[Random.Range(0, prizes.Length)], transform.position, Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z));
                prize.transform.parent = transform;

                // The prize is turned by 0 to 359 degrees about local z and pushed back by -5, -4
                // or -3 along local z.
                int ang = Random.Range(0, 360);

                prize.transform.localRotation = Quaternion.Euler(prize.transform.localRotation.eulerAngles.x, prize.transform.localRotation.eulerAngles.y, prize.transform.localRotation.eulerAngles.z+ang);
                prize.transform.localPosition = new Vector3(prize.transform.localPosition.x, prize.transform.localPosition.y, prize.transform.localPosition.z + Random.Range(-5, -2));
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
    }

    void FixedUpdate()
    {
        if (isRotate)
        {
            // Rotate defaults to local space; inside FixedUpdate, Time.deltaTime returns the fixed
            // step.
            transform.Rotate(Vector3.forward, speedRotate * direction * Time.deltaTime);
        }
    }
}
