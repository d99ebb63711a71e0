// Stand-in for the Wrinkle Maps package's driver: it hooks itself up to its render target through
// WrinkleMapsTargetProxy (src) and counts the render callbacks the proxy forwards; no wrinkle
// blending is drawn, as rendering is plain state here.
using UnityEngine;

[ExecuteInEditMode]
public class WrinkleMapsDriver : MonoBehaviour
{
    /// <summary>The renderer the wrinkle maps are drawn on (the face); this object's own renderer when unset.</summary>
    public Renderer Target;

    public int willRenderCalls { get; private set; }
    public int renderCalls { get; private set; }

    // The proxy's owner is hidden in the inspector, so it is set here, before the target renders.
    void OnEnable()
    {
        if (Target == null) Target = GetComponent<Renderer>();
        if (Target == null) return;
        WrinkleMapsTargetProxy proxy = Target.GetComponent<WrinkleMapsTargetProxy>();
        if (proxy == null) proxy = Target.gameObject.AddComponent<WrinkleMapsTargetProxy>();
        proxy.owner = this;
    }

    /// <summary>The target is about to render.</summary>
    public void ProxyWillRenderObject() => willRenderCalls++;

    /// <summary>The target has rendered.</summary>
    public void ProxyRenderObject() => renderCalls++;
}
