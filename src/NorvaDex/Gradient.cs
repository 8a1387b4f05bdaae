/*
 * Recolours a UI graphic's vertices with a vertical gradient. It finds the lowest and highest
 * vertex across the whole mesh, then blends each vertex from bottomColor at the bottom to topColor
 * at the top by its relative height. A multi-line text gets one gradient over all its lines, not
 * one per character.
 */
namespace NorvaDex
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        [SerializeField]
        private Color32 topColor = Color.white;

        [SerializeField]
        private Color32 bottomColor = Color.black;

        public override void ModifyMesh(VertexHelper helper)
        {
            if (!IsActive())
            {
                return;
            }

            List<UIVertex> list = new List<UIVertex>();
            helper.GetUIVertexStream(list);

            int count = list.Count;
            if (count == 0)
            {
                return;
            }

            // Both extremes start at the first vertex. This is why a single else-if is enough: a
            // value cannot be both above the current top and below the current bottom.
            float bottomY = list[0].position.y;
            float topY = list[0].position.y;

            for (int i = 1; i < count; i++)
            {
                float y = list[i].position.y;
                if (y > topY)
                {
                    topY = y;
                }
                else if (y < bottomY)
                {
                    bottomY = y;
                }
            }

            float height = topY - bottomY;

            for (int i = 0; i < count; i++)
            {
                var v = list[i];
                // The blend factor is the relative height. With bottomY −10, topY 30 and a vertex
                // at y 10, t = 20 / 40 = 0.5, which gives the midpoint colour.
                v.color = Color32.Lerp(bottomColor, topColor, (v.position.y - bottomY) / height);
                list[i] = v;
            }

            helper.Clear();
            helper.AddUIVertexTriangleStream(list);
        }
    }
}
