/*
 * Applies MainTexture as _MainTex to the particle renderer's first material slot through a
 * property block, both on Inspector edits and on Awake, so no new material is created.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent (typeof(ParticleSystemRenderer))]
public class ParticlePropertyBlockSerialyser: MonoBehaviour
{
    public Texture MainTexture;
    
    public void OnValidate ()
    {
        if (MainTexture == null) return;
        var renderer = GetComponent<ParticleSystemRenderer> ();
        var properties = new MaterialPropertyBlock ();
        // Reading the existing block first keeps any other overrides already set on that slot.
        renderer.GetPropertyBlock (properties, 0);
        properties.SetTexture ("_MainTex", MainTexture);
        renderer.SetPropertyBlock (properties, 0);
    }

    public void SetMainTexture( Texture texture )
    {
        if (texture == null) return;
        
        MainTexture = texture;
        OnValidate();
    }

    private void Awake()
    {
        OnValidate ();
    }
}
