/*
 * Draws rich-text extras as a separate graphic layered over a uGUI Text. Parse hands the raw
 * string and the shared static manager to the parser. BuildRichInfo then passes the Text, its
 * vertices and the parser output to the builder, and pushes the result to this object's
 * CanvasRenderer. LateUpdate repeats that push every frame while the parser reports animation.
 * TestHit matches a point against the parser's link tags and the builder's vertex positions, so it
 * depends on an earlier Parse and BuildRichInfo.
 */
using UnityEngine;
using System.Text;

using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class RichTextRender : MaskableGraphic
    {
        /// <summary>
        /// Shared by every instance and handed to both the parser and the builder, so it must be
        /// assigned before Parse or BuildRichInfo run.
        /// </summary>
        public static IRichTextManager manager;

        private RT_Parser _parser = new RT_Parser();
        private RT_Builder _builder = new RT_Builder();

        /// <summary>
        /// Parent's origin expressed in this object's local space; set by BuildRichInfo and reused
        /// by TestHit so hit points line up with built geometry.
        /// </summary>
        private Vector3 _to_local;

        public RichTextRender()
        {
        }

        public string DisplayText
        {
            get { return _parser.DisplayText; }
        }

        public bool HasLink
        {
            get { return _parser.HasLink; }
        }

        public override float GetBestSize(int axis)
        {
            return 0f;
        }

        /// <summary>
        /// Left empty so the Graphic rebuild cycle makes no mesh of its own; the builder alone
        /// fills the CanvasRenderer.
        /// </summary>
        protected override void UpdateGeometry()
        {
        }

        protected override void UpdateMaterial()
        {
        }

        public static RichTextRender Create(RectTransform parent)
        {
            string name = "_rich_text_render";
            // Reusing an existing child with this name means repeated calls on the same parent
            // return the same component.
            RectTransform rect_tf = parent.FindChild(name) as RectTransform;
            if(rect_tf == null)
            {
                GameObject go = new GameObject(name, typeof(RichTextRender));

                rect_tf = go.transform as RectTransform;
                rect_tf.SetParent(parent, false);

                rect_tf.anchorMin = rect_tf.anchorMax = Vector2.zero;
                rect_tf.sizeDelta = Vector2.zero;
                rect_tf.anchoredPosition = Vector2.zero;
            }

            return rect_tf.GetComponent<RichTextRender>();
        }

        public void HideOrDestroy()
        {
            _parser.Clear();
            _builder.Clear();

            if(canvasRenderer != null)
            {
                canvasRenderer.Clear();
            }
        }

        public void Parse(string text)
        {
            _parser.Parse(manager, text);
        }

        public void BuildRichInfo(Text text, UIVertex[] vbo)
        {
            Transform self = state.transform;
            Transform parent = self.parent;

            Vector3 world_pos = parent.localToWorldMatrix.MultiplyPoint3x4(Vector3.zero);
            // With no rotation or scale and this object sitting at (10,5) inside its parent, this
            // gives (-10,-5).
            _to_local = self.worldToLocalMatrix.MultiplyPoint3x4(world_pos);

            _builder.Build(text, manager, _to_local, _parser, vbo);
            UpdateRender();
        }

        private void UpdateRender()
        {
            if(_builder.Valid)
            {
                _builder.UpdateRender(canvasRenderer, material);
            }
        }

        void LateUpdate()
        {
            if(_parser.HasAnim)
            {
                UpdateRender();
            }
        }

        public string TestHit(Vector2 local_pos, float error)
        {
            // Applies the same offset the builder received, moving the point into the geometry's
            // coordinate space.
            local_pos += (Vector2)_to_local;

            // Squared to compare directly with sqrMagnitude, so a radius of 3 becomes 9.
            error *= error;
            RT_TagInfo hit = null;
            float error_min = float.MaxValue;

            List<RT_TagInfo> list = _parser.TagList;
            List<Vector3> pos_list = _builder.PosList;

            for (int i = 0; i < list.Count; ++i )
            {
                RT_TagInfo info = list[i];
                if (info.type == RT_TagType.Link)
                {
                    float min = float.MaxValue;
                    // Each displayed character owns four positions, so a link starting at
                    // character 5 begins at position 20.
                    int s = info.index * 4;
                    for(int j = s, n = s + info.display_text.Length * 4; j < n; j += 4)
                    {
                        Vector3 v1 = pos_list[j];
                        Vector3 v2 = pos_list[j + 2];

                        // Vertices 0 and 2 of a quad are taken as opposite corners, so their
                        // midpoint is the glyph centre.
                        float x = (v2.x + v1.x) / 2;
                        float y = (v2.y + v1.y) / 2;
                        
                        float er = (local_pos - new Vector2(x, y)).sqrMagnitude;

                        if (er < min)
                            min = er;
                    }

                    // A link counts only if its nearest glyph centre lies inside the radius; the
                    // closest such link wins.
                    if (min < error && min < error_min)
                    {
                        hit = info;
                        error_min = min;
                    }

                }
            }

            return hit != null ? hit.link_id : null;
        }

        /// <summary>
        /// Calls to this method are removed from builds that do not define UNITY_EDITOR.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void Dump()
        {
            StringBuilder builder = new StringBuilder();

            Log.LogInfo(builder.ToString());
        }
    }
}
