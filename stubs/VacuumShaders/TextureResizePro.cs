// Stand-in for VacuumShaders' Texture Resize Pro: textures here are blanks of a size, so the
// resized texture is a blank of the new size. Written for this project.
using UnityEngine;

namespace VacuumShaders.TextureExtensions
{
    public static class TextureResizePro
    {
        /// <summary>
        /// The source is ignored and the result is a blank texture of the new size, unlike Texture
        /// Resize Pro, which scales the source image.
        /// </summary>
        public static void ResizePro(Texture2D source, int width, int height, ref Texture2D resized)
        {
            resized = new Texture2D(width, height, TextureFormat.RGBA32, false);
        }
    }
}
