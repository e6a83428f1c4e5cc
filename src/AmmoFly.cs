using UnityEngine;

/// <summary>
/// The flying bullet on child 0 of a pooled bullet object. It flies to endPoint at speed units a
/// second, and on arrival deactivates the pooled object so that PoolGameObject reuses it.
/// </summary>
public class AmmoFly : MonoBehaviour {

	public Vector3 endPoint;
	public Vector3 eulerAngles;
	public float speed = 100f;

	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, endPoint, speed * Time.deltaTime);
		// Долетели: возвращаем объект в пул
		if (transform.position == endPoint)
		{
			transform.parent.gameObject.SetActive(false);
		}
	}
}
