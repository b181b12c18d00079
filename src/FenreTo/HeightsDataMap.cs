/*
 * Height grid sampled at fixed spacing from a world origin and indexed [x, z]. It turns any world
 * (x, z) into a bilinearly interpolated height, and derives a slope angle by sampling that height
 * four times around the point.
 */
using UnityEngine;


namespace FenreTo
{
    public class HeightsDataMap
    {
        public int width;
        public int height;
        public float[,] heights;
        public float spacing;
        public float originX;
        public float originZ;

        public HeightsDataMap(float[,] heights, float spacing, float originX, float originZ)
        {
            this.heights = heights;
            this.spacing = spacing;
            width = heights.GetLength(0);
            height = heights.GetLength(1);
            this.originX = originX;
            this.originZ = originZ;
        }

        public float GetInterpolatedHeight(float x, float y)
        {
            x -= originX;
            y -= originZ;
            // With origin 0 and spacing 2, x = 5 gives fx = 2.5, so x0 = 2, x1 = 3 and dx = 0.5,
            // blending the two columns equally.
            float fx = x / spacing;
            float fy = y / spacing;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            int x1 = x0 + 1;
            int y1 = y0 + 1;

            // The whole 2×2 cell must lie inside the grid, so points before the origin or at or
            // past the last sample row or column read as 0.
            if (x0 < 0 || x1 >= width || y0 < 0 || y1 >= height)
            {
                return 0f;
            }

            float dx = fx - x0;
            float dy = fy - y0;
            float h00 = heights[x0, y0];
            float h01 = heights[x0, y1];
            float h10 = heights[x1, y0];
            float h11 = heights[x1, y1];
            float h0 = Mathf.Lerp(h00, h10, dx);
            float h1 = Mathf.Lerp(h01, h11, dx);

            return Mathf.Lerp(h0, h1, dy);
        }


        public float GetInterpolatedSlopeAngle(float x, float y)
        {
            float deltaX = 0.01f; 
            float deltaZ = 0.01f;
            float heightLeft = GetInterpolatedHeight(x - deltaX, y);
            float heightRight = GetInterpolatedHeight(x + deltaX, y);
            float heightDown = GetInterpolatedHeight(x, y - deltaZ);
            float heightUp = GetInterpolatedHeight(x, y + deltaZ);
            // Central differences over ±0.01 give the gradient. The normal (−slopeX, 1, −slopeZ)
            // is measured against straight up, so flat ground gives 0 degrees and a rise of 1 per
            // unit in x gives 45.
            float slopeX = (heightRight - heightLeft) / (2 * deltaX);
            float slopeZ = (heightUp - heightDown) / (2 * deltaZ);
            Vector3 normal = new Vector3(-slopeX, 1, -slopeZ).normalized;
            Vector3 upVector = Vector3.up;
            return Mathf.Acos(Vector3.Dot(normal, upVector)) * Mathf.Rad2Deg;
        }
    }
}
