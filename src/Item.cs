/*
 * Trigger pickup: a Player-tagged collider receives idAmmo and count through PickItem, then the
 * item deactivates.
 */
using UnityEngine;

public class Item : MonoBehaviour {

	public int idAmmo;
	public int count = 50;

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			other.GetComponent<Player>().PickItem(idAmmo, count);
			gameObject.SetActive(false);
		}
	}
}
