/*
 * Adds extra horizontal spacing between the letters of a UI Text. ModifyMesh pulls the text's
 * triangle vertex stream and hands it to ModifyVertices. ModifyVertices shifts each character's
 * six vertices right by a step proportional to its index within its line, and the result is
 * written back. Each line is also shifted back by a share of its added width that depends on the
 * horizontal alignment, so centered and right-aligned text stays anchored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {

        [SerializeField]
        private float m_spacing = 0f;
        protected LetterSpacing()
        {
        }

        /// <summary>
        /// A new value marks the graphic's vertices dirty so the mesh is rebuilt with the new
        /// spacing; an equal value does nothing.
        /// </summary>
        public float spacing
        {
            get { return m_spacing; }
            set
            {
                if (m_spacing == value)
                    return;
                m_spacing = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();

            }
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            Text t = GetComponent<Text>();

            if (t == null)
                return;

            // Lines are split on newline only, and each line's characters are matched to quads in
            // stream order.
            string[] lines = t.text.Split('\n');

            Vector3 localAdjust;

            // Spacing is measured in hundredths of the font size; for example, spacing 10 at size
            // 30 adds 3 units per character.
            float adjusterBase = spacing * t.fontSize / 100f;

            float anchorAdjust = 0f;

            int x = 0;

            switch (t.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    anchorAdjust = 0f;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    anchorAdjust = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    anchorAdjust = 1f;
                    break;
            }

            //Text lines
            for (int i = 0; i < lines.Length; i++)
            {
                string word = lines[i];

                // Left alignment shifts nothing back, center shifts back half the added width and
                // right all of it; for example, a centered 5-letter line with step 3 is shifted
                // back by 4 × 3 × 0.5 = 6.
                float adjuster = (word.Length - 1) * adjusterBase * anchorAdjust;

                //Letters
                for (int j = 0; j < word.Length; j++)
                {
                    // Each character is taken to own six consecutive stream vertices (two
                    // triangles), indexed by the running character count x.
                    int v1 = x * 6;
                    int v2 = (x * 6) + 1;
                    int v3 = (x * 6) + 2;
                    int v4 = (x * 6) + 3;
                    int v5 = (x * 6) + 4;
                    int v6 = (x * 6) + 5;
                    // Processing ends once the fourth vertex of a character lies beyond the
                    // stream.
                    if (v4 > verts.Count-1)
                        return;

                    UIVertex vertex1 = verts[v1];
                    UIVertex vertex2 = verts[v2];
                    UIVertex vertex3 = verts[v3];
                    UIVertex vertex4 = verts[v4];
                    UIVertex vertex5 = verts[v5];
                    UIVertex vertex6 = verts[v6];

                    // Character j moves by j steps minus the alignment shift; in the centered
                    // example, j = 0 moves -6 and j = 4 moves +6, keeping the line centered.
                    localAdjust = Vector3.right * ((adjusterBase * j) - adjuster);
                    vertex1.position += localAdjust;
                    vertex2.position += localAdjust;
                    vertex3.position += localAdjust;
                    vertex4.position += localAdjust;
                    vertex5.position += localAdjust;
                    vertex6.position += localAdjust;

                    verts[v1] = vertex1;
                    verts[v2] = vertex2;
                    verts[v3] = vertex3;
                    verts[v4] = vertex4;
                    verts[v5] = vertex5;
                    verts[v6] = vertex6;

                    x++;

                }
                // Skips one more six-vertex slot after each line, matching the newline character
                // that the split removed.
                x++;
            }
        }


        /// <summary>
        /// Works on a flat triangle list and rebuilds the mesh from it; nothing changes while the
        /// effect is inactive.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);


            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
