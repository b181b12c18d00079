/*
 * Swaps every enabled child renderer to a hidden material when Hide is called, and a repeating 0.3
 * s Tick puts back the visible material once showAgainTimer runs out. Setup runs on the first Hide
 * or after a random 1 to 3 s delay. It sets the layer and fills in missing materials, and it can
 * add a shadow-only material to each enabled renderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectHider : MonoBehaviour {
	public Material visibleMaterial;
	public Material hiddenMaterial;
	public List<Renderer> hiddenRenderers = new List<Renderer>();
	public float showAgainTimer;
	public bool addShadow;
	bool setup;

	public void Hide() {
		if (!setup) {
			Setup();
		}
		foreach (var r in GetComponentsInChildren<Renderer>()) {
			if (r.enabled) {
				r.material = hiddenMaterial;
				hiddenRenderers.Add(r);
			}
		}
		// Each Hide restarts the countdown, and the 0.3 s ticks take it from 0.6 to 0.3 to 0, so
		// the restore lands on the second tick.
		showAgainTimer = 0.6f;
	}

	void Start() {
		// The random start offset staggers the ticks of separate hiders.
		InvokeRepeating("Tick", Utils.Random(0f, 0.3f), 0.3f);
		Invoke("Setup", Utils.Random(1f, 3f));
	}

	void Setup() {
		setup = true;
		gameObject.layer = 11;
		if (visibleMaterial == null) {
			// A single material taken from the first child renderer is what Tick later puts back
			// on every hidden renderer.
			visibleMaterial = GetComponentInChildren<Renderer>().material;
		}
		if (hiddenMaterial == null) {
			hiddenMaterial = Instantiate(Resources.Load("HiddenObjectMaterial") as Material);
		}
		if (addShadow) {
			foreach (var r in GetComponentsInChildren<Renderer>()) {
				if (r.enabled) {
					var mats = new List<Material>();
					foreach (var m in r.materials) {
						mats.Add(m);
					}
					mats.Add(Instantiate(Resources.Load("OnlyShadows") as Material));
					r.materials = mats.ToArray();
				}
			}
		}
	}

	void Tick() {
		if (showAgainTimer > 0f) {
			showAgainTimer -= 0.3f;
			if (showAgainTimer <= 0f) {
				foreach (var r in hiddenRenderers) {
					r.material = visibleMaterial;
				}
				hiddenRenderers.Clear();
			}
		}
	}
}
