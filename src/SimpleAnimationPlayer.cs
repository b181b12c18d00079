/*
 * Plays one EasyAnimator animation, adding the component if absent, on the first Update after each
 * enable, at either the fixed speed or a random speed between minSpeed and maxSpeed.
 */
using UnityEngine;
public class SimpleAnimationPlayer : MonoBehaviour
{
    public int animationId;

    private EasyAnimator eAnim;
    public bool randomSpeed;
    public float minSpeed;
    public float maxSpeed;
    public float speed = 1;
    void Start()
    {
        
    }

    /// <summary>
    /// Cleared by OnEnable so that re-enabling replays the animation.
    /// </summary>
    bool latestart;
    void OnEnable()
    {
        latestart = false;
    }

    void Update()
    {
        if (!latestart)
        {
            latestart = true;
            eAnim = GetComponent<EasyAnimator>();
            if (eAnim == null) { eAnim = gameObject.AddComponent<EasyAnimator>(); }
            if (randomSpeed)
            {
                eAnim.PlayAnimation(animationId, Random.Range(minSpeed, maxSpeed));
                return;
            }
            eAnim.PlayAnimation(animationId, speed);
        }
    }
}
