/*
 * Moves the object along its own forward axis at movementSpeed units per second once delay seconds
 * have counted down.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour {
	public float movementSpeed;
	public float delay;

	void Start() {
		
	}
	
	void Update() {
		if (delay <= 0f) {
			transform.position += transform.forward * movementSpeed * Time.deltaTime;
		} else {
			delay -= Time.deltaTime;
		}
	}
}
