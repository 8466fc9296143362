/*
 * Pulses an Image's alpha up to 1 and back down to 0.3 at one unit per second, keeping its
 * starting RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class shieldTween : MonoBehaviour {

    bool isDown;
    float alpha;
    Image im;
    Color startColor;
    // Use this for initialization
    void Start () {
        im = GetComponent<Image>();
        startColor = im.color;
    }
	
	// Update is called once per frame
	void Update () {
        // Alpha starts at 0, so the first rise begins from fully transparent.
        if (!isDown)
        {
            alpha += Time.deltaTime;
            if (alpha >= 1)
            {
                isDown = !isDown;
            }
        }
        else
        {
            alpha -= Time.deltaTime;
            if (alpha <= 0.3f)
            {
                isDown = !isDown;
            }
        }
        im.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
    }
}
