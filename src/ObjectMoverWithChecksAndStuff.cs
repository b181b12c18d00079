/*
 * Moves and turns movingPart toward one of two target transforms, picked by whether checks parsed
 * from the checks string currently pass. The checks are built once in Start, so CBActions.instance
 * must already exist by then. They are evaluated every 0.5 s after a 2 s wait. Between
 * evaluations, Update keeps stepping toward the current target.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectMoverWithChecksAndStuff : MonoBehaviour {
	List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
	public string checks;
	public float movementSpeed = 5f;
	public bool active;
	public Transform movingPart;
	public Transform activeTransform;
	public Transform deactiveTransform;
	public float rotationSpeed = 100f;

	void Start() {
		generatedChecks = CBActions.instance.CreateCBChecks(checks);
		InvokeRepeating("Tick500", 2, 0.5f);
	}
	void Tick500() {
		if (CBActions.instance.CheckCBChecks(generatedChecks, this)) {
			Activate();
		} else {
			Deactivate();
		}
	}
	void Activate() {
		if (!active) {
			active = true;
		}
	}
	void Deactivate() {
		if (active) {
			active = false;
		}
	}

	void Update() {
		if (active) {
			// MoveTowards and RotateTowards stop at the target instead of overshooting, so at
			// movementSpeed 5 and 60 fps the part advances about 0.083 units per frame until it
			// arrives.
			movingPart.position = Vector3.MoveTowards(movingPart.position, activeTransform.position, movementSpeed * Time.deltaTime);
			movingPart.rotation = Quaternion.RotateTowards(movingPart.rotation, activeTransform.rotation, rotationSpeed * Time.deltaTime);
		} else {
			movingPart.position = Vector3.MoveTowards(movingPart.position, deactiveTransform.position, movementSpeed * Time.deltaTime);
			movingPart.rotation = Quaternion.RotateTowards(movingPart.rotation, deactiveTransform.rotation, rotationSpeed * Time.deltaTime);
		}
	}
}
