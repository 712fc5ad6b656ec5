/*
 * Draws an outline around UI text by adding eight tinted copies of its mesh, offset in a ring
 * around the glyphs by the effect distance. ModifyMesh reads the vertex stream, appends the copies
 * through the inherited shadow helper, clears UV1 on the copies when the Fancy Text shader is in
 * use, and then writes the whole stream back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace CustomTextFx
{
    [RequireComponent(typeof(Text))]
    public class BetterOutline : UnityEngine.UI.Shadow
    {
        protected BetterOutline()
        { }

        public override void ModifyMesh(VertexHelper vh)
        {
            if(!IsActive())
            {
                return;
            }
            
            List < UIVertex > verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            // Kept so the copies can be told apart later, since after the eight passes the list
            // holds nine times this many vertices, for example 54 for one 6-vertex quad.
            int vertCount = verts.Count;
            var vertIndex = 0;
            var vertIndex2 = 0;
            // These are the four diagonal offsets, and 0.707 is about 1/√2, so a diagonal step is
            // roughly as long as the straight steps below.
            for (int y = -1; y <= 1; y++) {
                        for (int x = -1; x <= 1; x++) {
                            if (x == 0 || y == 0) {
                                continue;
                            }
                            vertIndex = vertIndex2; // set the end of the previous effect
                            vertIndex2 = verts.Count;
                            ApplyShadowZeroAlloc(verts, effectColor, vertIndex, verts.Count, x * effectDistance.x * 0.707f, y * effectDistance.y * 0.707f);
                        }
                    }

                    vertIndex = vertIndex2; // set the end of the previous effect
                    vertIndex2 = verts.Count;
                    ApplyShadowZeroAlloc(verts, effectColor, vertIndex, verts.Count, -effectDistance.x, 0f);

                    vertIndex = vertIndex2; // set the end of the previous effect
                    vertIndex2 = verts.Count;
                    ApplyShadowZeroAlloc(verts, effectColor, vertIndex, verts.Count, effectDistance.x, 0f);

                    vertIndex = vertIndex2; // set the end of the previous effect
                    vertIndex2 = verts.Count;
                    ApplyShadowZeroAlloc(verts, effectColor, vertIndex, verts.Count, 0f, -effectDistance.y);

                    vertIndex = vertIndex2; // set the end of the previous effect
                    vertIndex2 = verts.Count;
                    ApplyShadowZeroAlloc(verts, effectColor, vertIndex, verts.Count, 0f, effectDistance.y);

            // Only a material using exactly this shader has UV1 cleared on the copies, so any
            // other material leaves UV1 untouched.
            var outline = GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text");
            if (outline) {
                // Set UV1 of outline text to 0
                for (int i = 0; i < verts.Count - vertCount; i++) {
                    var vertex = verts[i];
                    vertex.uv1 = new Vector2(0, 0);
                    verts[i] = vertex;
                }
            }

            // Replaces the mesh with the expanded stream, so the copies and the original vertices
            // at the end of the list are all drawn.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
