// Stand-in for the Twirl camera effect of Unity's Standard Assets: it keeps its angle and draws
// nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Twirl : MonoBehaviour
    {
        public float angle;
    }
}
