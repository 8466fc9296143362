using UnityEngine;

/// <summary>
/// One piece of track: its waypoints in ride order, imEnder where the next piece attaches, the
/// end trigger and the buildings beside it, and its neighbours in the chain.
/// </summary>
public class EndBlock : MonoBehaviour
{
    public GameController.SliderPart type;
    public Transform[] wayPoints;
    public Transform imEnder;
    public GameObject endTrigger;
    public Transform buildings;
    public GameObject previousBlock;
    public GameObject nextBlock;

    public void SetMaterialsSet(int biom)
    {
        GetComponent<MeshRenderer>().material = GameController.Instance.biomMaterials[biom];
    }
}
