/*
 * Create2DCurve flattens start and end to z = 0 and returns an odd number of points along a sine
 * arc that bulges sideways from the straight line by up to radius.
 */
using UnityEngine;

public static class VFXUtil
{
    public static Vector3[] Create2DCurve(Vector3 start, Vector3 end, float radius, int numPoints)
    {
        // Fewer than 2 points becomes 3, and an even count is bumped to odd so a middle point
        // lands at step 0.5 where the sine peaks. Example: 4 becomes 5, with steps 0, 0.25, 0.5,
        // 0.75 and 1, and the middle point is offset by exactly radius.
        if (numPoints < 2)
            numPoints = 3;

        if (numPoints % 2 == 0)
            numPoints++;

        start.z = end.z = 0.0f;
        Vector3[] points = new Vector3[numPoints];

        // find dir vector
        Vector3 dir = end - start;
        float dirMagnitude2d = dir.x * dir.x + dir.y * dir.y;
        // When the squared distance is 0.0001 or less, every point is set to end.
        if (dirMagnitude2d > 0.0001f)
        {
            dirMagnitude2d = Mathf.Sqrt(dirMagnitude2d);

            float invDirMagnitude2d = 1.0f / dirMagnitude2d;
            dir.x *= invDirMagnitude2d;
            dir.y *= invDirMagnitude2d;

            // find perps
            Vector3 z = new Vector3(0.0f, 0.0f, 1.0f);
            // For dir (1,0,0) the cross product with +z is (0,-1,0), so a positive radius bends
            // the curve to the right of the direction of travel.
            Vector3 perpDir = Vector3.Cross(dir, z);

            // build out curve
            int numRanges = numPoints - 1;
            float stepSize = 1.0f / (numRanges);

            // first vert is start
            points[0] = start;

            // last vert is end
            points[numRanges] = end;

            // others vertes are curved
            for (int i = 1; i < numRanges; i++)
            {
                float step = stepSize * i;
                points[i] = start + dir * dirMagnitude2d * step + Mathf.Sin(step * Mathf.PI) * radius * perpDir;
            }
        }
        else
        {
            for (int i = 0; i < numPoints; i++)
                points[i] = end;
        }
        return points;
    }
}
