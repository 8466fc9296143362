/*
 * Holds player references: ragdoll, pelvis body, car models, skin, water particle.
 */
using UnityEngine;

public class PlayerContainer : MonoBehaviour {
    public RagdollHelper ragdoll;
    public Rigidbody ragdollPelvis;
    public GameObject car,waterParticle;
	public SkinnedMeshRenderer skin;
    public GameObject[] cars;
}
