using System;
using UnityEngine;

/// <summary>
/// Plays animations by id on the Animator of this object (or of a child). A non-looping
/// animation finishes after its length divided by the speed; then animationFinished is set and
/// OnAnimationFinished is raised once.
/// </summary>
public class EasyAnimator : MonoBehaviour
{
    /// <summary>
    /// Animation ids that the code names.
    /// </summary>
    public static class Animation
    {
        public const int none = 0;
        public const int nc_trident = 1201;
    }

    public Animator animator;
    // Played when the object starts, if set.
    public int startAnimationId;
    public int currentanimationId;
    // True while nothing is playing, so a first animation can always start.
    public bool animationFinished = true;
    // The blend into a new animation takes 1 / transitionSpeed seconds.
    public float transitionSpeed = 10f;

    public event Action OnAnimationFinished;

    float timer;
    bool looping;

    void Awake()
    {
        if (animator == null) animator = GetComponentInChildren<Animator>();
        if (animator == null) animator = gameObject.AddComponent<Animator>();
    }

    void Start()
    {
        if (startAnimationId != 0)
        {
            PlayAnimation(startAnimationId);
        }
    }

    public void PlayAnimation(int id)
    {
        PlayAnimation(id, 1f);
    }

    public void PlayAnimation(int id, float speed)
    {
        if (animator == null) Awake();

        EasyAnimationHandler.EasyAnimation anim = EasyAnimationHandler.Find(id);
        if (speed <= 0) speed = 1f;

        currentanimationId = id;
        animator.speed = speed;
        animator.CrossFade(anim.name, 1f / transitionSpeed);

        looping = anim.loop;
        timer = anim.length / speed;
        animationFinished = false;
    }

    void Update()
    {
        if (!animationFinished && !looping)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                animationFinished = true;
                OnAnimationFinished?.Invoke();
            }
        }
    }
}
