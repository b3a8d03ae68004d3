// The game scene, built in code as Unity would load it from the scene file: Mother and her managers, the pitch,
// goals, ball, teams, the player prefab and the menus, wired as the scripts expect.
using System;
using System.Collections.Generic;
using System.Reflection;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.UI;

namespace Host {

	/// <summary>
	/// Build makes the whole scene in one pass. Every component made through AddPart is recorded in
	/// added. Near the end, FillPlainParts uses that record to give each script's still-empty
	/// fields a part. Prefab templates go under one inactive holder that is made on first use.
	/// </summary>
	public static class SceneBuilder {
		/// <summary>
		/// Program names these layers and switches off collisions between BallLayer and
		/// PlayerLayer. Layer 2 is the one Program names Ignore Raycast, so triggers put there stay
		/// out of default raycasts.
		/// </summary>
		public const int IgnoreRaycastLayer = 2, BallLayer = 8, PlayerLayer = 9, OutOfPlayLayer = 12, WallLayer = 13;

		// Sizes: a round pitch 160 across with a wall ring just outside it, goals 75 from the centre on z.
		public const float PitchDiameter = 160f, WallRadius = 84f, GoalDistance = 75f, GoalMouth = 23f, BallRadius = 0.45f;

		/// <summary>
		/// The inactive holder for prefab templates, null until the first Prefab call of a Build.
		/// </summary>
		static GameObject prefabs;
		/// <summary>
		/// Every component created through AddPart, in creation order; FillPlainParts walks a copy
		/// of it.
		/// </summary>
		static List<Component> added = new List<Component> ();

		public static void Build () {
			// Both statics are reset so that a second Build starts a new prefab holder and a
			// record holding only its own parts.
			prefabs = null;
			added.Clear ();

			// The order matters: Managers must fill mother.teamManager before it is used below,
			// the pitch's zones must exist before the goals take them by index, and Camera needs
			// mother.ball for its target.
			Mother mother = New ("Mother").AddPart<Mother> ();
			Managers (mother);
			PitchManager pitch = Pitch (mother);
			mother.pitchManager = pitch;
			// South (side -1, z = -75) is team 0's goal with zone 0, and north is team 1's with
			// zone 1. MakeTeam then gives each team its own goal first and the other goal as its
			// opponent's.
			Goal south = MakeGoal ("GoalSouth", -1, 0, mother, pitch.pitchZones[0]);
			Goal north = MakeGoal ("GoalNorth", 1, 1, mother, pitch.pitchZones[1]);
			mother.ball = MakeBall (mother, pitch);
			TeamCoach coach0 = New ("Team0").AddPart<TeamCoach> ();
			TeamCoach coach1 = New ("Team1").AddPart<TeamCoach> ();
			// Only the second coach is set to team 1; the first keeps whatever value TeamCoach
			// gives it.
			coach1.ourTeam = 1;
			Camera (mother);

			TeamManager tm = mother.teamManager;
			tm.mother = mother;
			tm.PitchCentre = pitch.CentrePoint;
			// Three a side, the same as the quick play TeamSize slider's starting value.
			tm.playersPerTeam = 3;
			tm.SpawnReferee = true;
			tm.teams = new List<Team> { MakeTeam (south, north, coach0), MakeTeam (north, south, coach1) };
			tm.kickBar = MakeKickBar ("KickBar");
			tm.tackleBar = MakeKickBar ("TackleBar");
			tm.playerPrefab = PlayerPrefab ();
			tm.playerShadowPrefab = Prefab ("PlayerShadow").AddPart<TrackObject> ();
			tm.skinTones = new List<Color> { new Color (0.96f, 0.8f, 0.69f), new Color (0.87f, 0.67f, 0.5f), new Color (0.6f, 0.42f, 0.3f), new Color (0.36f, 0.24f, 0.17f) };
			tm.hairColours = new List<Color> { new Color (0.1f, 0.08f, 0.05f), new Color (0.45f, 0.3f, 0.15f), new Color (0.9f, 0.75f, 0.4f), new Color (0.7f, 0.25f, 0.1f) };
			tm.DBHelmetCols = new List<Color> { new Color (0.2f, 0.4f, 1f), new Color (1f, 0.3f, 0.2f) };
			// The lightest and darkest of the four tones, the list's first and last entries.
			tm.minSkinTone = tm.skinTones[0];
			tm.maxSkinTone = tm.skinTones[3];

			// Menus must come after the team manager is filled, since the training manager copies
			// its kick bar, tackle bar and player prefab. It must also follow Pitch, because the
			// drills take the centre circle sprite, and it sets mother.trainingManager, which the
			// next line uses.
			Menus (mother);
			// The tutorial's pitch has no goals: its drills end in no goal procedure.
			mother.trainingManager.objectsToRemove = new List<GameObject> { south.transform.parent.gameObject, north.transform.parent.gameObject };
			// Runs after every builder step, so it fills only fields those steps left null. It
			// runs before the panels below are hidden, since some of them, such as the pause
			// manager's returnButton and quitSure, are set by no builder step.
			FillPlainParts ();
			// Panels that start hidden: the pause menu's return button and quit question, the penalty and red card panels,
			// the next match's intro.
			mother.pauseManager.returnButton.alpha = 0f;
			mother.pauseManager.quitSure.alpha = 0f;
			mother.gameStateMgr.PenaltyCanvasGroup.alpha = 0f;
			mother.gameStateMgr.RedCardCanvasGroup.alpha = 0f;
			mother.theLeagues.nextMatchGroup.alpha = 0f;
		}

