// The host's part: builds in code the scene that the Unity editor would hold, then loads it.
// All game behaviour comes from the scripts in src/ through the engine stand-in.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Keeps the built objects that Program drives with commands and reads back in Status.
/// </summary>
public class Scene
{
    /// <summary>
    /// Walls use layer 8, so the spawn points' wallsLayerMask is 1 &lt;&lt; 8 = 256. The zombie
    /// claw's layerMask clears bit 9, so its shots skip zombies.
    /// </summary>
    public const int WallsLayer = 8, ZombiesLayer = 9;

    public GameMenu menu;
    public Player player;
    public FirstPersonController controller;
    public FirstPesonAnimator weapons;
    public Animator gunAnimator, hudAnimator, zoomAnimator, cameraAnimator;
    public Camera camera;
    public Renderer hands;
    public Material skin;
    public GameObject hud, weaponPanel;
    public Text health, ammo;
    public PoolGameObject zombies, bullets, flashShot, flashHit, bloodHit;
    public Transform zombiesRoot;
    public SpawnPointZombee spawnPoints;
    Collider floor;
    public Item medkit, ammoBox;

    /// <summary>
    /// Reset comes first so objects from an earlier build are gone. BuildWorld runs before
    /// BuildPlayer because weapons use hud, weaponPanel, ammo and the effect pools made there.
    /// BuildZombies comes last because it needs floor and player. Load runs after everything is
    /// wired, so Awake and OnEnable see complete references.
    /// </summary>
    public static Scene Build()
    {
        Engine.Reset();
        var s = new Scene();
        s.BuildWorld();
        s.BuildPlayer();
        s.BuildZombies();
        Engine.Load();
        return s;
    }

    /// <summary>
    /// The parent is set before localPosition, so position is relative to the parent, or to the
    /// world when parent is null.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    static Collider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default)
    {
        var c = go.AddComponent<Collider>();
        c.size = size;
        c.isTrigger = trigger;
        c.center = center;
        return c;
    }

    // A prefab is kept as an inactive object; the pool's copies are switched on when used.
    static PoolGameObject Pool(string name, GameObject prefab)
    {
        // Copies made from this prefab are parented under the pool's own object through
        // parentSystem.
        prefab.SetActive(false);
        var pool = Make(name).AddComponent<PoolGameObject>();
        pool.goPrefab = prefab;
        pool.parentSystem = pool.transform;
        return pool;
    }

    static GameObject Effect(string name, float closeTime, bool withChild)
    {
        var go = Make(name);
        // The TimeManager receives closeTime, the lifetime value that each effect copy carries:
        // 0.05 for the shot flash and 0.1 for the hit flash and blood.
        go.AddComponent<TimeManager>().closeTime = closeTime;
        if (withChild)
            Make(name + "Particles", go.transform);
        return go;
    }

    /// <summary>
    /// A size-1 trigger box, so the engine sends OnTriggerEnter when the player's collider starts
    /// to overlap it. The item spins at (0, 2, 0) through Rotation.
    /// </summary>
    Item MakeItem(string name, Vector3 position, int idAmmo)
    {
        var go = Make(name, null, position);
        Box(go, Vector3.one, true);
        go.AddComponent<Renderer>();
        go.AddComponent<Rotation>().speedRotation = new Vector3(0, 2, 0);
        var item = go.AddComponent<Item>();
        item.idAmmo = idAmmo;
        return item;
    }

