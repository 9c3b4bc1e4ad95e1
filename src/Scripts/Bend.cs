/*
 * Builds smooth paths through control points with a uniform Catmull-Rom spline.
 * CalculateCatmullRom passes Vector3 points through an identity converter to the generic
 * NewCatmullRom. That method walks each pair of neighbouring points and samples CatmullRom at
 * evenly spaced fractions of the segment between them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BendsGenerator
{
    public delegate Vector3 ToVector3<in T>(T v);

    private static Vector3 Identity(Vector3 v)
    {
        return v;
    }

    public static List<Vector3> CalculateCatmullRom(Vector3[] points, int slices)
    {
        return NewCatmullRom(points, Identity, slices);
    }

    private static List<Vector3> NewCatmullRom<T>(IList<T> nodes, ToVector3<T> toVector3, int slices)
    {
        var res = new List<Vector3>();

        // With fewer than two points there is no segment, so the result is an empty list.
        if (nodes.Count >= 2)
        {
            int last = nodes.Count - 1;

            for (int i = 0; i < last; ++i)
            {
                // Missing outer neighbours reuse the end points: previous is clamped to the first
                // node and next to the last.
                int previous = i == 0 ? i : i - 1;
                int start = i;
                int end = i == last ? i : i + 1;
                int next = end == last ? end : end + 1;

                // Example: 3 points with slices 2 give steps 3, so the first segment emits t = 0,
                // 1/3, 2/3, 1 and the second emits 1/3, 2/3, 1, seven points in all.
                int steps = slices + 1;

                // Later segments skip step 0 because t = 0 gives exactly start, which the previous
                // segment already emitted at t = 1.
                for (int step = (i == 0) ? 0 : 1; step <= steps; ++step)
                {
                    res.Add(CatmullRom(toVector3(nodes[previous]), toVector3(nodes[start]), toVector3(nodes[end]), toVector3(nodes[next]), step, steps));
                }
            }
        }

        return res;
    }

    private static Vector3 CatmullRom(Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float elapsedTime, float duration)
    {
        // At t = 0 the weights reduce to start alone, and at t = 1 they reduce to end alone, so
        // consecutive segments join without gaps.
        float percentComplete = elapsedTime / duration;
        float percentCompleteSquared = percentComplete * percentComplete;
        float percentCompleteCubed = percentCompleteSquared * percentComplete;

        return previous * (-0.5f * percentCompleteCubed + percentCompleteSquared - 0.5f * percentComplete) +
               start * (1.5f * percentCompleteCubed + -2.5f * percentCompleteSquared + 1.0f) +
               end * (-1.5f * percentCompleteCubed + 2.0f * percentCompleteSquared + 0.5f * percentComplete) +
               next * (0.5f * percentCompleteCubed - 0.5f * percentCompleteSquared);
    }
}
