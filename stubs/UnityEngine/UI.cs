// Stand-in for the Unity engine: the UI components the screens set (no layout, no drawing).
namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		public Color color = Color.white;
	}

	public sealed class Image : Graphic
	{
		public Sprite sprite;
	}

	public sealed class Text : Graphic
	{
		public string text = string.Empty;
	}

	public sealed class Button : Component
	{
		public bool interactable = true;
	}

	public sealed class InputField : Component
	{
		public string text = string.Empty;
	}

	public sealed class ScrollRect : Component
	{
		public float verticalNormalizedPosition;
	}

	public class Shadow : Component
	{
		public Color effectColor = new Color( 0, 0, 0, 0.5f );
	}

	public sealed class Outline : Shadow
	{
	}
}
