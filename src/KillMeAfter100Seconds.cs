using UnityEngine;

/// <summary>
/// Destroys its object once timeTilDeath seconds have passed, 100 by default.
/// </summary>
public class KillMeAfter100Seconds : MonoBehaviour {
	private float timePassed;
	public float timeTilDeath = 100;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timePassed += Time.deltaTime;
		if (timePassed >= timeTilDeath){
			Destroy (gameObject);
		}
	}
}
