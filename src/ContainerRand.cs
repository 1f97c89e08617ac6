using UnityEngine;

public class ContainerRand : MonoBehaviour
{
	private void Start()
	{
		float tileX = Random.Range(0, 2) * 0.5f; // Values can be only 0, or 0.5
		float tileY = Random.Range(0, 2) * 0.5f; // Values can be only 0, or 0.5
		Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			// Accessing material copies it per renderer, so other containers keep their own tile.
			renderer.material.SetTextureOffset("_MainTex", new Vector2(tileX, tileY)); // Uses X and Y in 2d space
			// Half scale shows one quarter of the texture; the offset picks which.
			renderer.material.SetTextureScale("_MainTex", new Vector2(0.5f, 0.5f));
		}
	}
}
