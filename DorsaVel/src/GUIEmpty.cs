/*
 * An Image that never builds a mesh and uses no material or texture, so it draws nothing while its
 * rect can still receive raycasts.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DorsaVel
{
    [AddComponentMenu("UI/Empty", 12)]
    public class GUIEmpty : Image
    {
        public override Texture mainTexture { get { return null; } }
        public override Material defaultMaterial { get { return null; } }
        public override Material material { get{return null;} set {} }
        public override Material materialForRendering { get { return null; } }

        /// <summary>
        /// Empty overrides skip all geometry and material work on rebuilds.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill) { }
        protected override void UpdateMaterial() { }
        protected override void UpdateGeometry() { }
    }
}
