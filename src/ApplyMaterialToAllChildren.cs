using UnityEngine;

/// <summary>
/// Gives every MeshRenderer on this object and its children one material; assigning .material gives
/// each renderer its own instance.
/// </summary>
public class ApplyMaterialToAllChildren : MonoBehaviour {

	public Material materialToApply;
	// Use this for initialization
	void Start () {
		MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer rend in renderers){
			rend.material = materialToApply;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
