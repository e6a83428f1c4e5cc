using UnityEngine;

public class Rotation : MonoBehaviour {

	public Vector3 speedRotation;
	 
	// Update is called once per frame
	void Update () {
		transform.Rotate(speedRotation);
	}
	/// <summary>
	/// Spinning pauses whenever no camera renders the object.
	/// </summary>
	void OnBecameVisible()
	{
		enabled = true;
	}

	void OnBecameInvisible()
	{
		enabled = false;
	}
}