		// ---- Mother and the managers she names ----

		static void Managers (Mother m) {
			// Each manager gets its own child object under Mother and is stored in Mother's field
			// for it, so the rest of Build reaches every manager through m.
			Transform t = m.transform;
			m.gameDataManager = Add<GameDataManager> ("GameDataManager", t);
			m.inputManager = Add<InputManager> ("InputManager", t);
			m.gameStateMgr = Add<GameStateManager> ("GameStateManager", t);
			m.teamManager = Add<TeamManager> ("TeamManager", t);
			m.uiManager = Add<UIManager> ("UIManager", t);
			m.postProcessMgr = Add<PostProcessManager> ("PostProcessManager", t);
			m.leagueGameplayManager = Add<LeagueGameplayManager> ("LeagueGameplayManager", t);
			m.leagueGameplayManager.mother = m;
			m.XPmgr = Add<XPManager> ("XPManager", t);
			m.XPmgr.mother = m;
			m.camStateMgr = Add<CameraStateManager> ("CameraStateManager", t);
			m.weatherManager = Add<WeatherManager> ("WeatherManager", t);
			// Rain and wind are bare child objects, both made inactive so that no weather shows at
			// the start.
			m.weatherManager.rain = New ("Rain", m.weatherManager.transform);
			m.weatherManager.wind = New ("Wind", m.weatherManager.transform);
			m.weatherManager.rain.SetActive (false);
			m.weatherManager.wind.SetActive (false);
			m.theTimer = Add<TheTimer> ("TheTimer", t);
			m.theTimer.mother = m;
			m.theTimer.gameStateMgr = m.gameStateMgr;
			m.pauseManager = Add<PauseManager> ("PauseManager", t);
			m.pauseManager.mother = m;
			m.skillsManager = Add<SkillsManager> ("SkillsManager", t);
			m.skinMgr = Add<SkinManager> ("SkinManager", t);
			// The skin chosen with --skin; Menus gives the same value to the Title object.
			m.skinMgr.ourSkinMode = Game.Skin;
			m.bulletTimeManager = Add<BulletTimeManager> ("BulletTimeManager", t);
			m.playerHighlight = Add<PlayerHighlight> ("PlayerHighlight", t);
			m.passingDataUI = Add<PassingData> ("PassingData", t);
			m.tackleGrabIdentifier = Add<TackleGrabIdentifier> ("TackleGrabIdentifier", t);

			GameStateManager gsm = m.gameStateMgr;
			gsm.mother = m;
			gsm.teamManager = m.teamManager;
			gsm.theTimer = m.theTimer;
			// Panels over their texts: the time helper, the penalty and the red card.
			m.theTimer.TimeHelperGroup = Add<CanvasGroup> ("TimeHelper", m.theTimer.transform);
			// The two time helper texts are children of the panel, so the panel's canvas group
			// alpha governs both.
			m.theTimer.TimeHelperHT = Add<TMPro.TextMeshProUGUI> ("TimeHelperHT", m.theTimer.TimeHelperGroup.transform);
			m.theTimer.TimeHelperText = Add<TMPro.TextMeshProUGUI> ("TimeHelperText", m.theTimer.TimeHelperGroup.transform);
			// The penalty and red card panels hang under the game state manager's object; Build
			// sets both to alpha 0 at its end.
			gsm.PenaltyCanvasGroup = Add<CanvasGroup> ("PenaltyPanel", gsm.transform);
			gsm.PenaltyOffenceText = Add<TMPro.TextMeshProUGUI> ("PenaltyOffenceText", gsm.PenaltyCanvasGroup.transform);
			gsm.PenaltyStrikesText = Add<TMPro.TextMeshProUGUI> ("PenaltyStrikesText", gsm.PenaltyCanvasGroup.transform);
			gsm.RedCardCanvasGroup = Add<CanvasGroup> ("RedCardPanel", gsm.transform);
			gsm.RedCardInfoText = Add<TMPro.TextMeshProUGUI> ("RedCardInfoText", gsm.RedCardCanvasGroup.transform);
		}

