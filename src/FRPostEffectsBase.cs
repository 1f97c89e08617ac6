using UnityEngine;

/// <summary>
/// Base of the camera image effects: checks that the effect's shaders can run and makes the
/// materials it draws with. An effect that cannot run disables itself.
/// </summary>
[RequireComponent(typeof(Camera))]
public class FRPostEffectsBase : MonoBehaviour
{
	protected bool isSupported = true;

	public virtual bool CheckResources()
	{
		Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
		return isSupported;
	}

	protected bool CheckSupport(bool needDepth)
	{
		isSupported = true;
		return isSupported;
	}

	/// <summary>
	/// Returns the given material if it already uses the shader, otherwise a new material for it.
	/// A missing or unsupported shader switches the effect off and returns null.
	/// </summary>
	protected Material CheckShaderAndCreateMaterial(Shader shader, Material material)
	{
		if (shader == null)
		{
			Debug.Log("Missing shader in " + ToString());
			NotSupported();
			return null;
		}

		if (!shader.isSupported)
		{
			Debug.Log("The shader " + shader.name + " on effect " + ToString() + " is not supported on this platform!");
			NotSupported();
			return null;
		}

		if (material != null && material.shader == shader)
		{
			return material;
		}

		material = new Material(shader);
		material.hideFlags = HideFlags.DontSave;
		return material;
	}

	protected void ReportAutoDisable()
	{
		Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
	}

	private void NotSupported()
	{
		enabled = false;
		isSupported = false;
	}
}
