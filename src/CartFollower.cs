/*
 * Keeps a cart hidden until an NPC of the matching type comes within range, then shows it and
 * places it a fixed distance behind that NPC. A check once per second picks the target and turns
 * the renderers on or off. Each frame the cart is moved, its wheels spin while the target moves,
 * and when the target stops the cart eases its facing toward a rest point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CartFollower : MonoBehaviour {
    public int npcTypeId;
    public float activateDistance;
    public Transform target;
    public bool active;
    public float followDistance;
    public Vector3 lookatOffset;

    public Vector3 restOffset;

    public List<SimpleRotationAnimation> wheels = new List<SimpleRotationAnimation>();

    private Vector3 previousDistance;

    private void Start() {
        // CheckActive runs at once and then every second through Unity's InvokeRepeating.
        InvokeRepeating("CheckActive", 0, 1);

    }

    private void CheckActive() {
        if(target == null) {
            active = false;
            foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
                r.enabled = false;
            }
        }

        bool found = false;

        var nearby = NPCHandler.instance.GetNearbyNpcs(transform.position, activateDistance);
        foreach (NPC npc in nearby) {
            if(npc != null && npc.npcTypeId == npcTypeId) {
                found = true;
                // Only the first matching NPC found while inactive becomes the target; later
                // matches just keep found true.
                if (!active) {
                    active = true;
                    target = npc.transform;
                    foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
                        r.enabled = true;
                    }
                    // The wheel list is rebuilt from the child components each time the cart
                    // activates.
                    wheels.Clear();
                    foreach (SimpleRotationAnimation sra in GetComponentsInChildren<SimpleRotationAnimation>()) {
                        wheels.Add(sra);
                    }
                }
            }
        }

        if(found == false && active == true) {
            active = false;
            foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
                r.enabled = false;
            }
        }
    }

    private void Update() {
        
        if (active && target != null) {
            transform.position = target.position - target.forward * followDistance;

            // previousDistance holds the target's position from the last frame, so an equal
            // position means the target did not move.
            if (target.position != previousDistance) {
                foreach (SimpleRotationAnimation wheel in wheels) {
                    wheel.enabled = true;
                }
                transform.LookAt(target.position + lookatOffset);
            } else {
                foreach (SimpleRotationAnimation wheel in wheels) {
                    wheel.enabled = false;
                }

                Vector3 point = target.position + restOffset;

                // At 60 fps, speed is 5/60, about 0.083, so each frame closes about 8% of the
                // remaining rotation.
                float speed = 5 * Time.deltaTime;

                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(point - transform.position), speed);
            }

            previousDistance = target.position;
        }
    }
}
