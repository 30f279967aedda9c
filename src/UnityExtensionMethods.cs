using System.Collections.Generic;
using UnityEngine;

namespace UnityExtensionMethods
{
    public static class VectorExtension
    {
        public static Vector3 Clone(this Vector3 vector)
        {
            return new Vector3(vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// A new list with the offset added to each point; the source list is left as it is.
        /// </summary>
        public static List<Vector3> AddToAll(this List<Vector3> points, Vector3 offset)
        {
            List<Vector3> moved = new List<Vector3>();
            foreach (Vector3 point in points)
            {
                moved.Add(point + offset);
            }
            return moved;
        }

        public static Vector2[] ToVector2(this Vector3[] points)
        {
            Vector2[] flat = new Vector2[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                flat[i] = new Vector2(points[i].x, points[i].y);
            }
            return flat;
        }
    }
}
