using UnityEngine;

public partial class AbilityHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so null until this component's Awake has run.
    /// </summary>
    public static AbilityHandler instance;

    private void Awake()
    {
        // A later instance overwrites this; the last to wake wins.
        instance = this;
    }
}
