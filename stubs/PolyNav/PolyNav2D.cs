// Stand-in for the PolyNav 2D pathfinding map: the map here is open, so a path is the straight
// line from start to end. Written for this project.
using System;
using UnityEngine;

namespace PolyNav
{
    public class PolyNav2D : MonoBehaviour
    {
        public void FindPath(Vector2 start, Vector2 end, Action<Vector2[]> callback)
        {
            callback(new Vector2[] { start, end });
        }
    }
}