		static void Camera (Mother m) {
			// Runs after MakeBall, because the camera's first target is the ball's transform; the
			// blend overlay below starts at amount 0.
			GameObject cam = New ("Main Camera");
			m.proCam = cam.AddPart<ProCamera2D> ();
			m.proCam.AddCameraTarget (m.ball.transform);
			m.cinematics = cam.AddPart<ProCamera2DCinematics> ();
			m.camShake = cam.AddPart<ProCamera2DShake> ();
			m.transitions = cam.AddPart<ProCamera2DTransitionsFX> ();
			m.healthOverlay = cam.AddPart<Colorful.Blend> ();
			m.healthOverlay.Amount = 0f;
		}

		// ---- The pitch: floor, wall ring, centre, spawn points and the two zones in front of the goals ----

		static PitchManager Pitch (Mother mother) {
			GameObject root = New ("Pitch");
			PitchManager p = root.AddPart<PitchManager> ();
			p.mother = mother;
			p.PitchDiameter = PitchDiameter;
			p.GoalWidth = GoalMouth;
			// The floor is the "Pitch" object itself: a box whose top is y = 0.
			BoxCollider floor = root.AddPart<BoxCollider> ();
			// A centre at y = -1 with height 2 puts the box between y = -2 and 0. At 400 square it
			// reaches 200 out, far past the wall ring at 84.
			floor.center = new Vector3 (0f, -1f, 0f);
			floor.size = new Vector3 (400f, 2f, 400f);
			p.CentrePoint = New ("CentrePoint", root.transform).transform;
			// PlayersSpawn at x = 130 lies outside the wall ring, whose outer face on that axis is
			// at 112. SentOffPlayersPos at (-75, 0, -10) is about 75.7 from the centre, inside the
			// pitch edge at 80.
			p.PlayersSpawn = New ("PlayersSpawn", root.transform, new Vector3 (130f, 0f, 0f)).transform;
			p.SentOffPlayersPos = New ("SentOffPlayersPos", root.transform, new Vector3 (-75f, 0f, -10f)).transform;

			// The wall ring: axis-aligned boxes overlapping one another, their inner faces 78 to 90 from the centre.
			p.pitchWalls = new List<Collider> ();
			// Worked example: r = 84 + 14 = 98, so box 0 (a = 0) is centred at (98, 0, 0) and
			// spans x 84 to 112, putting its inner face on WallRadius. Neighbours are 15 degrees
			// apart, a chord of about 25.6 at radius 98. That is less than the 28-unit box, so
			// each box overlaps the next.
			const int segments = 24;
			const float box = 28f;
			for (int i = 0; i < segments; i++) {
				double a = i * Math.PI * 2 / segments;
				float r = WallRadius + box / 2f;
				GameObject wall = New ("PitchWalls" + i, root.transform, new Vector3 ((float)Math.Cos (a) * r, 0f, (float)Math.Sin (a) * r));
				wall.layer = WallLayer;
				BoxCollider c = wall.AddPart<BoxCollider> ();
				// A centre at y 15 with height 30 stands each box from the floor at y = 0 up to y
				// = 30; its bounciness matches the ball's 0.6.
				c.center = new Vector3 (0f, 15f, 0f);
				c.size = new Vector3 (box, 30f, box);
				c.material = new PhysicMaterial { bounciness = 0.6f };
				p.pitchWalls.Add (c);
			}

			// Index 0 is south and 1 is north, the order Build relies on when it hands
			// pitchZones[0] and [1] to the goals.
			p.pitchZones = new List<PitchZone> { Zone ("PitchZoneSouth", -1, root.transform, mother), Zone ("PitchZoneNorth", 1, root.transform, mother) };
			p.LineColours = new List<Color> { Color.white, new Color (1f, 0.95f, 0.6f), new Color (0.7f, 0.9f, 1f) };
			p.varianceColours = new List<Color> { new Color (0.85f, 1f, 0.75f), new Color (1f, 0.95f, 0.8f) };
			p.DeathBallLineColoursBlue = new List<Color> { new Color (0.2f, 0.6f, 1f) };
			p.DeathBallLineColoursGreen = new List<Color> { new Color (0.3f, 1f, 0.4f) };
			p.DeathBallLineColoursRed = new List<Color> { new Color (1f, 0.25f, 0.2f) };
			p.DeathBallLineColoursYellow = new List<Color> { new Color (1f, 0.9f, 0.2f) };
			p.CoverColour = new Color (0.1f, 0.3f, 0.1f);
			// The markings PitchManager recolours.
			p.LineSprites = new List<tk2dBaseSprite> { New ("HalfwayLine", root.transform).AddPart<tk2dSprite> (), New ("CentreCircle", root.transform).AddPart<tk2dSprite> () };
			return p;
		}

