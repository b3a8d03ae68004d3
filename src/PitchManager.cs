/*
 * Chooses and tints the pitch surface and its markings. Start hides the border renderers,
 * sometimes recolours the lines, and applies the cover colour. Update watches pitchValue and calls
 * HandleVisuals whenever it changes. HandleVisuals picks a random variant of the texture for that
 * value. In DeathBall skin mode it then replaces that choice with its own sprite set, marking
 * palette and sprite offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PitchManager : MonoBehaviour {

	public float PitchDiameter = 50f;
	public float GoalWidth = 15f;

	public Transform CentrePoint;
	public Transform PlayersSpawn;

	public MeshRenderer borderRenderer;

	public List <PitchZone> pitchZones;

	public Detail grassDetailPrefab;

	public List<MeshRenderer> borderRenderers;

	public List <Collider> pitchWalls;

	public Transform SentOffPlayersPos;

	public Mother mother;

	public tk2dTiledSprite ourSprite;

	public int pitchValue;

	/// <summary>
	/// Starting at -1 makes the first Update call HandleVisuals, unless pitchValue is also -1.
	/// </summary>
	int prevPitchValue = -1;
	public List<tk2dBaseSprite> LineSprites;
	public List<TMPro.TextMeshPro> PitchNumbers;

	public List <Color> LineColours;

    public List<Color> DeathBallLineColoursBlue;
    public List<Color> DeathBallLineColoursGreen;
    public List<Color> DeathBallLineColoursRed;
    public List<Color> DeathBallLineColoursYellow;

    public tk2dSpriteCollectionData NormalPitches;
    public tk2dSpriteCollectionData DBPitches;


	public Color CoverColour;
	public List<tk2dBaseSprite> CoverElements;

	public List<Color> varianceColours;

	// Use this for initialization
	void Start () {
		foreach (MeshRenderer r in borderRenderers) {
			r.enabled = false;
		}

		// Random.value above 0.6 happens about 40% of the time, but the DeathBall skin always
		// recolours the lines. One colour is used for every line sprite and pitch number.
		if (Random.value > 0.6f || mother.skinMgr.ourSkinMode == SkinMode.DeathBall) {
			Color lineColour = LineColours [Random.Range (0, LineColours.Count)];

			foreach (tk2dBaseSprite s in LineSprites) {
				s.color = lineColour;
			}

			foreach (TMPro.TextMeshPro s in PitchNumbers) {
				s.color = lineColour;
			}
		}

		foreach (tk2dBaseSprite s in CoverElements) {
			s.color = CoverColour;
		}

	}

	void Update(){
		// Only a change triggers a redraw, so setting the same value again does not pick a new
		// random variant.
		if (pitchValue != prevPitchValue) {
			HandleVisuals ();
		}

		prevPitchValue = pitchValue;
	}

	public void SetPitchValue(int v){
		pitchValue = v;
	}

	public void SetPitchWallCollision(bool on){
		foreach (Collider c in pitchWalls) {
			c.enabled = on;
		}
	}

	void HandleVisuals(){
		int variant = 0;

		switch (pitchValue) {
		case 0:
			// Random.Range with integers leaves out the upper bound, so this gives variants 1 to
			// 5. Variants 4 and 5 tile at scale 1, and variants 1 to 3 at scale 14.
			variant = Random.Range (1, 6);
			ourSprite.SetSprite(NormalPitches, "MuddyBrown" + variant);
			float tileScale = variant >= 4 ? 1 : 14;
			ourSprite.scale = new Vector2 (tileScale, tileScale);
			break;
		case 1:
			variant = Random.Range (1, 4);
			ourSprite.SetSprite(NormalPitches, "ShittyGrass" + variant);
			ourSprite.scale = new Vector2 (2f, 2f);
			break;
		case 2:
			variant = Random.Range (1, 4);
			ourSprite.SetSprite(NormalPitches, "LushGreenVert" + variant);
			ourSprite.scale = new Vector2 (2f, 2f);
			break;
		case 3:
			variant = Random.Range (1, 5);
			ourSprite.SetSprite(NormalPitches, "HorizGrass" + variant);
			ourSprite.scale = new Vector2 (0.8f, 0.8f);
			break;
		case 4:
			variant = Random.Range (1, 8);
			ourSprite.SetSprite(NormalPitches, "WankySquareGrass" + variant);
			ourSprite.scale = new Vector2 (4f, 4f);
			break;
		case 5:
			ourSprite.SetSprite(NormalPitches, "TrainingPitch");
			ourSprite.scale = new Vector2 (8f, 8f);
			break;
		case 6:
			ourSprite.SetSprite(NormalPitches, "BlueHoriz_bolts");
			ourSprite.scale = new Vector2 (2f, 2f);
			break;
		case 7:
			ourSprite.SetSprite(NormalPitches, "metalPanel1");
			ourSprite.scale = new Vector2 (8f, 8f);
			break;
		case 8:
			ourSprite.SetSprite(NormalPitches, "Hex_grass");
			ourSprite.scale = new Vector2 (4f, 4f);
			break;
		case 9:
			ourSprite.SetSprite(NormalPitches, "FinalPitch");
			ourSprite.scale = new Vector2 (1f, 1f);
			break;
		}

		// The tint blends white toward a random variance colour by a random amount. It happens
		// only on the Normal skin, about half the time, and never in Training mode.
		if (mother.skinMgr.ourSkinMode == SkinMode.Normal &&Random.value > 0.5f &&  mother.GetGameMode() != GameMode.Training) {
			ourSprite.color = Color.Lerp (Color.white, varianceColours [Random.Range (0, varianceColours.Count)],Random.value);
		}

        if(mother.skinMgr.ourSkinMode == SkinMode.DeathBall ) {
            // Blue is set first as the base palette. Some variants below then replace it with red,
            // yellow or green.
            SetPitchMarkingsCol(DeathBallLineColoursBlue);

                switch (pitchValue) {
                       
                        case 1:
                            variant = Random.Range(1, 4);
                            
                            ourSprite.SetSprite(DBPitches, "SpeedballLeague2_" + variant);
                            ourSprite.scale = new Vector2(4.5f, 4.5f);

                            if(variant == 2 || variant == 3){
                                SetPitchMarkingsCol(DeathBallLineColoursRed);
                            }
                            break;
                      
                        case 2:
                        variant = Random.Range(1, 4);

                        ourSprite.SetSprite(DBPitches, "SpeedballLeague3_" + variant);
                        ourSprite.scale = new Vector2(4.5f, 4.5f);
                        break;
                      
                        case 3:
                        variant = Random.Range(1, 4);

                        ourSprite.SetSprite(DBPitches, "SpeedballLeague4_" + variant);
                        ourSprite.scale = new Vector2(4.5f, 4.5f);
                        if (variant == 2){
                            SetPitchMarkingsCol(DeathBallLineColoursYellow);
                        }
                        if (variant == 3){
                            SetPitchMarkingsCol(DeathBallLineColoursGreen);
                        }
                        break;
                      
                        case 4:
                        variant = Random.Range(1, 4);

                        ourSprite.SetSprite(DBPitches, "SpeedballLeague5_" + variant);
                        ourSprite.scale = new Vector2(4.5f, 4.5f);
                        break;
                // This case covers pitchValue 0, 5 and higher, and also overwrites the Normal
                // sprite chosen above.
                default:
                                variant = Random.Range(1, 4);

                        ourSprite.SetSprite(DBPitches, "SpeedballMetal" + variant);
                        ourSprite.scale = new Vector2(4.5f, 4.5f);
                        break;
                }

                // The x offset of 3 is applied only in DeathBall mode. Nothing here sets it back.
                ourSprite.transform.localPosition = new Vector3(3f, 0f, ourSprite.transform.localPosition.z);
            }
        

        
	}

	void SetPitchMarkingsCol(List<Color> palette){
		// The palette must not be empty, and one colour is picked for all markings.
		Color lineColour = palette[Random.Range(0, palette.Count)];

		foreach (tk2dBaseSprite s in LineSprites) {
			s.color = lineColour;
		}

		foreach (TMPro.TextMeshPro s in PitchNumbers) {
			s.color = lineColour;
		}


	}
}
