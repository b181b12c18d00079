/*
 * Fades the AudioSource on this object toward targetVolume while a condition holds, and toward
 * silence otherwise. Once a second, starting one second after Start, the condition is recomputed.
 * It is either whether targetObject is active in the hierarchy, where a null target counts as
 * inactive, or CBActions' verdict on the checks string.
 */
using UnityEngine;

public class AudioSourceVolumeChanger : MonoBehaviour {

    public GameObject targetObject;
    AudioSource audioSource;

    public enum States {
        gameobjectActive,
        checks,
    }
    public States state;

    public bool active;
    public float targetVolume = 1f;
    public float fadeSpeed = 0.5f;
    public string checks = "";

    void Start() {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) {
            Debug.LogError("AudioSource not found! Onigiri~");
        }
        InvokeRepeating("Tick1000", 1f, 1f);
    }

    void OnDestroy() {
        CancelInvoke();
    }

    void Tick1000() {
        if (state == States.gameobjectActive) {
            if (targetObject != null) {
                if (targetObject.activeInHierarchy) {
                    active = true;
                } else {
                    active = false;
                }
            } else {
                active = false;
            }
        } else {
            if (state == States.checks) {
                active = CBActions.instance.CheckCBChecks(checks, this);
            }
        }
    }

    /// <summary>
    /// Linear fade at fadeSpeed per second: with the default 0.5, rising from 0 to a volume of 1
    /// takes two seconds.
    /// </summary>
    void Update() {
        if (active) {
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, targetVolume, fadeSpeed * Time.deltaTime);
        } else {
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0f, fadeSpeed * Time.deltaTime);
        }
    }
}