		// side: -1 south (z < 0), 1 north.
		static PitchZone Zone (string name, int side, Transform parent, Mother mother) {
			// Worked example for the south zone: centred at z = -60, the 30-deep trigger covers z
			// -75 to -45, x -25 to 25 and y 0 to 10, so it reaches the south goal line at z = -75.
			GameObject go = New (name, parent, new Vector3 (0f, 0f, side * 60f));
			go.layer = IgnoreRaycastLayer;
			BoxCollider c = go.AddPart<BoxCollider> ();
			c.isTrigger = true;
			c.center = new Vector3 (0f, 5f, 0f);
			c.size = new Vector3 (50f, 10f, 30f);
			PitchZone z = go.AddPart<PitchZone> ();
			z.mother = mother;
			z.ourSensor = go.AddPart<Sensor> ();
			// The spot 25 from the goal: the defenders line up 12 out (GameStateManager.Position_lineUpInFrontOfGoal).
			z.OurPenaltySpot = New ("PenaltySpot", go.transform, new Vector3 (0f, 0f, -side * 10f)).transform;
			z.GoalValueFromHere = 1;
			return z;
		}

		// A goal parent holding the scoring trigger (layer 13) and "GoalPosts/PenaltySpot".
		static Goal MakeGoal (string name, int side, int team, Mother mother, PitchZone zone) {
			// The parent stands on the goal line at z = side * 75. The Goal child carries the
			// trigger, and the posts are its sibling, so removing this parent (as the tutorial
			// does) takes all of them.
			GameObject parent = New (name, null, new Vector3 (0f, 0f, side * GoalDistance));
			GameObject go = New ("Goal", parent.transform);
			go.layer = WallLayer;
			BoxCollider c = go.AddPart<BoxCollider> ();
			c.isTrigger = true;
			// For the south goal the trigger is centred at z = -78 and is 8 deep, so it spans z
			// -82 to -74. That is one unit in front of the goal line, stopping short of the inner
			// face at z = -84 of the wall box straight behind it.
			c.center = new Vector3 (0f, 5f, side * 3f);
			c.size = new Vector3 (GoalMouth, 10f, 8f);
			Goal g = go.AddPart<Goal> ();
			g.mother = mother;
			g.ourTransform = go.transform;
			g.ourTeam = team;
			// Width is the mouth plus 22, 45 in all, wider than the 23-unit trigger.
			g.Width = GoalMouth + 22f;
			g.Height = 10f;
			g.ourPitchZone = zone;
			// For the south goal this focus is at z = -60, the centre of the south pitch zone.
			g.PenaltyCinematicFocus = New ("PenaltyCinematicFocus", go.transform, new Vector3 (0f, 0f, -side * 15f)).transform;
			GameObject posts = New ("GoalPosts", parent.transform);
			// Sits 12 in front of the goal line, at z = -63 for the south goal.
			New ("PenaltySpot", posts.transform, new Vector3 (0f, 0f, -side * 12f));
			return g;
		}

		static Ball MakeBall (Mother mother, PitchManager pitch) {
			// The ball starts 50 above the centre and kinematic, so gravity does not move it while
			// it stays kinematic.
			GameObject go = New ("Ball", null, new Vector3 (0f, 50f, 0f));
			go.layer = BallLayer;
			Rigidbody rb = go.AddPart<Rigidbody> ();
			rb.isKinematic = true;
			rb.drag = 0.4f;
			SphereCollider c = go.AddPart<SphereCollider> ();
			c.radius = BallRadius;
			c.material = new PhysicMaterial { bounciness = 0.6f };
			Ball b = go.AddPart<Ball> ();
			b.ourRigidbody = rb;
			b.ourCollider = c;
			b.ourTransform = go.transform;
			b.mother = mother;
			b.thePitch = pitch;
			b.ourBody = New ("Body", go.transform).transform;
			return b;
		}

		static Team MakeTeam (Goal ours, Goal theirs, TeamCoach coach) {
			// Made with new rather than AddPart, so FillPlainParts never sees a Team; its lists
			// are therefore created here.
			return new Team {
				players = new List<ObjectController> (),
				strikers = new List<ObjectController> (),
				defenders = new List<ObjectController> (),
				ourGoal = ours,
				opponentGoal = theirs,
				ourCoach = coach
			};
		}

		static KickBar MakeKickBar (string name) {
			GameObject go = New (name);
			KickBar k = go.AddPart<KickBar> ();
			k.ourTransform = go.transform;
			// The tracking part sits on the bar's own object.
			k.TrackingInfo = go.AddPart<TrackObject> ();
			return k;
		}

		// ---- The player prefab: every part ObjectController names ----

