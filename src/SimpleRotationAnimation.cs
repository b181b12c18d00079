/*
 * Sets one Euler angle from a curve sampled over a repeating period of time seconds, holding the
 * other two at the angles captured in Start. The curve value becomes the angle in degrees
 * directly, not an offset added to the start angle. local chooses whether localRotation or world
 * rotation is written, but the held angles are always read from localRotation. Rotations made by
 * other code on the held axes are overwritten every frame.
 */
using UnityEngine;

public class SimpleRotationAnimation : MonoBehaviour
{
    public AnimationCurve curve;
    public float time = 2;
    public Axis axis;
    public bool local;
    public enum Axis {X,Y,Z }
    public float startX;
    public float startY;
    public float startZ;

    float timer;
    // Start is called before the first frame update
    void Start()
    {
        startX = transform.localRotation.eulerAngles.x;
        startY = transform.localRotation.eulerAngles.y;
        startZ = transform.localRotation.eulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if(timer > time)
        {
            timer = 0;
        }
        if (local)
        {
            if (axis == Axis.X)
            {
                transform.localRotation = Quaternion.Euler(curve.Evaluate(timer / time), startY, startZ);
            }
            else if (axis == Axis.Y)
            {
                transform.localRotation = Quaternion.Euler(startX, curve.Evaluate(timer / time), startZ);
            }
            else if (axis == Axis.Z)
            {
                transform.localRotation = Quaternion.Euler(startX, startY, curve.Evaluate(timer / time));
            }
        }else
        {
            if (axis == Axis.X)
            {
                transform.rotation = Quaternion.Euler(curve.Evaluate(timer / time), startY, startZ);
            }
            else if (axis == Axis.Y)
            {
                transform.rotation = Quaternion.Euler(startX, curve.Evaluate(timer / time), startZ);
            }
            else if (axis == Axis.Z)
            {
                transform.rotation = Quaternion.Euler(startX, startY, curve.Evaluate(timer / time));
            }
        }

    }
}
