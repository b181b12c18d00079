// Stand-in for the force field shader controller: plain, keeps its values.
using UnityEngine;

public class ForceFieldController : MonoBehaviour
{
    public bool openAutoAnimation = true;
    public float openCloseProgress;
}
