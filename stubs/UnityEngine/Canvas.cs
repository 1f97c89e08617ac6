// Stand-in for Unity's engine: Canvas, CanvasGroup, RectTransformUtility, Sprite and the texture types (state only).
using System;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public static class RectTransformUtility
	{
		// Screen space is taken as world space (as for an overlay canvas, whatever the camera): the point is put in
		// the rect's plane and brought into its local space.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}

	public class Texture : Object
	{
		protected Texture()
		{
		}

		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		internal Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		// In pixels from the rect's bottom-left corner.
		public Vector2 pivot { get; private set; }

		// pivot is given as a fraction of the rect (0..1 on each axis).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * (rect.xMax - rect.xMin), pivot.y * (rect.yMax - rect.yMin));
			return sprite;
		}
	}
}
