// Stand-in for Unity's visual and audio parts (UnityEngine): renderers, materials, sprites, particles, audio, cloth, text meshes and cameras only hold their values.
namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public int sortingOrder;
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
	}

	public class Material : Object {
	}

	public class Sprite : Object {
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
		public float startSpeed = 5f;
		public float startLifetime = 5f;

		public void Emit (int count) {
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}
	}

	public class Cloth : Component {
	}

	public class TextMesh : Component {
		public string text = "";
		public int fontSize;
		public Color color = Color.white;
	}

	public class Camera : Behaviour {
	}
}
