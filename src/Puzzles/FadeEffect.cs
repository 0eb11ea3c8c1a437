/*
 * Animates one quad's vertex color from the color it has when the effect starts to a target color,
 * over a given fade time, writing into a shared mesh color array. UpdateAllFadeEffects advances a
 * whole map of such effects and keeps only the unfinished ones, using a second map as scratch.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Puzzles {
    public class FadeEffect {
        readonly int startVertexInMesh;
        readonly float fadeStartTime;
        readonly Color32 fadeStartColor, fadeTargetColor;

        public FadeEffect(Color32 fadeTargetColor, int startVertexInMesh, Color32[] meshColors) {
            this.startVertexInMesh = startVertexInMesh;
            fadeStartTime = Time.time;
            // The start color is read from the quad's first vertex only, and each update writes
            // the blended color to all four vertices.
            fadeStartColor = meshColors[startVertexInMesh];
            this.fadeTargetColor = fadeTargetColor;
        }

        // Returns whether we're done with the fade effect
        public bool UpdateColor(float fadeTime, Color32[] meshColors) {
            // A non-positive fade time finishes at once. Color32.Lerp clamps t, so 0.25 s into a
            // 0.5 s fade gives t = 0.5, the midpoint, and any later time holds the target color.
            float t = fadeTime <= 0 ? 1 : (Time.time - fadeStartTime) / fadeTime;
            Color32 newColor = Color32.Lerp(fadeStartColor, fadeTargetColor, t);
            meshColors[startVertexInMesh] = meshColors[startVertexInMesh + 1] = meshColors[startVertexInMesh + 2] = meshColors[startVertexInMesh + 3] = newColor;
            return t >= 1;
        }

        // Advances all fade effects; afterwards elementToEffect holds only the effects that are not finished yet
        public static void UpdateAllFadeEffects<T>(float colorFadeTime, Color32[] meshColors,
                                                   ref Dictionary<T, FadeEffect> elementToEffect, ref Dictionary<T, FadeEffect> elementToEffectAux) {
            // Unfinished effects are copied into the cleared scratch map and the maps are then
            // swapped, so the map being enumerated is never changed. The caller's two references
            // trade places.
            elementToEffectAux.Clear();
            foreach (KeyValuePair<T, FadeEffect> kvp in elementToEffect) {
                bool finished = kvp.Value.UpdateColor(colorFadeTime, meshColors);
                if (!finished)
                    elementToEffectAux[kvp.Key] = kvp.Value;
            }
            GeneralUtilities.Swap(ref elementToEffect, ref elementToEffectAux);
        }
    }
}