		static ObjectController PlayerPrefab () {
			// The template lives under the inactive prefab holder, so it never runs itself; the
			// training manager later holds this same object as its player prefab.
			GameObject go = Prefab ("Player");
			go.layer = PlayerLayer;
			Rigidbody rb = go.AddPart<Rigidbody> ();
			rb.mass = 5f;
			// A slim body standing on the floor, its pivot half a unit up: the owned ball, carried at the pivot's height, is
			// clear of the floor (a kick is in the air until it lands), and a player over a ball lying on the floor is within
			// the half unit of it that a throw-in waits for.
			CapsuleCollider body = go.AddPart<CapsuleCollider> ();
			// Worked example: radius 0.5, height 4 and centre 1.5 put the capsule from y = -0.5 to
			// 3.5 around the pivot. With the pivot at 0.5, its bottom rests on the floor at y = 0.
			body.radius = 0.5f;
			body.height = 4f;
			body.center = new Vector3 (0f, 1.5f, 0f);

			ObjectController oc = go.AddPart<ObjectController> ();
			oc.ourTransform = go.transform;
			oc.ourRigidbody = rb;
			oc.ourCollider = body;
			oc.UnderInputControl = false;
			oc.ourHealth = go.AddPart<Health> ();
			oc.ourHealth.controller = oc;
			oc.jumpController = go.AddPart<ObjectJumpController> ();
			oc.ballManager = go.AddPart<ObjectBallManager> ();
			oc.ballManager.controller = oc;
			oc.bodyHolder = go.AddPart<BodyHolder> ();
			oc.aiControl = go.AddPart<ObjectAI> ();
			oc.aiControl.controller = oc;
			oc.aiControl.awareness = go.AddPart<ObjectAwareness> ();
			oc.aiControl.UseCoach = true;
			oc.tackleController = go.AddPart<ObjectTackleController> ();
			oc.tackleController.controller = oc;
			oc.ourFOV = go.AddPart<ObjectFOV> ();
			oc.animController = go.AddPart<ObjectAnimationController> ();
			oc.animController.controller = oc;
			oc.confusion = go.AddPart<Confusion> ();
			oc.objectDash = go.AddPart<ObjectDash> ();
			oc.objectDash.controller = oc;
			oc.objectDive = go.AddPart<ObjectDive> ();
			oc.slowPatchMgr = go.AddPart<SlowPatchManager> ();
			oc.objectSprint = go.AddPart<ObjectSprint> ();
			oc.objectSprint.controller = oc;
			oc.mouseLook = go.AddPart<ObjectMouseLook> ();
			oc.mouseLook.controller = oc;
			// A marker 5 ahead of the player along its local z.
			oc.mouseLook.nubbin = New ("Nubbin", go.transform, new Vector3 (0f, 0f, 5f)).transform;
			New ("GoalieSlider", go.transform).AddPart<GoalieSlider> ();

			// The ball finder and the tackle sensor: child triggers on Ignore Raycast, so the AI's casts see only bodies.
			GameObject finder = New ("BallFinder", go.transform);
			finder.layer = IgnoreRaycastLayer;
			CapsuleCollider fc = finder.AddPart<CapsuleCollider> ();
			fc.isTrigger = true;
			// A 6-tall capsule of radius 2.5 centred on the pivot. It overlaps a ball up to 2.5
			// from the player's axis, 2 beyond the body's 0.5 radius.
			fc.radius = 2.5f;
			fc.height = 6f;
			fc.center = Vector3.zero;
			BallFinder bf = finder.AddPart<BallFinder> ();
			bf.controller = oc;
			bf.ourCollider = fc;
			oc.ballManager.ourBallFinder = bf;

			GameObject sensor = New ("TackleSensor", go.transform);
			sensor.layer = IgnoreRaycastLayer;
			SphereCollider sc = sensor.AddPart<SphereCollider> ();
			sc.isTrigger = true;
			// Radius 3, a little wider than the ball finder's 2.5.
			sc.radius = 3f;
			sc.center = Vector3.zero;
			oc.tackleController.sensor = sensor.AddPart<Sensor> ();
			return oc;
		}

		// ---- The menus and screens ----

