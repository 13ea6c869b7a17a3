using UnityEngine;

/// <summary>
/// A thrown boulder. It keeps GameManager.boulderNum counted, splits into clusters on impact, and
/// damages Destroyables it passes through.
/// </summary>
public class BoulderScript : MonoBehaviour {

	public AudioClip AlternateClip;
	public ParticleSystem smoke;
	public Rigidbody2D myRBody;
	public bool roll;
	public int clusters;
	public float clusterVelocity;
	public float homingValue;
	public Transform target;
	public Vector3 positionLastFrame;
	public GameObject smokePuff;
	public GameObject boulderPrefabRef;
	public int numberOfClusters;
	public AudioSource myAudio;
	private float timeStoodStill;
	private bool burst;
	public float Damage = 1;

	private GameManager GM;

	void Start () {
		GameObject GC = GameObject.FindWithTag ("GameController");
		GM = GC.GetComponent <GameManager>();
		// Every boulder counts itself here, so each path that destroys it must decrement once.
		GM.boulderNum ++;
		GetComponent<Rigidbody2D> ().angularVelocity = Random.Range (-300f, 300f);
		positionLastFrame = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Boulders that fall out of the world are removed and uncounted.
		if (transform.position.y < -40) {
			GM.boulderNum-=1;
			Destroy (gameObject);
		}
		// Saved each frame so that cluster spawns appear where the boulder was before the contact.
		positionLastFrame = transform.position;
		if(roll){
			// A rolling boulder that stays under speed 1 for a full second turns into smoke.
			if (myRBody.velocity.magnitude < 1){
				timeStoodStill += Time.deltaTime;
				if (timeStoodStill >= 1){
					Instantiate(smokePuff,transform.position + Vector3.back*0.1f,Quaternion.identity);
					GM.boulderNum-=1;
					Destroy(gameObject);
				}
				
			}else{
				timeStoodStill = 0;
			}
		}
	}


	void OnCollisionEnter2D(Collision2D collision){
		// A boulder that bursts detaches the impact sound and smoke so they keep going after it is
		// destroyed; a rolling one keeps them.
		if (!roll) myAudio.transform.SetParent (null);
		myAudio.time = 0;
		myAudio.Play ();
		if (!roll) smoke.transform.SetParent (null);
		// Rolling boulders survive collisions; only non-rolling ones burst, and only once, as
		// Destroy waits for the end of the frame while more contacts of the same step come in.
		if (!roll && !burst) {
			burst = true;
			if (clusters > 0) {
				for (int i = 0; i < numberOfClusters; i ++){
					GameObject clusterBoulder = Instantiate (boulderPrefabRef, positionLastFrame, Quaternion.identity) as GameObject;
					Rigidbody2D clusterBody = clusterBoulder.GetComponent<Rigidbody2D> ();
					// The children fly back the way the parent came, spread by up to 0.3 before
					// normalising, at clusterVelocity.
					Vector2 clusterVelocityVector = myRBody.velocity * -2;
					clusterVelocityVector.Normalize ();
					clusterVelocityVector += Random.insideUnitCircle * 0.3f;
					clusterVelocityVector.Normalize ();
					clusterVelocityVector *= clusterVelocity;
					
					BoulderScript BS = clusterBoulder.GetComponent<BoulderScript> ();
					// Each generation has one fewer split, so recursion stops once clusters
					// reaches 0.
					BS.clusters = clusters - 1;
					BS.clusterVelocity = clusterVelocity;
					BS.homingValue = homingValue;
					
					clusterBody.velocity = clusterVelocityVector;
				}
			}
			Instantiate(smokePuff,transform.position + Vector3.back*0.1f,Quaternion.identity);
			if (GM != null){
				GM.boulderNum --;
			}
			Destroy (gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		if (col.tag.Equals ("Damagable")) {
			Destroyable DB = col.gameObject.GetComponent<Destroyable>();
			if (DB != null){
				// Damage grows with speed: Damage 1 at speed 12 gives ceil(1 + 2) = 3.
				DB.takeDamage(Mathf.CeilToInt (Damage + (myRBody.velocity.magnitude * Damage / 6)));
			}
		}
	}
}
