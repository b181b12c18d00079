/*
 * FootR and FootL play a dust effect at the matching foot and the next footstep sound, but only
 * while the parent UnitPathFinder reports the unit moving toward a target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Footsteps : MonoBehaviour
{
    UnitPathFinder pfinder;

    public Unit unit;
    public List<int> footStepSounds = new List<int>();
    public int footStepSoundIndex;

    // Start is called before the first frame update
    void Start()
    {
        pfinder = GetComponentInParent<UnitPathFinder>();
        // Falls back to a default set of sound ids when none are assigned.
        if (footStepSounds.Count == 0) 
            footStepSounds = new List<int>() { 5, 7, 8, 9, 11};
    }

    public void PlayFootStep(bool right)
    {
        if (pfinder == null) return;

        if (pfinder.IsMovingTowardsTarget())
        {
            // Turned off only around the effect, so footstep dust stays local.
            GFXHandler.instance.dontSyncNetwork = true;

            {
                if (right)
                {
                    GFXHandler.instance.PlayEffect(44, unit.GetRightFootPosition());
                } else
                {
                    GFXHandler.instance.PlayEffect(44, unit.GetLeftFootPosition());
                }
            }

            GFXHandler.instance.dontSyncNetwork = false;

            AudioHandler.instance.PlaySound(footStepSounds[footStepSoundIndex], transform.position);

            // Walks through the sounds in order and wraps to the first after the last.
            footStepSoundIndex += 1;
            if (footStepSoundIndex >= footStepSounds.Count) footStepSoundIndex = 0;
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void FootR()
    {
        PlayFootStep(true);
    }
    public void FootL()
    {
        PlayFootStep(false);
    }
}
