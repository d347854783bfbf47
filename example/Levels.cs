/*
 * Sets up layer names, layer collisions and the two levels, then loads level 0 and runs one frame.
 * Boot registers BuildLevel0 and BuildLevel1 as level builders, and Engine.Load calls one of them
 * when a level loads. Each builder calls BuildCommon for the shared camera, user interface and
 * player units, then places its own terrain, enemies and flags. Awake is held back while a builder
 * runs and is sent afterwards. The small helpers below create each object and rely on Boot having
 * named the layers first.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// The project's physics settings and its two scenes, built in code as the engine would load them.
/// </summary>
public static class Levels
{
	/// <summary>
	/// The array index is the layer number, so Default is layer 0 and Ignore All is layer 9.
	/// </summary>
	static readonly string[] layers = { "Default", "UI", "Terrain", "Player", "Fairy", "Enemy", "EnemyToFairy", "PlayerProjectile", "EnemyProjectile", "Ignore All" };
	
	// Each pair of layers that collides; all others ignore each other.
	static readonly string[,] collisions =
	{
		{ "Default", "Player" },
		{ "Terrain", "Player" },
		{ "Terrain", "Fairy" },
		{ "Terrain", "Enemy" },
		{ "Terrain", "PlayerProjectile" },
		{ "Terrain", "EnemyProjectile" },
		{ "Player", "Enemy" },
		{ "Player", "EnemyProjectile" },
		{ "Fairy", "EnemyToFairy" },
		{ "Enemy", "PlayerProjectile" },
		{ "Enemy", "EnemyProjectile" }
	};
	
	/// <summary>
	/// Sets the project up and loads level 0, as a start of the game does.
	/// </summary>
	public static void Boot()
	{
		// Makes float.Parse in Program.Run and number printing in Program.Show use a dot as the
		// decimal separator on any machine locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Each layer gets its name, and then every pair of layers is set to ignore each other.
		for (int i = 0; i < layers.Length; i++)
		{
			Engine.NameLayer(i, layers[i]);
			for (int j = 0; j < layers.Length; j++)
				Physics.IgnoreLayerCollision(i, j);
		}
		// The listed pairs are re-enabled after the blanket ignore, since the reverse order would
		// overwrite them. NameToLayer depends on the names set above.
		for (int i = 0; i < collisions.GetLength(0); i++)
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer(collisions[i, 0]), LayerMask.NameToLayer(collisions[i, 1]), false);
		
		// Level indexes follow registration order, so BuildLevel0 is level 0.
		Engine.AddLevel(BuildLevel0);
		Engine.AddLevel(BuildLevel1);
		// LoadLevel only marks the level as pending. This frame finds an empty scene, and the load
		// and Awake calls happen at its end, so Start first runs on the next frame.
		Application.LoadLevel(0);
		Engine.Frame();
	}
	
	/// <summary>
	/// The only level that sets these can flags. Level 1 leaves them at the Level class's defaults.
	/// </summary>
	static void BuildLevel0()
	{
		Level level = BuildCommon(new Color(0.6f, 0.6f, 0.7f, 1f));
		level.canBouncy = true;
		level.canGlow = true;
		level.canExterminate = true;
		level.canShield = true;
		level.canComet = true;
		level.canPlayerAttack = true;
		level.canPlayerGrab = true;
		
		// With the box centred on the position, as in Unity, the floor spans x from -1 to 20 and
		// its top is at y 0.
		Solid("Floor", new Vector3(9.5f, -0.5f, 0f), new Vector3(21f, 1f, 1f), "Terrain", false);
		Solid("Wall", new Vector3(5.75f, 1f, 0f), new Vector3(0.5f, 2f, 1f), "Terrain", false);
		// In the collision table, EnemyToFairy pairs only with Fairy, so this field concerns the
		// fairy alone.
		Solid("Electric field", new Vector3(2.55f, 2.3f, 0f), new Vector3(0.1f, 2.6f, 1f), "EnemyToFairy", false);
		// These triggers are on Default, which pairs only with Player, so Engine.Triggers reports
		// them only against the mechanic.
		Solid("Poison", new Vector3(-0.45f, 0.1f, 0f), new Vector3(0.9f, 0.2f, 1f), "Default", true).AddComponent<Poison>();
		Solid("Goal", new Vector3(4.25f, 0.5f, 0f), new Vector3(0.5f, 1f, 1f), "Default", true).AddComponent<LevelGoal>();
		
		Mob("Flying mob", new Vector3(14f, 3f, 0f), true);
		Mob("Walking mob", new Vector3(8f, 0.2f, 0f), false);
		
		TurretEnemy turret = Unit<TurretEnemy>("Turret", new Vector3(10f, 0.25f, 0f), "Enemy", new Vector3(0.5f, 0.5f, 1f), true);
		// Shot returns a prefab that stays out of the scene. Its EnemyProjectile layer pairs with
		// Terrain, Player and Enemy.
		turret.prefabNormalProjectile = Shot("Enemy shot", "EnemyProjectile", 2f, 4f);
		turret.prefabNormalProjectile.hitsPlayer = true;
		turret.prefabNormalProjectile.angularVelocity = 10f;
		turret.prefabNormalProjectile.rotateWithDirection = true;
		// The shot's root has no tk2dSprite, and children come after their parents in this list,
		// so element 0 is the child sprite made by Shot.
		turret.prefabNormalProjectile.GetComponentsInChildren<tk2dSprite>()[0].gameObject.AddComponent<RotateWithProjectileVelocity>();
		turret.shotOffset = new Vector3(-0.4f, 0f, 0f);
		turret.shotDirection = new Vector3(-1f, 0f, 0f);
		turret.shotVelocity = 1.5f;
		turret.timeBetweenAttacks = 2f;
		turret.initialWaitTimeBeforeAttack = 1f;
		
		GameObject sign = Make("Sign", new Vector3(3f, 2f, 0f), null);
		sign.AddComponent<RenderAtStart>();
		// The sign text's renderer starts disabled, so Program.Show does not list it.
		Text(Make("Sign text", Vector3.zero, sign.transform), "Reach the goal!").enabled = false;
	}
	
	static void BuildLevel1()
	{
		Level level = BuildCommon(new Color(0.4f, 0.5f, 0.4f, 1f));
		level.skipPlanMode = true;
		
		Solid("Floor", new Vector3(4f, -0.5f, 0f), new Vector3(10f, 1f, 1f), "Terrain", false);
		Solid("Goal", new Vector3(2.5f, 0.5f, 0f), new Vector3(0.5f, 1f, 1f), "Default", true).AddComponent<LevelGoal>();
	}
	
	/// <summary>
	/// What every level holds: the camera with the buttons, error text and transition panel, the Level
	/// with its markers, the fairy and the mechanic.
	/// </summary>
	static Level BuildCommon(Color ambientLight)
	{
		// The camera is a child of the shaker, so its world position is the shaker's position plus
		// its own.
		GameObject shaker = Make("Shaker", Vector3.zero, null);
		shaker.AddComponent<Shaker>();
		GameObject cameraObject = Make("Camera", Vector3.zero, shaker.transform);
		cameraObject.AddComponent<MFCamera>();
		tk2dCamera camera = cameraObject.AddComponent<tk2dCamera>();
		camera.nativeResolutionWidth = 1280;
		camera.nativeResolutionHeight = 720;
		cameraObject.AddComponent<Camera>();
		
		Level level = Make("Level", Vector3.zero, null).AddComponent<Level>();
		level.ambientLight = ambientLight;
		level.waitButton = Button("Wait", 0, cameraObject);
		level.undoButton = Button("Undo", 1, cameraObject);
		level.form1Button = Button("Basic", 2, cameraObject);
		level.form2Button = Button("Bouncy", 3, cameraObject);
		level.form3Button = Button("Glow", 4, cameraObject);
		level.form4Button = Button("Exterminate", 5, cameraObject);
		level.form5Button = Button("Shield", 6, cameraObject);
		level.form6Button = Button("Comet", 7, cameraObject);
		level.startButton = Button("Start", 8, cameraObject);
		level.previewButton = Button("Preview", 9, cameraObject);
		level.planButton = Button("Plan", 10, cameraObject);
		level.restartButton = Button("Restart", 11, cameraObject);
		
		GameObject errorText = Make("ErrorText", new Vector3(3.2f, 2.8f, 0f), cameraObject.transform);
		errorText.AddComponent<ErrorText>();
		// The error text starts empty, and Program.Show skips empty texts.
		Text(errorText, string.Empty);
		// Program.Show prints this local position, relative to the camera.
		Make("Transition", new Vector3(26f, 11.5f, 0f), cameraObject.transform).AddComponent<LevelTransitionExit>();
		
		GameObject planningMarker = Make("Planning marker", new Vector3(1.5f, 1.2f, 0f), level.transform);
		level.planningMarker = planningMarker.AddComponent<PlanningMarker>();
		Text(planningMarker, "Planning");
		// Marker makes prefabs, so these markers are never in the scene or woken.
		level.moveDiagramMarker = Marker<DiagramMarker>("Move marker", "Move");
		level.waitDiagramMarker = Marker<DiagramMarker>("Wait marker", "Wait");
		level.transformDiagramMarker = Marker<DiagramMarker>("Transform marker", "Transform");
		level.movePathDiagramMarker = Marker<PathDiagramMarker>("Path marker", "x");
		// Engine.Instantiate remaps only references to objects inside the copied tree. A copy of
		// the path marker therefore still points at this prefab.
		level.movePathDiagramMarker.subPathMarker = Marker<SubPathDiagramMarker>("Sub-path marker", ">");
		
		PlayerFairy fairy = Unit<PlayerFairy>("Fairy", new Vector3(1.5f, 1.2f, 0f), "Fairy", new Vector3(0.3f, 0.3f, 1f), false);
		fairy.prefabNormalProjectile = Shot("Fairy shot", "PlayerProjectile", 1f, 1f);
		fairy.prefabNormalProjectile.hitsEnemies = true;
		Particles(fairy);
		
		PlayerMechanic mechanic = Unit<PlayerMechanic>("Mechanic", new Vector3(1f, 0.4f, 0f), "Player", new Vector3(0.5f, 0.8f, 1f), false);
		// Program.Show reads this animator's CurrentClip.
		mechanic.gameObject.AddComponent<tk2dSpriteAnimator>();
		mechanic.prefabNormalProjectile = Shot("Mechanic shot", "PlayerProjectile", 1f, 1f);
		mechanic.prefabNormalProjectile.hitsEnemies = true;
		Particles(mechanic);
		return level;
	}
	
	/// <summary>
	/// The parent is set before localPosition because setting the parent keeps the world position.
	/// The other order would turn a localPosition of (1, 0) under a parent at (3, 0) into (-2, 0).
	/// </summary>
	static GameObject Make(string name, Vector3 localPosition, Transform parent)
	{
		GameObject made = new GameObject(name);
		made.transform.parent = parent;
		made.transform.localPosition = localPosition;
		return made;
	}
	
	static GameObject Solid(string name, Vector3 position, Vector3 size, string layer, bool trigger)
	{
		GameObject solid = Make(name, position, null);
		// The layer name must already be set by Boot. Every builder runs from Engine.Load, which
		// only happens after Boot.
		solid.layer = LayerMask.NameToLayer(layer);
		BoxCollider box = solid.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return solid;
	}
	
	/// <summary>
	/// The new() constraint is needed by AddComponent. T is added last, after the controller and
	/// sprite it may look up.
	/// </summary>
	static T Unit<T>(string name, Vector3 position, string layer, Vector3 size, bool trigger) where T : Unit, new()
	{
		GameObject unit = Make(name, position, null);
		unit.layer = LayerMask.NameToLayer(layer);
		CharacterController controller = unit.AddComponent<CharacterController>();
		controller.size = size;
		controller.isTrigger = trigger;
		unit.AddComponent<tk2dSprite>();
		return unit.AddComponent<T>();
	}
	
	static void Mob(string name, Vector3 position, bool canFly)
	{
		Unit<MobEnemy>(name, position, "Enemy", new Vector3(0.4f, 0.4f, 1f), true).canFly = canFly;
	}
	
	static void Particles(Unit unit)
	{
		GameObject attacking = Make("Attacking particles", Vector3.zero, unit.transform);
		attacking.AddComponent<AttackingParticles>();
		attacking.AddComponent<ParticleSystem>().enableEmission = false;
		GameObject charging = Make("Charging particles", Vector3.zero, unit.transform);
		charging.AddComponent<ChargingParticles>();
		charging.AddComponent<ParticleSystem>().enableEmission = false;
	}
	
	/// <summary>
	/// The root is marked as a prefab before the sprite child is added. InScene walks up the
	/// parents, so the child is also kept out of the scene and gets no Awake.
	/// </summary>
	static Projectile Shot(string name, string layer, float shotVelocity, float lifeTime)
	{
		GameObject shot = Engine.Prefab(Make(name, Vector3.zero, null));
		shot.layer = LayerMask.NameToLayer(layer);
		BoxCollider box = shot.AddComponent<BoxCollider>();
		box.size = new Vector3(0.1f, 0.1f, 1f);
		box.isTrigger = true;
		Make(name + " sprite", Vector3.zero, shot.transform).AddComponent<tk2dSprite>();
		Projectile projectile = shot.AddComponent<Projectile>();
		projectile.shotVelocity = shotVelocity;
		projectile.lifeTime = lifeTime;
		return projectile;
	}
	
	static PlanningButton Button(string name, int index, GameObject cameraObject)
	{
		// Buttons are spaced 0.5 apart from x 0.25, so index 11 sits at 5.75 and all sit at y 3.4,
		// relative to the camera. With ScreenToWorldPoint at 100 pixels a unit, index 3 at (1.75,
		// 3.4) lies at screen pixel (175, 340).
		GameObject button = Make(name, new Vector3(0.25f + 0.5f * index, 3.4f, 0f), cameraObject.transform);
		button.layer = LayerMask.NameToLayer("UI");
		button.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 1f);
		button.AddComponent<Renderer>();
		return button.AddComponent<PlanningButton>();
	}
	
	static T Marker<T>(string name, string text) where T : DiagramMarker, new()
	{
		GameObject marker = Engine.Prefab(Make(name, Vector3.zero, null));
		Text(marker, text);
		return marker.AddComponent<T>();
	}
	
	/// <summary>
	/// Returns the Renderer added after the text mesh, which callers use to hide the text.
	/// </summary>
	static Renderer Text(GameObject owner, string text)
	{
		owner.AddComponent<tk2dTextMesh>().text = text;
		return owner.AddComponent<Renderer>();
	}
}
