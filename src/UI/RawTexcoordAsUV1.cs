/*
 * Rewrites the UI mesh's second texture channel with each vertex's position normalized to a
 * RectTransform's rect, giving a 0 to 1 coordinate across that rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RawTexcoordAsUV1 : BaseMeshEffect
    {
        [SerializeField]
        private RectTransform rectTransform; // for this canvas

        public override void ModifyMesh(VertexHelper vh)
        {
            if (IsActive() && rectTransform != null)
            {
                Rect r = rectTransform.rect;
                Vector2 oneOverSize = new Vector2(1f / r.width, 1f / r.height);

				UIVertex v = new UIVertex();
                for (int i = 0; i < vh.currentVertCount; i++)
                {
                    vh.PopulateUIVertex(ref v, i);
                    // Example: with rect xMin -50 and width 100, a vertex at x 0 gets uv1.x 0.5.
                    v.uv1 = new Vector2((v.position.x - r.xMin) * oneOverSize.x,
                                             (v.position.y - r.yMin) * oneOverSize.y);

                    vh.SetUIVertex(v, i);
                }
            }
        }
    }
}