		static void Menus (Mother m) {
			// One Canvas holds every screen below except the music manager and the title, which
			// are made at the top level.
			GameObject canvas = New ("Canvas");
			canvas.AddPart<Canvas> ();
			Transform ui = canvas.transform;

			// The league table, its team generator and name generator.
			TheLeagues leagues = Add<TheLeagues> ("TheLeagues", ui);
			m.theLeagues = leagues;
			leagues.mother = m;
			leagues.myCanvas = canvas.GetComponent<Canvas> ();
			// These five teams per league, timer speed 15 and red match the defaults that Game
			// writes to the save when they are absent.
			leagues.teamsPerLeague = 5;
			leagues.timerSpeed = 15f;
			leagues.PlayerTeamColour = new Color (0.85f, 0.1f, 0.1f);
			// A screen's own canvas group is on the screen, over its texts; the next match's intro lies outside the table.
			leagues.theCanvasGroup = leagues.gameObject.AddPart<CanvasGroup> ();
			GameObject intro = New ("NextMatchIntro", ui);
			leagues.nextMatchGroup = intro.AddPart<CanvasGroup> ();
			leagues.nextMatchTopTeam = New ("nextMatchTopTeam", intro.transform).AddPart<TMPro.TextMeshProUGUI> ();
			leagues.nextMatchBottomTeam = New ("nextMatchBottomTeam", intro.transform).AddPart<TMPro.TextMeshProUGUI> ();
			leagues.hoverTPbgcol = new Color (0.1f, 0.1f, 0.1f, 0.9f);
			leagues.theContent = New ("Content", leagues.transform).AddPart<RectTransform> ();
			leagues.TeamProfileDataHolder = New ("TeamProfileDataHolder", leagues.transform).transform;
			TeamGenerator gen = Add<TeamGenerator> ("TeamGenerator", leagues.transform);
			gen.theLeagues = leagues;
			// Two keys, 0 to 0.05 and 1 to 0.95, so the curve runs from 0.05 at 0 to 0.95 at 1.
			gen.RandGenCurve = new AnimationCurve (new Keyframe (0f, 0.05f), new Keyframe (1f, 0.95f));
			gen.playerNameGenerator = Add<PlayerNameGenerator> ("PlayerNameGenerator", leagues.transform);
			leagues.teamGenerator = gen;

			DrillDownInfo drill = Add<DrillDownInfo> ("DrillDownInfo", leagues.transform);
			drill.ourTransform = drill.transform;
			drill.myCanvas = leagues.myCanvas;
			leagues.drillDownInfo = drill;

			// The separator, team row and profile display are templates under the inactive holder.
			leagues.leagueSeparator = Prefab ("LeagueSeparator").AddPart<LeagueSeparator> ();
			TeamInfo row = Prefab ("TeamInfo").AddPart<TeamInfo> ();
			row.UpColour = new Color (0.3f, 0.9f, 0.3f);
			row.DownColour = new Color (0.9f, 0.25f, 0.2f);
			row.NonMoverColour = new Color (0.6f, 0.6f, 0.6f);
			row.BasicTeamBGColour = new Color (0.15f, 0.15f, 0.2f);
			row.BasicTeamTextColour = Color.white;
			row.PlayerTeamBGColour = new Color (1f, 0.85f, 0.2f);
			row.PlayerTeamTextColour = Color.black;
			row.PlayerTeamHighlightedColour = new Color (1f, 0.95f, 0.5f);
			// The DeathBall colours copy the normal ones, so the table looks the same in either
			// skin.
			row.BasicTeamBGColourDB = row.BasicTeamBGColour;
			row.BasicTeamTextColourDB = row.BasicTeamTextColour;
			row.PlayerTeamBGColourDB = row.PlayerTeamBGColour;
			row.PlayerTeamTextColourDB = row.PlayerTeamTextColour;
			row.PlayerTeamHighlightedColourDB = row.PlayerTeamHighlightedColour;
			leagues.teamInfo = row;

			TeamProfileDataDisplay display = Prefab ("TeamProfileDataDisplay").AddPart<TeamProfileDataDisplay> ();
			display.mother = m;
			display.drillDownInfo = drill;
			display.Holder = New ("Holder", display.transform).transform;
			display.ourCanvasGroup = display.gameObject.AddPart<CanvasGroup> ();
			display.sliderPrefab = Prefab ("AttributeSlider").AddPart<AttributeSlider> ();
			display.sliderPrefab.mother = m;
			leagues.TeamProfileDisplayPrefab = display;

			leagues.transferWindow = Add<TransferWindow> ("TransferWindow", leagues.transform);
			leagues.transferWindow.mother = m;
			leagues.wcPreamble = Add<WorldCupPreamble> ("WorldCupPreamble", leagues.transform);
			leagues.wcPreamble.mother = m;
			leagues.demotedWindow = Add<DemotedWindow> ("DemotedWindow", leagues.transform);
			leagues.demotedWindow.mother = m;

			// Quick play: its sliders (with the range each stands for) and option cyclers.
			QuickPlayMenu qp = Add<QuickPlayMenu> ("QuickPlayMenu", ui);
			m.qpMenu = qp;
			qp.theCanvasGroup = qp.gameObject.AddPart<CanvasGroup> ();
			qp.mother = m;
			qp.teamGenerator = gen;
			qp.team0 = Add<TeamProfile> ("QuickPlayTeam0", qp.transform);
			qp.team1 = Add<TeamProfile> ("QuickPlayTeam1", qp.transform);
			// MakeSlider takes min, max and start. Match length runs 10 to 25 starting at 15, and
			// team size runs 2 to 6 starting at 3, the same three players Build gives the team
			// manager.
			qp.MatchLength = MakeSlider ("MatchLength", qp.transform, 10f, 25f, 15f);
			qp.Team1Skill = MakeSlider ("Team1Skill", qp.transform, 0f, 1f, 0.5f);
			qp.Team2Skill = MakeSlider ("Team2Skill", qp.transform, 0f, 1f, 0.5f);
			qp.TeamSize = MakeSlider ("TeamSize", qp.transform, 2f, 6f, 3f);
			qp.GameSpeed = MakeSlider ("GameSpeed", qp.transform, 0.5f, 2f, 1f);
			qp.BallWeight = MakeSlider ("BallWeight", qp.transform, 0.1f, 1f, 0.4f);
			// Each cycler gets that many empty children named item plus index, Turf0 to Turf9 for
			// the turf. Only turf and time of day have Randomise set.
			qp.turfCycler = MakeCycler ("TurfCycler", qp.transform, "Turf", 10, true);
			qp.weatherCycler = MakeCycler ("WeatherCycler", qp.transform, "Weather", 4, false);
			qp.VFXcycler = MakeCycler ("VFXCycler", qp.transform, "VFX", 5, false);
			qp.BallType = MakeCycler ("BallTypeCycler", qp.transform, "BallType", 7, false);
			qp.TODCycler = MakeCycler ("TODCycler", qp.transform, "TimeOfDay", 3, true);
			// Three colours, one for each of the three time-of-day options.
			qp.TODcolours = new List<Color> { Color.white, new Color (1f, 0.8f, 0.6f), new Color (0.5f, 0.55f, 0.8f) };

			// Tutorial.
			TrainingMenu tmenu = Add<TrainingMenu> ("TrainingMenu", ui);
			tmenu.mother = m;
			tmenu.teamGenerator = gen;
			tmenu.team0 = Add<TeamProfile> ("TrainingTeam0", tmenu.transform);
			tmenu.team1 = Add<TeamProfile> ("TrainingTeam1", tmenu.transform);
			TrainingManager train = Add<TrainingManager> ("TrainingManager", ui);
			m.trainingManager = train;
			tmenu.trainingMgr = train;
			train.mother = m;
			train.kickBar = m.teamManager.kickBar;
			train.tackleBar = m.teamManager.tackleBar;
			train.playerPrefab = m.teamManager.playerPrefab;
			train.textMessage = Add<TextMessage> ("TextMessage", ui);
			train.StandardPopupColour = new Color (0.1f, 0.1f, 0.15f, 0.95f);
			train.bigRingColour = new Color (1f, 0.6f, 0.1f);
			// The big ring the drills use: the pitch's centre circle.
			train.pitchLines = new List<tk2dBaseSprite> { m.pitchManager.LineSprites[1] };
			train.factoidList = new List<EMOpenCloseMotion> ();
			// Ten factoid panels, Factoid0 to Factoid9, each on its own child of the training
			// manager.
			for (int i = 0; i < 10; i++) {
				train.factoidList.Add (Add<EMOpenCloseMotion> ("Factoid" + i, train.transform));
			}
			FadeManager fade = Add<FadeManager> ("FadeManager", ui);
			fade.theCanvasGroup = fade.gameObject.AddPart<CanvasGroup> ();
			// The fade starts clear, at alpha 0.
			fade.theCanvasGroup.alpha = 0f;
			train.fadeManager = fade;

			// Match screens.
			KickOffUI ko = Add<KickOffUI> ("KickOffUI", ui);
			ko.mother = m;
			ko.koCanvas = ko.gameObject.AddPart<CanvasGroup> ();
			ko.countdownColour = new Color (1f, 0.85f, 0.2f);
			m.gameStateMgr.kickOffUI = ko;

			FinalScorecard card = Add<FinalScorecard> ("FinalScorecard", ui);
			card.mother = m;
			card.leftSliders = new List<ResultSlider> ();
			card.rightSliders = new List<ResultSlider> ();
			// Six result sliders a side, the quick play TeamSize slider's maximum.
			for (int i = 0; i < 6; i++) {
				card.leftSliders.Add (Add<ResultSlider> ("LeftResult" + i, card.transform));
				card.rightSliders.Add (Add<ResultSlider> ("RightResult" + i, card.transform));
			}
			card.ourCanvasGroup = card.gameObject.AddPart<CanvasGroup> ();
			card.ourCanvasGroup.alpha = 0f;
			m.gameStateMgr.finalScorecard = card;

			ExtraTimeManager extra = Add<ExtraTimeManager> ("ExtraTimeManager", ui);
			extra.mother = m;
			extra.theTimer = m.theTimer;
			// A template, unlike the other screens; its trigger sphere of radius 3, centred 2 up,
			// sits on Ignore Raycast.
			GameObject icon = Prefab ("ExtraTimeIcon");
			icon.layer = IgnoreRaycastLayer;
			SphereCollider ic = icon.AddPart<SphereCollider> ();
			ic.isTrigger = true;
			ic.radius = 3f;
			ic.center = new Vector3 (0f, 2f, 0f);
			extra.extraTimePrefab = icon.AddPart<ExtraTimeIcon> ();

			// A null parent makes the music manager a top-level object, outside the Canvas.
			MusicManager music = Add<MusicManager> ("MusicManager", null);
			music.globalLevel = 1f;
			music.localLevel = 1f;
			music.inGameTrackNames = new List<string> { "Kickmen Match 1", "Kickmen Match 2", "Kickmen Match 3" };
			music.inGameDBTrackNames = new List<string> { "Deathball Match 1", "Deathball Match 2" };
			m.gameStateMgr.musicManager = music;
			// The title screen's choice of look, left behind with the music that outlives it.
			music.ourTitle = Add<Title> ("Title", null);
			music.ourTitle.ourSkinMode = Game.Skin;
		}

