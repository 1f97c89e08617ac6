/*
 * A camera image effect that blits each rendered frame through an overlay material. It feeds the
 * material an overlay texture and intensity, plus a lookup texture and blend amount, and the
 * overlay's blend mode picks the shader pass. PushSettings and PopSettings save and restore the
 * overlay settings in stack order. When resources are unsupported, the frame is copied through
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
[AddComponentMenu ("FR/Image Effects/Other/FR Post Overlays")]
public class FRPostEffectsOverlays : FRPostEffectsBase
{
    Material m_overlayMaterial;
    public Shader m_overlayShader;

    public FRScreenOverlaySettings m_screenOverlay = new FRScreenOverlaySettings();
    public ChromaticaSettings      m_chromatica    = new ChromaticaSettings();

    Stack<FRScreenOverlaySettings> m_settingsStack = new Stack<FRScreenOverlaySettings>();

    public override bool CheckResources ()
    {
        CheckSupport (false);

        m_overlayMaterial = CheckShaderAndCreateMaterial (m_overlayShader, m_overlayMaterial);

        if (!isSupported)
        {
            ReportAutoDisable ();
        }

        return isSupported;
    }

    public void PushSettings()
    {
        // Pushes a copy of the current settings, so later edits to their fields leave the pushed
        // entry as it was.
        m_settingsStack.Push(m_screenOverlay.Copy());
    }

    public void PopSettings()
    {
        // Popping when the stack is empty leaves the current settings as they are, instead of
        // throwing as Stack.Pop would.
        if(m_settingsStack.Count > 0)
        {
            // The popped copy becomes the live settings object, so any edits made since the
            // matching push are discarded.
            m_screenOverlay = m_settingsStack.Pop();
        }
    }

	void Start()
	{
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Resources are checked on every frame, and on failure the source is still copied to the
		// destination, so the image reaches the screen.
		if (CheckResources () == false)
		{
			Graphics.Blit (source, destination);
			return;
		}

        Vector4 UV_Transform = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
        m_overlayMaterial.SetVector("_UV_Transform", UV_Transform);

        m_overlayMaterial.SetFloat	 ("_Intensity", m_screenOverlay.intensity);
        m_overlayMaterial.SetTexture ("_Overlay"  , m_screenOverlay.texture);
        m_overlayMaterial.SetFloat	 ("_Blend"    , m_chromatica.Blend);
        m_overlayMaterial.SetTexture ("_LookupTex", m_chromatica.LUT);

        // The blend mode's enum value is used directly as the shader pass index, so each enum
        // value selects the pass with that index.
        Graphics.Blit (source, destination, m_overlayMaterial, (int)m_screenOverlay.blendMode);
	}
}
