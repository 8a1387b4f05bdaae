/*
 * Draws an outline by stamping quality copies of the text mesh, tinted in effectColor, at evenly
 * spaced angles around an ellipse with radii effectDistance.x and effectDistance.y. The original
 * glyphs are kept on top. It replaces Shadow's single offset with a ring of offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NorvaDex
{
    [AddComponentMenu("UI/Effects/NOutline", 15)]
    public class NOutline : Shadow
    {
        /// <summary>
        /// This is the number of offset copies around the ring. A higher value gives a smoother
        /// outline but multiplies the vertex count.
        /// </summary>
        [Range(4, 20)]
        public int quality = 8;

        protected NOutline()
        { }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            // Each pass adds one block of the original vertex count, so the final list holds count
            // × (quality + 1) vertices. Reserving that size up front avoids repeated growth.
            var neededCapacity = verts.Count * (quality + 1);
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            var start = 0;
            var end = verts.Count;
            for (var i = 0; i < quality; i++)
            {
                // s is the fraction of a full turn. For quality 8, i = 2 gives s = 0.25, an angle
                // of 90°, and the offset (0, effectDistance.y).
                var s = (float) i / quality;
                ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x * Mathf.Cos(2 * Mathf.PI * s), effectDistance.y * Mathf.Sin(2 * Mathf.PI * s));

                // The next pass works on the block appended by the previous pass, so each
                // iteration offsets a fresh copy of the untouched vertices.
                start = end;
                end = verts.Count;
            }

            // The expanded stream replaces the mesh entirely, so no triangles are left over from
            // the base geometry.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