    void BuildWorld()
    {
        // An 80 by 1 by 80 box centred at y -0.5, so its top face lies at y 0.
        floor = Box(Make("Floor"), new Vector3(80, 1, 80), false, new Vector3(0, -0.5f, 0));
        // The walls are 3 tall and centred at y 1.5, so they stand from 0 to 3. They sit 20 units
        // north and west on the walls layer.
        Box(Make("WallNorth", null, new Vector3(0, 1.5f, 20), WallsLayer), new Vector3(20, 3, 1));
        Box(Make("WallWest", null, new Vector3(-20, 1.5f, 0), WallsLayer), new Vector3(1, 3, 20));
        medkit = MakeItem("Medkit", new Vector3(5, 1, 5), 0);
        ammoBox = MakeItem("AmmoBox", new Vector3(-5, 1, 5), 1);

        flashShot = Pool("FlashShot", Effect("FlashShotEffect", 0.05f, false));
        flashHit = Pool("FlashHit", Effect("FlashHitEffect", 0.1f, false));
        bloodHit = Pool("BloodHit", Effect("BloodEffect", 0.1f, true));
        var bullet = Make("Bullet");
        // AmmoFly goes on the child because it deactivates its parent when it arrives, and the
        // parent is the pooled object.
        Make("Fly", bullet.transform).AddComponent<AmmoFly>().speed = 100;
        bullets = Pool("Bullets", bullet);

        var canvas = Make("Canvas");
        hud = Make("Crosshair", canvas.transform);
        hudAnimator = hud.AddComponent<Animator>();
        health = Make("Health", canvas.transform).AddComponent<Text>();
        ammo = Make("Ammo", canvas.transform).AddComponent<Text>();
        weaponPanel = Make("WeaponPanel", canvas.transform);
        menu = Make("GameMenu").AddComponent<GameMenu>();
        menu.endPanel = Make("EndPanel", canvas.transform);
        menu.txtEnd = Make("Message", menu.endPanel.transform).AddComponent<Text>();
        // The end panel starts inactive, so Status shows no end message until something activates
        // it, such as GameMenu.OnEnd.
        menu.endPanel.SetActive(false);
    }

    AmmoShot Shot(GameObject go, int damage, int damageHead, float maxDistance, bool isKnife)
    {
        var shot = go.AddComponent<AmmoShot>();
        // An empty sound list, so there is nothing to play for these shots.
        shot.soundData = new AmmoShot.SoundData[0];
        shot.damage = damage;
        shot.damageHead = damageHead;
        shot.maxDistanceShot = maxDistance;
        shot.isKnife = isKnife;
        shot.flashHit = flashHit;
        shot.bloodHit = bloodHit;
        // Only guns get the bullet pool and the muzzle flash; knife-type shots have neither.
        if (!isKnife)
        {
            shot.bullet = bullets;
            shot.isUseFlashShotEffect = true;
            shot.flashShot = flashShot;
        }
        return shot;
    }

    Weapon MakeWeapon(string name, int index, AmmoShot shot, GameObject model)
    {
        // layerMask ~0 includes every layer. spawnAmmoPoint is a "Muzzle" child 0.3 ahead of the
        // model. Each weapon gets its own controller named after it.
        return new Weapon
        {
            name = name, indexWeapon = index, layerMask = ~0, mainCamera = camera,
            gui_gun = Make(name + "Icon", weaponPanel.transform), meshRenderer_gun = new[] { model },
            ammoShot = shot, textAmmoCount = ammo, spawnAmmoPoint = Make("Muzzle", model.transform, new Vector3(0, 0, 0.3f)).transform,
            runtimeAnimatorController = new RuntimeAnimatorController { name = name },
            accuracy = 0.002f, accuracyRunnig = 0.1f, hudAccuracy = 2, hudRunningAccuracy = 3,
            reachTime = 0.5f, removeTime = 0.5f, timeReload = 1,
        };
    }

