/*
 * Holds shared state: spirit, deaths, the boulder count, god mode and the list of living
 * Destroyables. Each frame it regenerates spirit from deaths up to 10000, tints the background and
 * cloud materials as the shown death progress nears level2DeathGoal, and forces an 800x500 window.
 * ControlScript reads the spirit and deaths, while Destroyable adds deaths.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	
	public float SpiritValue;
	public float numberDead;
	public float spiritRegenSpeed;
	public float SpiritGenRatio;
	public float basicSpiritBuildingPower;

	public int level0DeathGoal;
	public int level1DeathGoal;
	public int level2DeathGoal;

	public Material BackgroundMaterial;
	public Color basicParchmentColor;
	public ControlScript CS;
	public int boulderNum;

	private float deathProgress;

	public bool godModeOn;

	public Material[] cloudMats;

	public List<Destroyable> livingPieces;
	// Use this for initialization
	void Start () {
		generateLivingPiecesList ();
	}
	
	// Update is called once per frame
	void Update () {
		// deathProgress trails numberDead at level*3+1 per second, so the tint changes gradually:
		// 1 per second at level 0 and 7 at level 2.
		if (deathProgress < numberDead) {
			deathProgress += Time.deltaTime * (CS.level*3 + 1);
		}
		// Green and blue scale by (goal-progress)/goal, so at half the goal they are at half
		// strength and at the goal they reach zero.
		BackgroundMaterial.color = new Color (1, basicParchmentColor.g* ((level2DeathGoal - deathProgress)/level2DeathGoal) , basicParchmentColor.b* ((level2DeathGoal - deathProgress)/level2DeathGoal));
		for (int i = 0; i < cloudMats.Length; i ++){
			cloudMats[i].color = new Color (basicParchmentColor.r * (level2DeathGoal - deathProgress) / level2DeathGoal,
			                                basicParchmentColor.g * 1.5f * (level2DeathGoal - deathProgress) / level2DeathGoal,
			                                basicParchmentColor.b * 1.5f * (level2DeathGoal - deathProgress) / level2DeathGoal);
		}
		if (Input.GetButtonDown ("GodMode")) {
			godModeOn = !godModeOn;
		}
		// For example, 200 deaths with ratio 0.05 and base 2 regenerate 12 spirit per second.
		spiritRegenSpeed = ((numberDead * SpiritGenRatio) + basicSpiritBuildingPower);
		SpiritValue += spiritRegenSpeed * Time.deltaTime;
		Debug.Log ("Screen: " + Screen.width + " x " + Screen.height);
		if (Screen.width != 800 || Screen.height != 500) {
			Screen.SetResolution (800, 500, false);
		}
		if (SpiritValue > 10000) {
			SpiritValue = 10000;
		}
	}
	
	/// <summary>
	/// Adds the Destroyable of each tagged object, then drops the ones that are not alive; i--
	/// makes sure the element that shifts into slot i is still checked.
	/// </summary>
	public void generateLivingPiecesList(){
		GameObject[] pieces = GameObject.FindGameObjectsWithTag ("Damagable");
		for (int i = 0; i < pieces.Length; i ++){
			livingPieces.Add(pieces[i].GetComponent<Destroyable>());
		}
		for (int i = 0; i < livingPieces.Count; i ++){
			if (!livingPieces[i].isAlive){
				livingPieces.Remove(livingPieces[i]);
				i--;
			}
		}
	}
}
