// Stand-in for Unity's UI library (UnityEngine.UI): graphics, buttons, sliders and layout parts hold their values.
namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public struct ColorBlock {
		public Color normalColor;
		public Color highlightedColor;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
	}

	public class Button : Selectable {
	}

	public class Slider : Selectable {
		public float minValue = 0f;
		public float maxValue = 1f;
		public float value;
	}

	public class ScrollRect : MonoBehaviour {
		public float verticalNormalizedPosition;
	}

	public class GridLayoutGroup : MonoBehaviour {
		/// <summary>
		/// Empty here; Unity's GridLayoutGroup computes its children's layout in these calls.
		/// </summary>
		public void CalculateLayoutInputHorizontal () { }
		public void CalculateLayoutInputVertical () { }
	}
}
