using UnityEngine;

/// <summary>
/// Moves sideways at a constant speed and is removed outside x of ±30.
/// </summary>
public class DriftAcrossScreen : MonoBehaviour {
    private Rigidbody2D myBody;
    public float Speed;
	// Use this for initialization
	void Start () {
        myBody = GetComponent<Rigidbody2D> ();
        transform.eulerAngles = new Vector3 ();
        myBody.velocity = Vector2.right * Speed;
    }
    
    // Update is called once per frame
    void Update () {
        if (transform.position.x < -30 || transform.position.x > 30)
        {
            Destroy(gameObject);
        }
    }
}
