/*
 * Holds static state shared across the whole process: a string-keyed cache of RenderTextures and a
 * flag that other code can set while rendering.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERIA.Simple2dWeatherEffects.Standard
{
    public class EffectBase : MonoBehaviour
    {
	    public static Dictionary<string, RenderTexture> AlreadyRendered = new Dictionary<string, RenderTexture>();

	    private static bool _insiderendering = false;

	    public static bool InsideRendering
	    {
		    get { return _insiderendering; }
		    set { _insiderendering = value; }
	    }
    }
}