    void BuildPlayer()
    {
        // The player starts at y 1, half its collider height of 2 above the floor top at 0.
        var root = Make("Player", null, new Vector3(0, 1, 0));
        // AICharacterControl finds its target through FindWithTag("Player"), so zombies chase this
        // object.
        root.tag = "Player";
        var collider = root.AddComponent<CharacterController>();
        collider.size = new Vector3(1, 2, 1);
        controller = root.AddComponent<FirstPersonController>();

        // The rig sits 0.5 above the root, so the camera starts at y 1.5 and turns with TouchLook.
        var rig = Make("CameraRig", root.transform, new Vector3(0, 0.5f, 0));
        cameraAnimator = rig.AddComponent<Animator>();
        var cameraObject = Make("MainCamera", rig.transform);
        camera = cameraObject.AddComponent<Camera>();
        zoomAnimator = cameraObject.AddComponent<Animator>();
        var look = cameraObject.AddComponent<TouchLook>();
        look.trCamera = cameraObject.transform;
        look.trPerson = root.transform;

        // The weapon holder is a child of the camera, so weapon models follow the view.
        var holder = Make("Weapons", cameraObject.transform);
        gunAnimator = holder.AddComponent<Animator>();
        holder.AddComponent<AudioSource>();
        weapons = holder.AddComponent<FirstPesonAnimator>();

        var knifeModel = Make("KnifeModel", holder.transform, new Vector3(0.2f, -0.2f, 0.5f));
        var pistolModel = Make("PistolModel", holder.transform, new Vector3(0.2f, -0.2f, 0.5f));
        var rifleModel = Make("RifleModel", holder.transform, new Vector3(0.2f, -0.2f, 0.5f));
        // Knife: 50 damage, 100 to the head, reach 2, infinite ammo, one strike every 0.5 s.
        var knife = MakeWeapon("Knife", 0, Shot(knifeModel, 50, 100, 2, true), knifeModel);
        knife.isInfinityAmmo = true;
        knife.timeSingleShotGun = 0.5f;
        // Pistol: 20 damage, 40 to the head, range 500, 40 rounds in reserve.
        var pistol = MakeWeapon("Pistol", 1, Shot(pistolModel, 20, 40, 500, false), pistolModel);
        pistol.timeSingleShotGun = 0.3f;
        pistol.allAmmo = 40;
        var rifle = MakeWeapon("Rifle", 2, Shot(rifleModel, 35, 100, 500, false), rifleModel);
        // The scope overlay hangs under the canvas, the crosshair's parent, and starts hidden.
        rifle.aimOpticalPricel = Make("Scope", hud.transform.parent);
        rifle.aimOpticalPricel.SetActive(false);
        rifle.whileShote = 3;
        rifle.timeSingleShotGun = 0.1f;
        // Rifle: starts with a full magazine of 30, 90 in reserve, a cap of 120, a 2-second reload
        // and one shot every 0.1 s.
        rifle.ammo = rifle.maxAmmoInMagazine = 30;
        rifle.allAmmo = 90;
        rifle.maxAmmo = 120;
        rifle.timeReload = 2;

        weapons.animator = gunAnimator;
        weapons.hudAnimator = hudAnimator;
        weapons.zoomCamera = zoomAnimator;
        weapons.mainCamera = camera;
        weapons.guiHud = hud;
        weapons.characterController = collider;
        weapons.trMainCamera = cameraObject.transform;
        // Array order matches indexWeapon 0, 1, 2: knife, pistol, rifle.
        weapons.weapons = new[] { knife, pistol, rifle };
        weapons.firstPersonController = controller;
        weapons.weaponPanel = weaponPanel;

        hands = Make("Hands", holder.transform, new Vector3(0, -0.3f, 0.4f)).AddComponent<Renderer>();
        skin = new Material { name = "Skin", color = new Color(1, 0.8f, 0.7f) };
        // The same skin material is the hands' material and the blinking data's originalMaterials.
        hands.sharedMaterials = new[] { skin };
        var blinking = root.AddComponent<Blinking>();
        // Blinking starts disabled.
        blinking.enabled = false;
        // The curve dips from 1 to 0.2 at 0.5 and returns to 1 at time 1.
        blinking.blinkAnimationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.2f), new Keyframe(1, 1));
        blinking.blinkingData = new[]
        {
            new Blinking.BlinkingData
            {
                originalMaterials = new[] { skin }, blinkingMaterials = new[] { new Material { name = "Blink" } },
                renderer = hands, bufferColor = new Color(1, 1, 1),
            },
        };

        player = root.AddComponent<Player>();
        player.blinking = blinking;
        player.txtHealth = health;
        player.firstPesonAnimator = weapons;
        player.animatorCamera = cameraAnimator;
        player.dieRuntimeAnimatorController = new RuntimeAnimatorController { name = "CameraDie" };
        // The camera animator starts with the same controller stored as
        // noDieRuntimeAnimatorController.
        player.noDieRuntimeAnimatorController = cameraAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Camera" };
        // The player gets an empty damage trigger list.
        player.damageTriggers = new GameObject[0];
    }

    void BuildZombies()
    {
        var bot = Make("Zombie", null, default, ZombiesLayer);
        bot.tag = "Bot";
        // A 1.6-tall box centred at 0.8 puts the zombie's feet at y 0. With the Rigidbody,
        // touching a solid collider raises OnCollisionEnter rather than passing through silently.
        Box(bot, new Vector3(0.8f, 1.6f, 0.8f), false, new Vector3(0, 0.8f, 0));
        bot.AddComponent<Rigidbody>();
        var animator = bot.AddComponent<Animator>();
        bot.AddComponent<AudioSource>();
        // Agents halt 1 unit short of the player, inside the 1.5 attack distance set below.
        bot.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        bot.AddComponent<AICharacterControl>();

        var head = Make("Head", bot.transform, new Vector3(0, 1.75f, 0), ZombiesLayer);
        // The head is a separate box tagged "Head" at y 1.75, above the 1.6-high body box.
        head.tag = "Head";
        Box(head, new Vector3(0.3f, 0.3f, 0.3f));
        var hips = Make("Hips", bot.transform, new Vector3(0, 0.9f, 0), ZombiesLayer);
        foreach (float x in new[] { -0.2f, 0.2f })
        {
            var leg = Make("Leg", hips.transform, new Vector3(x, -0.5f, 0), ZombiesLayer);
            // Leg colliders start disabled, so the engine's contact pass ignores them, and the
            // legs' bodies are kinematic. RigdollState gets the hips as its root.
            Box(leg, new Vector3(0.2f, 0.8f, 0.2f)).enabled = false;
            leg.AddComponent<Rigidbody>().isKinematic = true;
        }
        var rigdoll = bot.AddComponent<RigdollState>();
        rigdoll.rootTransform = hips.transform;
        var hand = Make("Hand", bot.transform, new Vector3(0, 1.2f, 0.8f), ZombiesLayer);
        // A trigger tagged "Damage" reaching 0.8 in front of the zombie. It is listed in
        // damageTriggers below.
        hand.tag = "Damage";
        Box(hand, new Vector3(0.6f, 0.3f, 0.6f), true);

        var claw = Make("Claw", bot.transform, new Vector3(0, 1.2f, 0.3f), ZombiesLayer);
        var botAnimator = bot.AddComponent<BotAnimator>();
        botAnimator.animator = animator;
        botAnimator.rigdollState = rigdoll;
        botAnimator.timeRandomShooting = 2;
        botAnimator.weapons = new[]
        {
            new Weapon
            {
                // Claw: 10 damage to body or head, reach 1.5, knife-type so no bullets. Its mask
                // leaves out layer 9, so one zombie cannot hit another.
                name = "Claw", isInfinityAmmo = true, layerMask = ~(1 << ZombiesLayer), ammoShot = Shot(claw, 10, 10, 1.5f, true),
                spawnAmmoPoint = claw.transform, gui_gun = claw, meshRenderer_gun = new GameObject[0],
                timeSingleShotGun = 0.5f, accuracy = 0.01f, accuracyRunnig = 0.01f,
            },
        };
        var timeManager = bot.AddComponent<TimeManager>();
        // A disabled TimeManager set to Destroy after 3.
        timeManager.typeBehavior = TimeManager.TypeBehavior.Destroy;
        timeManager.closeTime = 3;
        timeManager.enabled = false;

        var zombie = bot.AddComponent<Bot>();
        zombie.health = zombie.maxHealth = 100;
        zombie.rigdollState = rigdoll;
        zombie.damageTriggers = new[] { hand };
        zombie.distanceAttack = 1.5f;
        zombie.predDmageTime = 0.5f;
        // The configured zombie is kept inactive as the generator's prefab.
        bot.SetActive(false);

        var points = Make("SpawnPoints");
        spawnPoints = points.AddComponent<SpawnPointZombee>();
        spawnPoints.hitCollision = true;
        spawnPoints.wallsLayerMask = 1 << WallsLayer;
        spawnPoints.floor = floor;
        // The three spawn points stand 25 units out, beyond the walls at 20.
        Make("North", points.transform, new Vector3(0, 0, 25));
        Make("West", points.transform, new Vector3(-25, 0, 0));
        Make("East", points.transform, new Vector3(25, 0, 0));

        zombies = Make("ZombieGenerator").AddComponent<PoolGameObject>();
        zombies.createGenerator = true;
        zombies.goPrefab = bot;
        // Spawned zombies go under "Zombies", the object whose children Status counts.
        zombies.parentSystem = zombiesRoot = Make("Zombies").transform;
        zombies.useArraySpawnerPositions = true;
        zombies.arraySpawnerPositions = spawnPoints;
        zombies.personTransform = player.transform;
        // Generator settings are time 4 and maxGos 3.
        zombies.time = 4;
        zombies.maxGos = 3;
    }

    public string Status()
    {
        int active = 0;
        // Counts only active children, so pooled zombies that are switched off are not counted;
        // with three copies and one inactive it reports 2.
        for (int i = 0; i < zombiesRoot.childCount; i++)
            if (zombiesRoot.GetChild(i).gameObject.activeSelf)
                active++;
        string status = $"health {health.text} | ammo {ammo.text} | weapon {weapons.GetCurrentWeapon().name} | aim {(controller.isAim ? "on" : "off")} | zombies {active}";
        // The end message is appended only while the end panel is active.
        return menu.endPanel.activeSelf ? status + " | " + menu.txtEnd.text : status;
    }
}
