/*
 * Editor context-menu tool that instantiates the collision prefab once for each direct child. Each
 * copy takes that child's world position and rotation and is parented under parenttransform.
 */
using UnityEngine;

public class CreateCollisions : MonoBehaviour {
	public GameObject goPrefabCollisions;
	public Transform parenttransform;
	[ContextMenu("Создать коллизии")]
	void OnClickCreateColisions()
	{
		int count = transform.childCount;
	for (int i = 0; i < count; i++) {
			Transform trBarricade = transform.GetChild(i);
			GameObject obj = Instantiate(goPrefabCollisions);
			obj.transform.position = trBarricade.position;
			obj.transform.parent = parenttransform;
			obj.transform.eulerAngles = trBarricade.eulerAngles;
		}
	}
}
