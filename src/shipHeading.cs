using UnityEngine;

public class shipHeading : MonoBehaviour {

    public Transform speedTr;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Each frame, this turns to face along speedTr's heading.
        transform.rotation = Quaternion.FromToRotation(Vector3.forward, speedTr.forward);
    }

    void FixedUpdate()
    {

    }
}
