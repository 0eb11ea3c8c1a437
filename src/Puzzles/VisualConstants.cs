/*
 * Shared sizes and z depths for drawing puzzles, in world units where a cell is 1. A vertical edge
 * is 0.06 × 0.94 and a horizontal edge is 0.94 × 0.06, and an intersection is 0.06 square. The
 * last three values set the range and default of the camera's minimum size.
 */
using UnityEngine;

namespace Puzzles
{
    public static class VisualConstants
    {
        public const float cellSize = 1.0f;
        public const float digitScale = 0.55f;

        public const float edgeWidth = 0.06f;
        public static readonly Vector3 verticalEdgeSize = new Vector3(edgeWidth, 1.0f - edgeWidth, 1.0f);
        public static readonly Vector3 horizontalEdgeSize = new Vector3(1.0f - edgeWidth, edgeWidth, 1.0f);
        public static readonly Vector3 edgeIntersectionSize = new Vector3(edgeWidth, edgeWidth, 1.0f);

        public const float cellDepth = 1.0f;
        public const float edgeDepth = 2.0f;
        public const float cellBackgroundDepth = 3.0f;

        public const float cameraMinSizeMinValue = 5.0f;
        public const float cameraMinSizeMaxValue = 11.0f;
        public const float cameraMinSizeDefaultValue = 5.0f;
    }
}
