using UnityEngine;

/// <summary>
/// Hammer cycle: when any unit comes within 2 units it drops fast, hits, rises slowly for 2 s, then
/// goes idle until something is in range again.
/// </summary>
public class HammerTrap : MonoBehaviour
{
    public Transform hammerHitPos;
    public GameObject hammer;
    public bool hammerActive;
    public int hammerDirection;
    public float hammerTimer;
    public float hammerRotation;

    private void Start() {
        // 0 down, 1 up

        hammerActive = true;
        hammerDirection = 1;
    }

    private void Update() {
        if (hammerActive) {
            if (hammerDirection == 0) {
                hammerTimer += 1 * Time.deltaTime;
                // At 200°/s the drop from 290 to 190 takes about 0.5 s.
                hammerRotation -= 200f * Time.deltaTime;
                if (hammerRotation < 190f) {
                    hammerRotation = 190f;
                }
                hammer.transform.localRotation = Quaternion.Euler(hammerRotation, 0f, 270f);
                // Damage is dealt on the first frame below 200, once per swing, and then the
                // hammer reverses.
                if (hammerRotation < 200f) {
                    foreach (var u in UnitHandler.instance.units) {
                        if (u != null) {
                            if (Vector3.Distance(hammerHitPos.position, u.transform.position) < 2f) {
                                // The very high accuracy makes a miss unlikely; damage is rolled
                                // from 100 to 300.
                                u.TakeDamage(new DamageHandler.Damage() {
                                    damage = JalvetraRuntimeUtils.Random(100, 300),
                                    attackerAccuracy = 10000,
                                    damageType = DamageHandler.DamageType.physical,
                                });
                            }
                        }
                    }
                    hammerDirection = 1;
                    hammerTimer = 0f;
                }
            }
            else {
                hammerTimer += 1 * Time.deltaTime;
                // At 50°/s a full rise would take 2 s, but it stops when the timer passes 2 s, so
                // it may fall just short of 290.
                hammerRotation += 50f * Time.deltaTime;
                if (hammerRotation > 290) {
                    hammerRotation = 290f;
                }
                hammer.transform.localRotation = Quaternion.Euler(hammerRotation, 0f, 270f);
                if (hammerTimer > 2f) {
                    hammerActive = false;
                    hammerTimer = 0f;
                }
            }
        }
        else {
            foreach (var u in UnitHandler.instance.units) {
                if (u != null) {
                    if (Vector3.Distance(hammerHitPos.position, u.transform.position) < 2f) {
                        hammerActive = true;
                        hammerTimer = 0f;
                        // Starts every swing from the top, whatever angle the rise ended at.
                        hammerRotation = 290f;
                        hammerDirection = 0;
                        AudioHandler.instance.PlaySound(1139, transform.position);
                    }
                }
            }
        }
    }
}
