/*
 * Keeps the inspector field desaturationLevel and the observable DesaturationLevel in step, next
 * to two shaders and lists of renderers and UI graphics. Start seeds the property from the field,
 * and after that Update copies a change in either direction each frame.
 */
using System.Collections.Generic;
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class DesaturatedShaderComponent : ComponentBehaviour {
    public float desaturationLevel;
    /// <summary>
    /// Holds the field's value from the last frame, which lets Update tell an inspector edit apart
    /// from an outside write.
    /// </summary>
    float previousDesaturationLevel;

    public Shader DefaultShader;
    public Shader DesaturatedShader;
    public bool AutoAddRenderers = true;
    [HideInInspector]
    public FloatReactiveProperty DesaturationLevel = new FloatReactiveProperty();
    public List<Renderer> Renderers = new List<Renderer>();
    public List<MaskableGraphic> Graphics = new List<MaskableGraphic>();
    void Start()
    {
        DesaturationLevel.Value = desaturationLevel;
        previousDesaturationLevel = desaturationLevel;
    }
    void Update()
    {
        // A field edit is pushed first, so the property then matches and the pull below is
        // skipped; if both change in the same frame, the field wins. For example, an edit from 0.5
        // to 0.7 sets the property to 0.7.
        if (desaturationLevel != previousDesaturationLevel)
            DesaturationLevel.Value = desaturationLevel;

        // An outside write is copied back into the field: if the property is set to 0.8 while the
        // field stays at 0.5, the field becomes 0.8.
        if (DesaturationLevel.Value != desaturationLevel)
            desaturationLevel = DesaturationLevel.Value;

        previousDesaturationLevel = desaturationLevel;
    }
}