		static Slider MakeSlider (string name, Transform parent, float min, float max, float value) {
			Slider s = Add<Slider> (name, parent);
			// The range is set first: UnityEngine.UI.Slider clamps value to [minValue, maxValue],
			// so setting 15 while the range was still the default 0 to 1 would store 1.
			s.minValue = min;
			s.maxValue = max;
			s.value = value;
			return s;
		}

		static OptionCycler MakeCycler (string name, Transform parent, string item, int count, bool randomise) {
			OptionCycler c = Add<OptionCycler> (name, parent);
			c.Randomise = randomise;
			c.itemsToCycle = new List<GameObject> ();
			for (int i = 0; i < count; i++) {
				c.itemsToCycle.Add (New (item + i, c.transform));
			}
			return c;
		}

		// ---- The generic step: plain parts the scene file would hold ----

		// For every scene script, each empty public field whose type is a plain engine or UI part (text, canvas group,
		// image, particle system, renderer, sprite, trail, effect, a bare GameObject) gets a child object named after
		// the field holding a new such part; empty lists become empty lists, as Unity's serializer makes them.
		static void FillPlainParts () {
			// Only components from the scripts' own assembly, the one holding Mother, have their
			// fields filled. Engine parts such as the colliders and rigidbodies recorded by
			// AddPart are skipped.
			Assembly scripts = typeof (Mother).Assembly;
			// A copy of the record is walked. Parts created in this loop use AddComponent directly
			// and are never recorded, so they are not filled in turn.
			foreach (Component c in added.ToArray ()) {
				if (c.GetType ().Assembly != scripts) {
					continue;
				}
				// Walks from the script's own class up to, but not including, MonoBehaviour.
				// DeclaredOnly makes each inherited field turn up once, at the class that declares
				// it.
				for (Type t = c.GetType (); t != typeof (MonoBehaviour); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
						// A field already holding anything, whether set by a builder step or a
						// field initialiser, is left alone; value-type fields box to non-null and
						// are always skipped.
						if ((object)f.GetValue (c) != null) {
							continue;
						}
						Type ft = f.FieldType;
						if (ft.IsGenericType && ft.GetGenericTypeDefinition () == typeof (List<>)) {
							f.SetValue (c, Activator.CreateInstance (ft));
						} else if (ft == typeof (GameObject)) {
							f.SetValue (c, New (f.Name, c.transform));
						} else if (IsPlainPart (ft)) {
							// The new part, not its child object, goes into the field. Fields of
							// any other type, strings included, stay null.
							f.SetValue (c, New (f.Name, c.transform).AddComponent (ft));
						}
					}
				}
			}
		}

