/*
 * Drives the volcano sacrifice game. The player fills a list of ingredient codes through UI
 * buttons and pays spirit from the shared GameManager; after a timed charge animation the volcano
 * fires boulders whose number, direction and splitting depend on the ingredients and the current
 * level. Each frame Update raises the level when GameManager's death count reaches its goal, moves
 * the camera, and refreshes the slot images, spirit bar and text. Only while a launch is pending
 * does it go on to run the charge animation or the firing step. Launch starts that sequence, and
 * InitiateGame and startGame reveal the play UI and start the speeches.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ControlScript : MonoBehaviour {

	
	/// <summary>
	/// Ingredient codes in slot order: AddFlower adds 1, AddGoat 2, AddVirgin 3 and AddGold 4,
	/// which the firing code counts as lightning. Each code is also used as an index into
	/// ingredientsImages.
	/// </summary>
	public List<int> ingredients;

	public AudioSource volcanoExplosionSFX;
	public GameObject title;
	/// <summary>
	/// Ranges from 0 to 2 and indexes volcanoStages and cameraPoints. The camera step divides by
	/// 3-level, so the level must stay below 3.
	/// </summary>
	public int level = 0;
	public int level0ExplosionCost;
	public int level1ExplosionCost;
	public int level2ExplosionCost;
	

	public Image sacrificeBar;
	public Button[] itemImages;
	public Sprite[] ingredientsImages;
	public Button launchButton;
	public Sprite[] launchButtonImages;
	public Button VirginButton;
	public Button GoldButton;
	public Material[] volcanoStages;
	public MeshRenderer volcanoMRender;
	public float randomAngleness;
	public float startingRandomAngleness;
	public float goatRandomnessMultiplier;
	public Text Info;
	public Text DeathCount;
	
	/// <summary>
	/// Rebuilt from the starting values and the ingredients at each firing and zeroed afterwards;
	/// launchWidth is the horizontal and launchAngle the vertical part of the direction before it
	/// is normalized.
	/// </summary>
	private float launchAngle;
	private float launchPower;
	private float launchWidth;
	public float startingLaunchPower;
	public float startingLaunchAngle;
	public float startingLaunchWidth;
	public int startingBoulderNum;
	public Transform launchPoint;
	public Transform cometStormLaunchPoint;
	public GameObject boulderPrefabRef;

	public float FlowerPowerMultiplier;
	public float FlowerHeightMultiplier;
	public float FlowerWidthMultiplier;
	/// <summary>
	/// In both the normal and comet branches BoulderNum leads to 2*BoulderNum boulders: the normal
	/// branch fires a mirrored pair per step.
	/// </summary>
	public int BoulderNum;
	/// <summary>
	/// The number of slots that must be filled before Launch works. Update sets it to 6 at level 1
	/// and 8 at level 2; at level 0 it keeps its inspector value.
	/// </summary>
	public int IngredientFullNum;

	public int virginCount;
	
	public bool gameStarted;

	public Transform[] cameraPoints;
	public Camera mainCam;
	public float cameraMoveSpeed;

	private bool launching;

	public Material[] levelMap;
	public MeshRenderer levelMapRenderer;

	public GameObject lightningBoltEffectPrefab;
	public SpriteRenderer screenCover;
	public GameObject[] hideUntilStart;
	public GameObject introScreen;
	public GameObject StartButton;

	public Transform volcano;
	private Vector3 originalVolcanoLocation;
	public PelleManagerScript2 Pelle;

	public float LaunchTime;
	/// <summary>
	/// Counts down from LaunchTime: while it is positive Update animates the charge, and once it is
	/// zero or less the next Update fires.
	/// </summary>
	private float launchTimeLeft;
	public bool victory;
	public bool doingSpeech;

	public AudioSource lightningSound;

	/// <summary>
	/// Vector3.zero means "not captured": Launch stores the camera position only when the value is
	/// zero, and firing resets it to zero.
	/// </summary>
	private Vector3 camPosAtStartOfLaunch;

	
	// Use this for initialization
	private GameManager GM;
	/// <summary>
	/// The hideUntilStart objects stay hidden until InitiateGame shows them again.
	/// </summary>
	void Start () {
		originalVolcanoLocation = volcano.position;
		ingredients = new List<int>();
		GameObject GC = GameObject.FindWithTag ("GameController");
		GM = GC.GetComponent <GameManager>();
		for (int i = 0; i < hideUntilStart.Length; i ++){
			hideUntilStart[i].active = false;
		}
	}

	public void startGame(){
		StartButton.active = false;
		title.active = false;
		doingSpeech = true;
		Pelle.startSpeech (0);
	}
	// Update is called once per frame
	void Update () {
		// Holds spirit at zero before the game starts, so GameManager's per-frame regeneration
		// cannot build up during the intro.
		if (!gameStarted) {
			GM.SpiritValue = 0;
		}
		// Fades the white flash from the lightning strike at one alpha unit per second, so a full
		// flash is gone after one second.
		if (screenCover.color.a > 0) {
			screenCover.color = new Color (screenCover.color.r, screenCover.color.g, screenCover.color.b,
            screenCover.color.a-Time.deltaTime);
		}
		// At most one level is gained per frame, and each step sets the speech, the slot count and
		// the map. At level 2, victory makes speech 3 start only once.
		if (level == 0) {
			if (GM.numberDead >= GM.level0DeathGoal){
				level = 1;
				doingSpeech = true;
				Pelle.startSpeech (1);
				IngredientFullNum = 6;
				levelMapRenderer.material = levelMap [0];
			}
		} else if (level == 1) {
			if (GM.numberDead >= GM.level1DeathGoal){
				level = 2;
				doingSpeech = true;
				Pelle.startSpeech (2);
				IngredientFullNum = 8;
				levelMapRenderer.material = levelMap [1];
			}
		} else if (level == 2) {
			if (GM.numberDead >= GM.level2DeathGoal && !victory){
				victory = true;
				doingSpeech = true;
				Pelle.startSpeech (3);
				levelMapRenderer.material = levelMap [2];
			}
		}
		volcanoMRender.material = volcanoStages [level];
		if (gameStarted) {
			// The step is cameraMoveSpeed/(3-level) per frame and is not scaled by frame time, so
			// level 0 moves at a third of full speed and level 2 at full speed. The pitch grows by
			// 4.75 degrees per second until the reported angle falls in 0..20, which is then held
			// at zero every frame.
			mainCam.transform.position = Vector3.MoveTowards (mainCam.transform.position, cameraPoints [level].position, cameraMoveSpeed / (3-level));
			mainCam.transform.eulerAngles = new Vector3 (mainCam.transform.eulerAngles.x + Time.deltaTime * 4.75f, 0, 0);
			if (mainCam.transform.eulerAngles.x <= 20) {
				mainCam.transform.eulerAngles = new Vector3 (0, 0, 0);
			}
		}
		updateItemImages ();

		// A random walk of up to 1.5 alpha per second in either direction, clamped to 0.8..1,
		// makes the bar flicker.
		float expectedColorAlpha = sacrificeBar.color.a;
		expectedColorAlpha += Random.Range (-1, 1f) * Time.deltaTime * 1.5f;
		if (expectedColorAlpha > 1) {
			expectedColorAlpha = 1;
			} else if (expectedColorAlpha < 0.8f) {
			expectedColorAlpha = 0.8f;
		}
		sacrificeBar.color = new Color (1, 1, 1, expectedColorAlpha);
		// Float division of spirit by the level's cost, clamped to 1 for the fill; for example,
		// spirit 150 against cost 100 gives 1.5, which becomes 1.
		float ratio = 0;
		if (level == 0) {
			ratio =GM.SpiritValue / level0ExplosionCost;
		} else if (level == 1) {
			ratio =GM.SpiritValue / level1ExplosionCost;
		} else if (level == 2) {
			ratio =GM.SpiritValue / level2ExplosionCost;
		}
		if (ratio > 1) ratio = 1;
		sacrificeBar.fillAmount = ratio;

		if (level == 0) {
			Info.text = "Cost:" + level0ExplosionCost + "\n" + "Spirit: " + Mathf.FloorToInt(GM.SpiritValue) + "\n" + "Regen: " + Mathf.RoundToInt (GM.spiritRegenSpeed) + "/s";
			DeathCount.text = "Deaths: " + GM.numberDead;
		} else if (level == 1) {
			Info.text = "Cost:" + level1ExplosionCost + "\n" + "Spirit: " + Mathf.FloorToInt(GM.SpiritValue) + "\n" + "Regen: " + Mathf.RoundToInt (GM.spiritRegenSpeed) + "/s";
			DeathCount.text = "Deaths: " + GM.numberDead;
		} else if (level == 2) {
			Info.text = "Cost:" + level2ExplosionCost + "\n" + "Spirit: " + Mathf.FloorToInt(GM.SpiritValue) + "\n" + "Regen: " + Mathf.RoundToInt (GM.spiritRegenSpeed) + "/s";
			DeathCount.text = "Deaths: " + GM.numberDead;
		}
		// Everything below runs only while a launch started by Launch is pending.
		if (!launching) {
			return;
		}



		if (launchTimeLeft > 0) {
			launchTimeLeft -= Time.deltaTime;
			// lt is the fraction of the charge that has passed; for example, LaunchTime 2 with 0.5
			// left gives 0.75. Below 0.9 the volcano widens along x from 0.8 toward 0.98, thins
			// along z from 0.5 toward 0.41, sinks by lt units and shakes the camera by up to lt/3.
			float lt = (LaunchTime - launchTimeLeft) / LaunchTime;
			if (lt < 0.9f){
				volcano.localScale = new Vector3(0.8f + lt*0.2f,1,0.5f - lt*0.1f);
				volcano.position = originalVolcanoLocation + Vector3.up*(-lt*1f);
				mainCam.transform.position = camPosAtStartOfLaunch + Random.insideUnitSphere * lt / 3;
			}else{
				// blastT runs from 0 to 1, so the rebound ends at the rest pose that the fire
				// branch sets.
				float blastT = (lt - 0.9f) / (0.1f);
				volcano.localScale = new Vector3(0.98f - 0.18f*blastT,1,0.41f + blastT*0.09f);
				volcano.position = originalVolcanoLocation + Vector3.up*(-0.9f*(1-blastT));
				mainCam.transform.position = camPosAtStartOfLaunch + (1-blastT)*Random.insideUnitSphere*0.2f;
			}
		} else { // Fire the rockets!!
			volcanoExplosionSFX.time = 0;
			volcanoExplosionSFX.Play();
			volcano.localScale = new Vector3(0.8f,1,0.5f);
			volcano.position = originalVolcanoLocation;
			// The base values scale with level+1, so at level 2 the power and angle are tripled.
			launchPower = startingLaunchPower * (level+1);
			launchAngle = startingLaunchAngle * (level+1);
			launchWidth = startingLaunchWidth;
			virginCount = 0;
			int goatCount = 0;
			int lightningCount = 0;
			randomAngleness = startingRandomAngleness;
			BoulderNum = (level + 1) * startingBoulderNum;
			// ingredients is read as far as it goes: a slot cleared or a level gained during the
			// charge leaves fewer than IngredientFullNum.
			for (int i = 0; i < ingredients.Count; i ++){
				// A flower raises the angle and width, and raises the power scaled by level+1. A
				// goat adds level+1 to BoulderNum, and the goat count later sets how many children
				// a burst spawns.
				if (ingredients[i] == 1){
					launchAngle += FlowerHeightMultiplier;
					launchWidth += FlowerWidthMultiplier;
					launchPower += FlowerPowerMultiplier * (level+1);
				} else if (ingredients[i] == 2){
					BoulderNum += (level + 1);
					randomAngleness += goatRandomnessMultiplier;
					goatCount ++;
				}else if (ingredients[i] == 3){
					virginCount ++;
				}else if (ingredients[i] == 4){
					lightningCount ++;
				}
			}
			// The counts choose one of three outcomes. Eight or more gold, which needs all eight
			// level-2 slots, gives a lightning strike and no boulders. Gold together with at least
			// one virgin gives a comet storm, and anything else gives the normal burst.
			if (lightningCount >= 8){
				screenCover.color = Color.white;
				// The list is refreshed so the strikes pick pieces that are alive now. The count
				// check keeps Random.Range off an empty list. Each of the ten strikes picks
				// independently, so one piece can be hit more than once.
				GM.generateLivingPiecesList();
				if (GM.livingPieces.Count > 0){
					for (int i = 0; i < 10; i ++){
						Destroyable D = GM.livingPieces[Random.Range(0, GM.livingPieces.Count)];
						D.takeDamage(50);
						Instantiate (lightningBoltEffectPrefab,D.transform.position + Vector3.back * 0.1f, Quaternion.identity);
					}
				}
			}else
			if (lightningCount > 0 && virginCount > 0){
				for (int i = 0; i < BoulderNum*2; i ++){
					// Boulders spawn along a band of ±23 around cometStormLaunchPoint, widened by
					// 1+gold/5; for example, 2 gold gives ±32.2. Each velocity is a random
					// direction times launchPower, plus a pull of 2 per gold toward launchPoint.
					GameObject boulder = Instantiate (boulderPrefabRef, cometStormLaunchPoint.position + (Vector3.right*(Random.Range (-23f, 23f))) * (1 + (lightningCount / 5f)), Quaternion.identity) as GameObject;
					Rigidbody2D boulderBody = boulder.GetComponent<Rigidbody2D> ();
					Vector2 launchVector = Random.insideUnitCircle;
					launchVector.Normalize ();
					launchVector += Random.insideUnitCircle * 0.1f;
					launchVector.Normalize ();
					launchVector *= launchPower;
					launchVector += ((Vector2)launchPoint.position - (Vector2)boulder.transform.position).normalized * (lightningCount)*2;
					boulderBody.velocity = launchVector;
					BoulderScript BS = boulder.GetComponent<BoulderScript>();
					// Each burst spawns goatCount+1 children that have one cluster less, so
					// virgins set the depth of splitting. For example, 2 virgins and 1 goat give 2
					// children per boulder. With one virgin, clusters is 0 and the boulder rolls
					// instead. With none, clusters is -1, which fails BoulderScript's clusters > 0
					// check.
					BS.clusters = virginCount-1;
					BS.numberOfClusters = goatCount+1;
					if (virginCount == 1){
						BS.roll = true;
					}
					BS.clusterVelocity = launchPower/3; 
				}
			}else{
				// Each step fires a mirrored pair aimed at (+width, angle) and (-width, angle),
				// each nudged by up to 0.1 and with speed varied by ±0.3; for example, width 1 and
				// angle 1 give 45 degrees to each side.
				for (int i = 0; i < BoulderNum; i ++){
					GameObject boulder = Instantiate (boulderPrefabRef, launchPoint.position, Quaternion.identity) as GameObject;
					Rigidbody2D boulderBody = boulder.GetComponent<Rigidbody2D> ();
					Vector2 launchVector = new Vector2(launchWidth, launchAngle);
					launchVector.Normalize ();
					launchVector += Random.insideUnitCircle*0.1f;
					launchVector.Normalize ();
					launchVector *= launchPower + Random.Range (-0.3f, 0.3f);
					boulderBody.velocity = launchVector;
					BoulderScript BS = boulder.GetComponent<BoulderScript>();
					BS.clusters = virginCount-1;
					BS.numberOfClusters = goatCount+1;
					if (virginCount == 1){
						BS.roll = true;
					}
					BS.clusterVelocity = launchPower/3;
					
					GameObject boulder2 = Instantiate (boulderPrefabRef, launchPoint.position, Quaternion.identity) as GameObject;
					Rigidbody2D boulderBody2 = boulder2.GetComponent<Rigidbody2D> ();
					Vector2 launchVector2 = new Vector2(-launchWidth, launchAngle);
					launchVector2.Normalize ();
					launchVector2 += Random.insideUnitCircle*0.1f;
					launchVector2.Normalize ();
					launchVector2 *= launchPower + Random.Range (-0.3f, 0.3f);
					boulderBody2.velocity = launchVector2;
					BoulderScript BS2 = boulder2.GetComponent<BoulderScript>();
					BS2.clusters = virginCount-1;
					BS2.numberOfClusters = goatCount+1;
					if (virginCount == 1){
						BS2.roll = true;
					}
					BS2.clusterVelocity = launchPower/3;
				}
			}
			// Empties the slots, marks the camera position as not captured and clears launching,
			// so Update returns early again.
			ingredients = new List<int>();
			launchAngle = 0;
			launchPower = 0;
			camPosAtStartOfLaunch = Vector3.zero;
			launching = false;
		}

	}

	public void AddFlower(){
		AddIngredient(1);
	}

	public void AddGoat(){
		AddIngredient (2);
	}
	public void AddVirgin(){
		if (level >= 1)
		AddIngredient (3);
	}

	public void AddGold(){
		if (level >= 2)
		AddIngredient (4);
	}
	
	/// <summary>
	/// Input is dropped once the slots are full, and repeated codes are allowed.
	/// </summary>
	public void AddIngredient(int num){
		if (ingredients.Count < IngredientFullNum)
			ingredients.Add (num);
	}

	/// <summary>
	/// Ignored while a launch is pending or the slots are not full. God mode skips the cost;
	/// otherwise the current level's cost must be available and is deducted once. Outside god mode,
	/// a level outside 0..2 never launches.
	/// </summary>
	public void Launch(){
		if (!launching) {
			if (ingredients.Count >= IngredientFullNum) {
					if (GM.godModeOn) {
						if (camPosAtStartOfLaunch.Equals(Vector3.zero)) {
							camPosAtStartOfLaunch = mainCam.transform.position;
						}
						launchTimeLeft = LaunchTime;
						launching = true;
					} else {
					if ((GM.SpiritValue >= level0ExplosionCost && level == 0)
					    || (GM.SpiritValue >= level1ExplosionCost && level == 1)
					    || (GM.SpiritValue >= level2ExplosionCost && level == 2)) {
						if (level == 0) {
							GM.SpiritValue -= level0ExplosionCost;
						} else if (level == 1) {
							GM.SpiritValue -= level1ExplosionCost;
						} else if (level == 2) {
							GM.SpiritValue -= level2ExplosionCost;
						}
						if (camPosAtStartOfLaunch.Equals (Vector3.zero)) {
							camPosAtStartOfLaunch = mainCam.transform.position;
						}
						launchTimeLeft = LaunchTime;
						launching = true;
					}
					}
			}
		}
	}
	/// <summary>
	/// Every slot first gets sprite 0 and then its ingredient's sprite, so ingredientsImages needs
	/// entries up to index 4. Slots past 4+2*level are cleared, leaving 4, 6 or 8 visible. The
	/// launch sprite is 0 when spirit is short, 2 when enough slots hold codes 1..4, and 1
	/// otherwise.
	/// </summary>
	public void updateItemImages(){
		int FullBoxCount = 0;
		for (int i = 0; i < itemImages.Length; i ++){
			if (i < ingredients.Count)if (ingredients[i] > 0 && ingredients[i] < 5){
				FullBoxCount ++;
			}
			itemImages[i].image.overrideSprite = ingredientsImages[0];
		if (ingredients.Count > i){
				itemImages[i].image.overrideSprite = ingredientsImages[ingredients[i]];
		}
			if (i > 4+level*2-1){
				itemImages[i].image.color = Color.clear;
			}else{
				itemImages[i].image.color = Color.white;
			}
		}
		if ((GM.SpiritValue < level0ExplosionCost && level == 0)
		    || (GM.SpiritValue < level1ExplosionCost && level == 1)
		    || (GM.SpiritValue < level2ExplosionCost && level == 2)) {
			launchButton.image.overrideSprite = launchButtonImages [0];
		}else if (FullBoxCount >= IngredientFullNum){
			launchButton.image.overrideSprite = launchButtonImages [2];
		}else{
			launchButton.image.overrideSprite = launchButtonImages[1];
		}
		if (level == 0) {
			VirginButton.image.enabled = false;
			GoldButton.image.enabled = false;
		}else if (level == 1) {
			VirginButton.image.enabled = true;
			GoldButton.image.enabled = false;
		}else if (level == 2) {
			VirginButton.image.enabled = true;
			GoldButton.image.enabled = true;
		}
	}

	/// <summary>
	/// Removes that slot if it exists, and later slots shift down; for example, clearing slot 2 of
	/// [1,2,3] leaves [1,3].
	/// </summary>
	public void clearItem1(){
		if (ingredients.Count >= 1)
		ingredients.RemoveAt(0);
	}
	public void clearItem2(){
		if (ingredients.Count >= 2)
		ingredients.RemoveAt (1);
	}
	public void clearItem3(){
		if (ingredients.Count >= 3)
		ingredients.RemoveAt (2);
	}
	public void clearItem4(){
		if (ingredients.Count >= 4)
		ingredients.RemoveAt (3);
	}
	public void clearItem5(){
		if (ingredients.Count >= 5)
		ingredients.RemoveAt (4);
	}
	public void clearItem6(){
		if (ingredients.Count >= 6)
		ingredients.RemoveAt (5);
	}
	public void clearItem7(){
		if (ingredients.Count >= 7)
		ingredients.RemoveAt (6);
	}
	public void clearItem8(){
		if (ingredients.Count >= 8)
		ingredients.RemoveAt (7);
	}

	/// <summary>
	/// Setting gameStarted lets spirit build up and the camera move in Update.
	/// </summary>
	public void InitiateGame(){
		for (int i = 0; i < hideUntilStart.Length; i ++) {
			hideUntilStart [i].active = true;
		}
		introScreen.active = false;
		gameStarted = true;
	}
}
