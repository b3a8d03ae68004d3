// Stand-in for 2D Toolkit (tk2d) sprites: colour, scale, the chosen sprite and clip rect held as values.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour {
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public tk2dSpriteCollectionData Collection;
	public string spriteName;

	public void SetSprite (string name) {
		spriteName = name;
	}

	public void SetSprite (tk2dSpriteCollectionData collection, string name) {
		Collection = collection;
		spriteName = name;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite {
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}