		static bool IsPlainPart (Type t) {
			// Accepts a concrete component from the engine assembly that holds GameObject.
			// Transform and its subclasses are excluded because every GameObject already has one.
			// Colliders and Rigidbody are excluded so that filled fields never put physics on a
			// child.
			return typeof (Component).IsAssignableFrom (t) && t.Assembly == typeof (GameObject).Assembly && !t.IsAbstract
				&& !typeof (Transform).IsAssignableFrom (t) && !typeof (Collider).IsAssignableFrom (t) && t != typeof (Rigidbody);
		}

		// ---- Helpers ----

		static GameObject New (string name, Transform parent = null, Vector3 localPosition = default (Vector3)) {
			// With no parent the object is top-level, and localPosition is its world position; the
			// default is the origin.
			GameObject go = new GameObject (name);
			if (parent != null) {
				go.transform.SetParent (parent, false);
			}
			go.transform.localPosition = localPosition;
			return go;
		}

		// AddComponent, keeping a list of the scene's parts for the generic step.
		static T AddPart<T> (this GameObject go) where T : Component {
			// Parts added through here are the only ones FillPlainParts looks at.
			T c = go.AddComponent<T> ();
			added.Add (c);
			return c;
		}

		static T Add<T> (string name, Transform parent) where T : Component {
			return New (name, parent).AddPart<T> ();
		}

		// Prefabs live under an inactive holder: they never run, and their clones (made without a parent) are active.
		static GameObject Prefab (string name) {
			// The holder is made once per Build and deactivated before any template goes under it.
			if (prefabs == null) {
				prefabs = New ("Prefabs");
				prefabs.SetActive (false);
			}
			return New (name, prefabs.transform);
		}
	}
}
