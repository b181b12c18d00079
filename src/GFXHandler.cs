/// <summary>
/// Spawns effect prefabs loaded from Resources at "GFX/gfx_" plus a numeric id, then places them at
/// a world position or parents them to a transform or to a unit's hand. Each copy is destroyed
/// after a lifetime, which is 10 seconds unless a duration is given or a particle system sets it.
/// The world-position and following methods first pass the id and a position to RPCSender unless
/// dontSyncNetwork is set. PlayNetworkEffect and the hand methods never call RPCSender. Other
/// scripts reach all of this through the static instance set in Awake.
/// </summary>
public class GFXHandler : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so it stays null until this component has woken; with several instances, the
    /// last one to wake wins.
    /// </summary>
    public static GFXHandler instance;

    /// <summary>
    /// Named effect ids. heal, shield, regenManaEffect, onFire and beartrapsnap are the ids the literal
    /// calls use for the same effect (health added, hit blocked, mana restored, dragonfire burn, the
    /// buff 96 bolt's end effect in NPC.Death); the rest take free ids above the highest literal one (287).
    /// </summary>
    public static class Effect
    {
        /// <summary>
        /// These values are passed as the i argument of the Play methods, which load the prefab at
        /// "GFX/gfx_" plus the number, so heal loads "GFX/gfx_61".
        /// </summary>
        public const int heal = 61, shield = 149, regenManaEffect = 40, onFire = 282;
        public const int stun = 288, beartrapsnap = 238, spellpower = 289, accuracyboostbuff = 290, assassinshood = 291, assassinsmask = 292,
            assassinsshadowblade = 293, redbloodpuff = 295, battlecryspellbuff = 296, manadrain = 297,
            darkexplosion = 298, scentoftheprey = 299, electricaleffect = 300, ghostloot = 301, questCompleteEffect = 302;
    }

    /// <summary>
    /// When true, the broadcasting methods only play locally; PlayNetworkEffect and the hand
    /// methods never call RPCSender, so the flag does not affect them.
    /// </summary>
    public bool dontSyncNetwork;

    private void Awake()
    {
        instance = this;
    }

    private void Start() { }

    public UnityEngine.GameObject PlayNetworkEffect(int i, UnityEngine.Vector3 pos)
    {
        // Resources.Load returns null when no prefab exists for the id, and Instantiate then
        // throws, so an unknown id fails here rather than doing nothing.
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.position = pos;
        // Destruction is scheduled rather than immediate: the returned object lives for 10
        // seconds, after which callers still holding it see a destroyed object.
        UnityEngine.Object.Destroy(effect, 10f);
        return effect;
    }

    public void PlayEffectLookAt(int i, UnityEngine.Vector3 pos, UnityEngine.Vector3 lookAtPos)
    {
        PlayEffectLookAt(i, pos, lookAtPos, 10f);
    }

    public void PlayEffectLookAt(int i, UnityEngine.Vector3 pos, UnityEngine.Vector3 lookAtPos, float duration)
    {
        if (!dontSyncNetwork)
        {
            // Only the id and position go to RPCSender; the look-at target and the duration are
            // not sent, and the broadcast happens before the local copy is made.
            RPCSender.instance.PlayGfx(i, pos);
        }
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.position = pos;
        effect.transform.LookAt(lookAtPos);
        UnityEngine.Object.Destroy(effect, duration);
    }

    public UnityEngine.GameObject PlayEffect(int i, UnityEngine.Vector3 pos)
    {
        if (!dontSyncNetwork)
        {
            RPCSender.instance.PlayGfx(i, pos);
        }
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.position = pos;
        float lifetime = 10f;
        // Only a ParticleSystem on the prefab's root counts, because GetComponent does not search
        // children; without one, the 10 second default stays.
        UnityEngine.ParticleSystem particles = effect.GetComponent<UnityEngine.ParticleSystem>();
        if (particles != null)
        {
            // The lifetime is the system's main duration plus 3 seconds, so a 2 second system is
            // destroyed after 5 seconds.
            lifetime = particles.main.duration + 3f;
        }
        UnityEngine.Object.Destroy(effect, lifetime);
        return effect;
    }

    public UnityEngine.GameObject PlayEffect(int i, UnityEngine.Vector3 pos, float duration)
    {
        if (!dontSyncNetwork)
        {
            RPCSender.instance.PlayGfx(i, pos);
        }
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.position = pos;
        UnityEngine.Object.Destroy(effect, duration);
        return effect;
    }

    public UnityEngine.GameObject PlayFollowingEffect(int i)
    {
        // Relies on Player.instance existing, and parents the effect to the local player's
        // transform.
        return PlayFollowingEffect(i, Player.instance.transform);
    }

    public UnityEngine.GameObject PlayFollowingEffect(int i, UnityEngine.Transform t)
    {
        if (!dontSyncNetwork)
        {
            // Only t's current world position is sent with the id; the transform itself is not.
            RPCSender.instance.PlayGfx(i, t.position);
        }
        // Instantiating with t as the parent makes the effect move with t, and destroying t
        // destroys the effect early.
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)), t);
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        // Resetting both local values puts the effect at t's origin and aligns it with t's axes;
        // the overload below resets only the position and keeps the prefab's own local rotation.
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        UnityEngine.Object.Destroy(effect, 10f);
        return effect;
    }

    public UnityEngine.GameObject PlayFollowingEffect(int i, UnityEngine.Transform t, float time)
    {
        if (!dontSyncNetwork)
        {
            RPCSender.instance.PlayGfx(i, t.position);
        }
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)), t);
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        UnityEngine.Object.Destroy(effect, time);
        return effect;
    }

    public void PlayMainHandEffect(UnityEngine.Transform t, int i)
    {
        PlayMainHandEffect(t, i, 10f);
    }

    public void PlayMainHandEffect(UnityEngine.Transform t, int i, float time)
    {
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        // FindDeepChild supplies the child named MainHandPosition under t; the local pose is reset
        // right after, so the world position kept by SetParent does not matter.
        effect.transform.SetParent(TransformDeepChildExtension.FindDeepChild(t, "MainHandPosition"));
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        UnityEngine.Object.Destroy(effect, time);
    }

    public void PlayMainHandEffect(Unit t, int i)
    {
        PlayMainHandEffect(t, i, 10f);
    }

    public void PlayMainHandEffect(Unit t, int i, float time)
    {
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.SetParent(t.GetMainHandTransform());
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        UnityEngine.Object.Destroy(effect, time);
    }

    public void PlayMainHandEffectLookAt(Unit t, UnityEngine.Vector3 lookat, int i, float time)
    {
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.SetParent(t.GetMainHandTransform());
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        // LookAt runs after the local rotation is reset, so it sets the facing at spawn; after
        // that, hand movement rotates the effect along with its parent.
        effect.transform.LookAt(lookat);
        UnityEngine.Object.Destroy(effect, time);
    }

    public void PlayOffHandEffectLookAt(Unit t, UnityEngine.Vector3 lookat, int i, float time)
    {
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.SetParent(t.GetOffHandTransform());
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        effect.transform.LookAt(lookat);
        UnityEngine.Object.Destroy(effect, time);
    }

    public void PlayOffHandEffect(Unit t, int i)
    {
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GFX/gfx_" + i, typeof(UnityEngine.GameObject)));
        effect.transform.SetParent(t.GetOffHandTransform());
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.localRotation = UnityEngine.Quaternion.identity;
        UnityEngine.Object.Destroy(effect, 10f);
    }

    private void Update() { }
}
