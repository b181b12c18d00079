/*
 * Holds the public integers x and y and four float offsets; Start and Update are empty.
 */
using UnityEngine;

public class PaintingMaestroProExcelsior : MonoBehaviour
{

    public int x;
    public int y;

    public float offsetX1;
    public float offsetX2;

    public float offsetY1;
    public float offsetY2;

    void Start()
    {
    }

    void Update()
    {
    }

}
