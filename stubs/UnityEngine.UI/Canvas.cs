// Stand-in for Unity's UI canvas components (UnityEngine): Canvas, CanvasGroup, RectTransform, RectTransformUtility hold their values.
namespace UnityEngine {
	public class Canvas : Behaviour {
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public static class RectTransformUtility {
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = screenPoint;
			return true;
		}
	}
}
