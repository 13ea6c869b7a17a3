/*
 * Bobs each wave part along a sine wave around its starting position, shifted by 0.2 seconds per
 * index, with an amplitude of 0.4/π ≈ 0.127 units. It also spawns a cloud from a rotating choice
 * of spawn points at a fixed interval.
 */
using UnityEngine;

public class EnvironmentAnimator : MonoBehaviour {

	public float waveAnimTime;
	private float waveAnimTimePassed;
	public Transform[] waveParts;
	private Vector3[] originalPositionsOfWaves;

	public Transform[] cloudSpawnPoints;
	public GameObject[] clouds;
	public float TimeBetweenCloudSpawns;
	private float cloudTimePassed;

	private int PreviousChoice = 3;
	// Use this for initialization
	void Start () {
		originalPositionsOfWaves = new Vector3[waveParts.Length];
		for (int i = 0; i < waveParts.Length; i ++){
			originalPositionsOfWaves[i] = waveParts[i].position;
		}
	}
	
	// Update is called once per frame
	void Update () {
		waveAnimTimePassed += Time.deltaTime;
		for (int i = 0; i < waveParts.Length; i ++){
			float trueTime = waveAnimTimePassed + (0.2f * i);
			waveParts[i].position = originalPositionsOfWaves[i] + Vector3.up * Mathf.Sin(trueTime) / Mathf.PI * 0.4f;
		}
		cloudTimePassed += Time.deltaTime;
		if (cloudTimePassed > TimeBetweenCloudSpawns){
			// Subtracting the interval, rather than resetting to zero, keeps the leftover time so
			// spawns stay evenly spaced.
			cloudTimePassed -= TimeBetweenCloudSpawns;
			// Rounding Range(0.5, 3.49) gives 1, 2 or 3, and the loop rejects a repeat of the last
			// choice. Starting at 3 makes the first pick 1 or 2. Both arrays need at least four
			// entries.
			int choice = PreviousChoice;
			while (choice == PreviousChoice){
				choice = Mathf.RoundToInt (Random.Range (0.5f, 3.49f));
			}
			Vector2 locationWiggle = Random.insideUnitCircle;
			Vector3 launchLoc = new Vector3 (cloudSpawnPoints[choice].position.x + locationWiggle.x, cloudSpawnPoints[choice].position.y +locationWiggle.y, cloudSpawnPoints[choice].position.z);
			Instantiate (clouds[choice], launchLoc, Quaternion.identity);
			PreviousChoice = choice;
		}
	}
}
