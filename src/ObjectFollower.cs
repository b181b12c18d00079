/*
 * In LateUpdate, which runs after Update so the target has already moved this frame, this places
 * the object at the target position plus worldOffset plus localOffset measured along the target's
 * right, up and forward axes. When matchRotation is set it also copies the target's rotation, and
 * it does nothing while no target is assigned.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour {
	public Transform objectToFollow;
	public bool matchRotation = true;
	public Vector3 worldOffset;
	public Vector3 localOffset;

	void LateUpdate() {
		if (objectToFollow == null) {
			return;
		}
		if (matchRotation) {
			transform.SetPositionAndRotation(
				objectToFollow.position + worldOffset
				+ (localOffset.x * objectToFollow.right)
				+ (localOffset.y * objectToFollow.up)
				+ (localOffset.z * objectToFollow.forward),
				objectToFollow.rotation);
		} else {
			transform.position = objectToFollow.position + worldOffset
				+ (localOffset.x * objectToFollow.right)
				+ (localOffset.y * objectToFollow.up)
				+ (localOffset.z * objectToFollow.forward);
		}
	}
}
