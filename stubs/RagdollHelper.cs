// Stand-in for the ragdoll script the player's model carries: setting ragdolled true hands the
// rigidbodies below it to the physics (not kinematic), false takes them back.
using UnityEngine;

public class RagdollHelper : MonoBehaviour
{
    bool state;

    public bool ragdolled
    {
        get { return state; }
        set
        {
            state = value;
            SetKinematic(transform, !value);
        }
    }

    static void SetKinematic(Transform t, bool kinematic)
    {
        Rigidbody rb = t.GetComponent<Rigidbody>();
        if (rb != null) rb.isKinematic = kinematic;
        foreach (Transform child in t.children) SetKinematic(child, kinematic);
    }
}
