// Stand-in for the cakeslice Outline effect: nothing is drawn; eraseRenderer says whether the
// outline is hidden. Written for this project.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public bool eraseRenderer;
    }
}
