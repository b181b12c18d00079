/*
 * Wraps the furniture in a new parent object at start so it and its TileBlocker children move
 * together, and can start a fixed animation on it. Preview copies are left in place and only have
 * their Animator switched off, and disabling the object also turns the Animator off.
 */
using UnityEngine;

public class POHFurnitureAnimation : MonoBehaviour
{
    public GameObject parent;

    public bool preview;
    public bool playAnimation;

    void Start()
    {
        if (!preview)
        {
            //Make this object the child of a parent, since going back to idle is a bit buggy
            parent = new GameObject("parent");

            // The new parent copies the furniture's world pose, so the SetParent calls below leave
            // everything where it was while moving it one level deeper.
            parent.transform.position = transform.position;
            parent.transform.rotation = transform.rotation;

            parent.transform.SetParent(transform.parent);

            foreach (var item in GetComponentsInChildren<TileBlocker>())
            {
                item.gameObject.transform.SetParent(parent.transform);
            }

            transform.SetParent(parent.transform);

            if (playAnimation)
            {
                GetComponent<EasyAnimator>().PlayAnimation(EasyAnimator.Animation.nc_trident);
            }

            
        }
        else
        {
            // Preview copies skip the reparenting entirely.
            GetComponent<Animator>().enabled = false;
        }

        
    }

    private void OnDisable()
    {
        GetComponent<Animator>().enabled = false;
    }

    void Finished()
    {

    }
    void Update()
    {
        
    }
}
