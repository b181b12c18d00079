/*
 * Oscillates the object along one world axis by adding a curve value, sampled over a repeating
 * period of time seconds, to the position captured in Start; the other two coordinates stay pinned
 * to their start values.
 */
using UnityEngine;

public class SimpleMovementAnimation : MonoBehaviour
{
    public AnimationCurve curve;
    public float time = 2;
    public Axis axis;
    public enum Axis { X,Y,Z}
    private float startX;
    private float startY;    
    private float startZ;

    float timer;
    // Start is called before the first frame update
    void Start()
    {
        startX = transform.position.x;
        startY = transform.position.y;
        startZ = transform.position.z;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > time)
        {
            // Reset to 0 instead of subtracting time, so that frame's overshoot is dropped: with
            // time 2, a timer of 2.01 restarts at 0.
            timer = 0;
        }

        if (axis == Axis.X)
        {
            transform.position = new Vector3(startX + curve.Evaluate(timer / time), startY, startZ);
        } else if (axis == Axis.Y)
        {
            transform.position = new Vector3(startX, startY + curve.Evaluate(timer / time), startZ);
        }else if (axis == Axis.Z)
        {
            transform.position = new Vector3(startX , startY , startZ + curve.Evaluate(timer / time));
        }

    }
}
