/*
 * Chooses a spawn transform from this object's children. With hitCollision set, it casts a ray
 * from the asking transform toward each child against wallsLayerMask and keeps children whose ray
 * hits something before reaching them. It returns the nearest of those. Otherwise it tries up to
 * 100 random children, casts down from height 1000, and lifts the first child whose ray meets the
 * floor collider to 1.5 units above the hit. Either path returns null when nothing qualifies.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPointZombee : MonoBehaviour {

	private struct Data
	{
		public Transform transformWayPoint;
		public float distance;
	}

	public bool hitCollision;
	public LayerMask wallsLayerMask;
	public Collider floor;
	public float rayDistance = 1000;

	private int layerMask;
	private Transform[] trGos;

	private List<Data> listData = new List<Data>();

	void Start()
	{
		layerMask = wallsLayerMask.value;
		// Children are cached once; calling GetNearestPosition before Unity runs Start fills the
		// cache by calling Start directly, and the later Start then returns here.
		if (trGos != null)
			return;

		int c = transform.childCount;
		trGos = new Transform[c];
		for (int i = 0; i < c; i++)
			trGos[i] = this.transform.GetChild(i);
	}

	public Transform GetNearestPosition(Transform fromTransform)
	{
		if (trGos == null)
			Start();

		if (hitCollision)
		{
			Vector3 p1 = fromTransform.position;
			listData.Clear();

			foreach(Transform tr in trGos)
			{
				Vector3 p2 = tr.position;
				Ray ray = new Ray(p1, p2 - p1);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, rayDistance, layerMask))
				{
					float distance1 = Vector3.Distance(p1, p2);
					float distance2 = Vector3.Distance(p1, hit.point);
					// Kept only when something blocks the line, e.g. a child 10 units away with
					// the hit at 4.
					if (distance2 < distance1)
					{
						Data data = new Data();
						data.transformWayPoint = tr;
						data.distance = distance1;
						listData.Add(data);
					}
				}
			}
			if (listData.Count == 0)
				return null;

			Data[] arrData = listData.ToArray();
			BubbleSort(arrData);
			return arrData[0].transformWayPoint;
		}
		else
		{
			for (int j = 0; j < 100; j++)
			{
				Transform tr = trGos[Random.Range(0, trGos.Length)];
				Vector3 p1 = tr.position;
				Vector3 p2 = p1;

				p2.y = 1000;
				RaycastHit[] hits = Physics.RaycastAll(p2, p1 - p2, 1000);
				foreach (RaycastHit hit in hits)
				{
					if (hit.collider == floor)
					{
						tr.position = new Vector3(p1.x, hit.point.y + 1.5f, p1.z);
						return tr;
					}
				}
			}
		}

		return null;
	}

	void BubbleSort(Data[] data)
	{
		// Swap sort ascending by distance, so index 0 ends up the nearest child.
		for (int x = 0; x < data.Length - 1; x++)
		{
			for (int i = x + 1; i < data.Length; i++)
			{
				if (data[i].distance < data[x].distance)
				{
					Data temp = data[x];
					data[x] = data[i];
					data[i] = temp;
				}
			}
		}
	}
}
