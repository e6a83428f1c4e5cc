/*
 * Rotates this transform from the first touch's per-frame drag, with horizontal drag turning yaw
 * and vertical drag turning pitch. Both are scaled by sensitivity and deltaTime and negated unless
 * the matching invert flag is set.
 */
using UnityEngine;

public class TouchLook : MonoBehaviour {
	
	public Transform trCamera, trPerson;
	public bool invertX = false, invertY = false;
	public float sensitivityX = 5.0f;
	public float sensitivityY = 5.0f;

	void Start ()
	{
		
	}

	void Update()
	{
		if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved)
		{
			Vector2 deltaPos = Input.touches[0].deltaPosition;
			float newX = deltaPos.x * sensitivityX * Time.deltaTime;
			newX = invertX ? newX : newX * -1;
			float newY = deltaPos.y * sensitivityY * Time.deltaTime;
			newY = invertY ? newY : newY * -1;
			transform.localEulerAngles += new Vector3(newY, newX, 0);
		}
	}
		
}
