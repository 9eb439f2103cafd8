/*
 * At startup, sets the alpha of every material on each listed object and its child renderers,
 * switching those materials to alpha blending.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransparencyController : MonoBehaviour
{
    [System.Serializable]
    public class ObjectTransparency
    {
        public GameObject gameObject;
        /// <summary>
        /// The Range attribute limits the value only in the Inspector.
        /// </summary>
        [Range(0f, 1f)]
        public float transparency = 0.5f;
    }

    public List<ObjectTransparency> objectsToMakeTransparent;

    void Start()
    {
        foreach (var objTransparency in objectsToMakeTransparent)
        {
            SetTransparency(objTransparency.gameObject, objTransparency.transparency);
        }
    }

    void SetTransparency(GameObject obj, float transparency)
    {
        // Null entries in the list are skipped.
        if (obj == null) return;

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            // Renderer.materials gives per-renderer instances, so materials shared with other
            // objects are not changed.
            foreach (Material mat in renderer.materials)
            {
                // A material without _Color is left untouched. mat.color reads and writes that
                // property.
                if (mat.HasProperty("_Color"))
                {
                    Color color = mat.color;
                    color.a = transparency;
                    mat.color = color;

                    // Setting _Mode alone does not reconfigure the Standard shader, so its Fade
                    // setup is applied by hand. Queue 3000 is the Transparent queue.
                    mat.SetFloat("_Mode", 2);
                    mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    mat.SetInt("_ZWrite", 0);
                    mat.DisableKeyword("_ALPHATEST_ON");
                    mat.EnableKeyword("_ALPHABLEND_ON");
                    mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    mat.renderQueue = 3000;
                }
            }
        }
    }
}
