/*
 * Builds the game world in code and wires the scripts to each other. One controller object carries
 * GameManager, ControlScript and PelleManagerScript2. Around it go the ground, ten buildings, the
 * boulder and effect prefabs, the volcano, the camera, the HUD, Pelle, and the sea, sky and
 * island. Build empties the engine before it creates anything, so every call gives a fresh scene.
 * The worked figures in the tests rest on the numbers set here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene a Unity editor would hold, built in code: the scripts wired to each other, the island, the
/// HUD and the prefabs. Materials and sprites are blank placeholders.
/// </summary>
public class Scene
{
    public GameManager Manager;
    public ControlScript Control;
    public EnvironmentAnimator Environment;
    public ApplyMaterialToAllChildren Island;
    public List<Destroyable> Buildings = new List<Destroyable>();
    public GameObject Hud;

    public static Scene Build()
    {
        // Every new GameObject joins a static scene list. Without this reset, a second Build, as
        // the tests do, would keep running the objects of the first.
        Engine.Restart();
        var scene = new Scene();
        GameObject controller = Make(0, 0, null, "GameController");
        GameManager gm = scene.Manager = controller.AddComponent<GameManager>();
        ControlScript cs = scene.Control = controller.AddComponent<ControlScript>();
        PelleManagerScript2 pelle = controller.AddComponent<PelleManagerScript2>();

        gm.CS = cs;
        // The tests expect a regen of basicSpiritBuildingPower + deaths × SpiritGenRatio: with 40
        // deaths that is 3 + 40 × 0.05 = 5 a second.
        gm.basicSpiritBuildingPower = 3;
        gm.SpiritGenRatio = 0.05f;
        // The tests raise the level at 50 and 200 deaths, and the third goal brings victory
        // instead of a third level.
        gm.level0DeathGoal = 50;
        gm.level1DeathGoal = 200;
        gm.level2DeathGoal = 330;
        gm.BackgroundMaterial = new Material();
        gm.basicParchmentColor = new Color(0.9f, 0.8f, 0.6f);
        gm.cloudMats = new[] { new Material(), new Material(), new Material(), new Material() };

        // The ground, and a row of buildings on each side of the volcano where the eruptions land.
        Make(0, -5, null).AddComponent<BoxCollider2D>().size = new Vector2(100, 10);
        // Centres are 4 apart and boxes 3.6 wide, which leaves gaps of 0.4. The volcano at x 0 has
        // a clear band from −4 to 4.
        foreach (int x in new[] { -22, -18, -14, -10, -6, 6, 10, 14, 18, 22 })
        {
            GameObject house = Make(x, 1.5f, null, "Damagable");
            BoxCollider2D box = house.AddComponent<BoxCollider2D>();
            box.size = new Vector2(3.6f, 3);
            // Each box spans y 0 to 3, standing on the ground. Because it is a trigger, bodies
            // pass through it and get OnTriggerEnter2D on each new entry.
            box.isTrigger = true;
            // The tests expect the Destroyable to swap this renderer's material between Alive,
            // OnFire and Dead, and Print counts burning buildings by it.
            house.AddComponent<MeshRenderer>();
            Destroyable building = house.AddComponent<Destroyable>();
            building.maxHP = 10;
            building.population = 40;
            building.isAlive = true;
            building.Alive = new Material();
            building.OnFire = new Material();
            building.Dead = new Material();
            // Make gives world coordinates, and the effects are parented to the house, so
            // destroying the house removes them with it.
            building.smoke = Make(x, 3, house.transform).AddComponent<ParticleSystem>();
            building.flames = Make(x, 3, house.transform).AddComponent<ParticleSystem>();
            scene.Buildings.Add(building);
        }

        // The boulder and the effects it and the lightning leave.
        GameObject boulder = Make(0, 0, null, "Boulder");
        // A prefab stays out of the running scene, and CopyTree does not copy isPrefab, so only
        // its Instantiate copies run.
        boulder.isPrefab = true;
        BoulderScript boulderScript = boulder.AddComponent<BoulderScript>();
        boulderScript.myRBody = boulder.AddComponent<Rigidbody2D>();
        // Instantiate remaps references to objects inside the copied tree. A copied field holding
        // this object then points at the copy itself.
        boulderScript.boulderPrefabRef = boulder;
        boulderScript.smoke = Make(0, 0, boulder.transform).AddComponent<ParticleSystem>();
        boulderScript.myAudio = Make(0, 0, boulder.transform).AddComponent<AudioSource>();
        boulderScript.smokePuff = Effect(2);

        cs.boulderPrefabRef = boulder;
        cs.lightningBoltEffectPrefab = Effect(0.5f);
        // The comet storm starts from y 40; the test on gold and a virgin expects every comet
        // there.
        cs.volcano = Make(0, 3, null).transform;
        cs.launchPoint = Make(0, 6, null).transform;
        cs.cometStormLaunchPoint = Make(0, 40, null).transform;
        cs.volcanoMRender = cs.volcano.gameObject.AddComponent<MeshRenderer>();
        cs.volcanoStages = new[] { new Material(), new Material(), new Material() };
        cs.volcanoExplosionSFX = cs.volcano.gameObject.AddComponent<AudioSource>();
        // One cost per level. At level 0 the tests expect a launch to take 10 spirit, 15 → 5, and
        // the HUD to show "Cost:10".
        cs.level0ExplosionCost = 10;
        cs.level1ExplosionCost = 20;
        cs.level2ExplosionCost = 30;
        // The tests' worked launch with two flowers and two goats fires 2 + 2 = 4 mirrored pairs.
        // Speed is 10 + 2 × 1 = 12, towards (1 + 2 × 0.5, 2 + 2 × 0.5) = (2, 3), which is
        // atan(3/2) ≈ 56.3°.
        cs.startingLaunchPower = 10;
        cs.startingLaunchAngle = 2;
        cs.startingLaunchWidth = 1;
        cs.startingBoulderNum = 2;
        cs.FlowerPowerMultiplier = 1;
        cs.FlowerHeightMultiplier = 0.5f;
        cs.FlowerWidthMultiplier = 0.5f;
        cs.startingRandomAngleness = 0.1f;
        cs.goatRandomnessMultiplier = 0.1f;
        // The tests expect this to become 4 + 2 × level: 6 at level 1 and 8 at level 2, which
        // matches the eight slot buttons below.
        cs.IngredientFullNum = 4;
        // The tests check the volcano mid-squash at 0.75 s, half of this time, and fire the
        // boulders at its end.
        cs.LaunchTime = 1.5f;
        cs.cameraMoveSpeed = 0.3f;
        cs.mainCam = Make(0, 8, null).AddComponent<Camera>();
        cs.mainCam.transform.eulerAngles = new Vector3(30, 0, 0);
        // One camera point per level, at heights 8, 12 and 16; the tests expect the camera to move
        // to the point of the new level.
        cs.cameraPoints = new[] { Make(0, 8, null).transform, Make(0, 12, null).transform, Make(0, 16, null).transform };
        cs.levelMap = new[] { new Material(), new Material(), new Material() };
        cs.levelMapRenderer = Make(0, 0, null).AddComponent<MeshRenderer>();

        // The HUD; all of it but the title, the start button and the intro screen waits for the start.
        GameObject hud = scene.Hud = Make(0, 0, null);
        // Only the HUD root is listed. Its children drop out of the scene with it, because InScene
        // also checks every parent.
        cs.hideUntilStart = new[] { hud };
        cs.introScreen = Make(0, 0, null);
        cs.title = Make(0, 0, null);
        cs.StartButton = Make(0, 0, null);
        cs.screenCover = Make(0, 0, null).AddComponent<SpriteRenderer>();
        // Starts opaque black. The all-gold test expects its red to reach 1 during the lightning.
        cs.screenCover.color = new Color(0, 0, 0, 1);
        cs.Info = Make(0, 0, hud.transform).AddComponent<Text>();
        cs.DeathCount = Make(0, 0, hud.transform).AddComponent<Text>();
        cs.sacrificeBar = Make(0, 0, hud.transform).AddComponent<Image>();
        // Eight slot buttons, the most any level fills. Each button's image is on its own object.
        cs.itemImages = Enumerable.Range(0, 8).Select(i => Button(hud)).ToArray();
        cs.launchButton = Button(hud);
        cs.VirginButton = Button(hud);
        cs.GoldButton = Button(hud);
        // The sprites are blank but distinct objects, told apart only by reference. Print reads
        // index 0 as an empty slot and 1 to 4 as flower, goat, virgin and gold.
        cs.ingredientsImages = Enumerable.Range(0, 5).Select(i => new Sprite()).ToArray();
        cs.launchButtonImages = Enumerable.Range(0, 3).Select(i => new Sprite()).ToArray();

        cs.Pelle = pelle;
        pelle.CS = cs;
        // The tests expect about 20 characters a second. After 0.5 s they accept 9 or 10 typed
        // characters of the first line.
        pelle.wordSpeed = 20;
        // Pelle starts at x 12, walks to x 8 to talk, and the tests expect him at x 30 once the
        // intro ends.
        pelle.Pelle = Make(12, 6, null);
        pelle.talkingPosition = Make(8, 6, null).transform;
        pelle.outOfTheWay = Make(30, 6, null).transform;
        pelle.DialogueBox = Make(0, 0, null);
        pelle.dialogue = Make(0, 0, pelle.DialogueBox.transform).AddComponent<Text>();
        pelle.speech0 = new[] { "Pelle: I am Pelle, god of this volcano.", "Pelle: Fill the slots and erupt!" };
        pelle.speech1 = new[] { "Pelle: Level 1. Virgins, and six slots." };
        pelle.speech2 = new[] { "Pelle: Level 2. Gold, and eight slots." };
        pelle.speech3 = new[] { "Pelle: Victory!" };

        // The sea, the sky and the island.
        EnvironmentAnimator environment = scene.Environment = Make(0, 0, null).AddComponent<EnvironmentAnimator>();
        // The test on the sea expects wave i at y −1 + sin(t + 0.2·i) / π × 0.4.
        environment.waveParts = new[] { Make(-10, -1, null).transform, Make(0, -1, null).transform, Make(10, -1, null).transform };
        environment.cloudSpawnPoints = new[] { Make(-25, 25, null).transform, Make(-25, 20, null).transform, Make(-25, 24, null).transform, Make(-25, 28, null).transform };
        // One cloud prefab for each of the GameManager's cloud materials, so four in all.
        environment.clouds = gm.cloudMats.Select(Cloud).ToArray();
        environment.TimeBetweenCloudSpawns = 4;
        // The island root has its own renderer and two child renderers, so the test expects three
        // renderers, all holding materialToApply.
        scene.Island = Make(0, 0, null).AddComponent<ApplyMaterialToAllChildren>();
        scene.Island.materialToApply = new Material();
        scene.Island.gameObject.AddComponent<MeshRenderer>();
        Make(-3, 0, scene.Island.transform).AddComponent<MeshRenderer>();
        Make(3, 0, scene.Island.transform).AddComponent<MeshRenderer>();
        return scene;
    }

    /// <summary>
    /// The position is set before parenting, and SetParent keeps the world position, so x and y are
    /// always world coordinates.
    /// </summary>
    private static GameObject Make(float x, float y, Transform parent, string tag = "Untagged")
    {
        var obj = new GameObject { tag = tag };
        obj.transform.position = new Vector3(x, y, 0);
        obj.transform.SetParent(parent);
        return obj;
    }

    private static Button Button(GameObject hud)
    {
        GameObject obj = Make(0, 0, hud.transform);
        Button button = obj.AddComponent<Button>();
        button.image = obj.AddComponent<Image>();
        return button;
    }

    /// <summary>
    /// A particle prefab whose KillMeAfter100Seconds gets timeTilDeath set to the given seconds.
    /// </summary>
    private static GameObject Effect(float seconds)
    {
        GameObject effect = Make(0, 0, null);
        effect.isPrefab = true;
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<KillMeAfter100Seconds>().timeTilDeath = seconds;
        return effect;
    }

    private static GameObject Cloud(Material material)
    {
        GameObject cloud = Make(0, 0, null, "Cloud");
        cloud.isPrefab = true;
        cloud.AddComponent<MeshRenderer>().material = material;
        // Zero gravity keeps the cloud level in StepPhysics. Because it has a Rigidbody2D, it is
        // never counted as a static box.
        cloud.AddComponent<Rigidbody2D>().gravityScale = 0;
        cloud.AddComponent<DriftAcrossScreen>().Speed = 2;
        cloud.AddComponent<KillMeAfter100Seconds>();
        return cloud;
    }
}
