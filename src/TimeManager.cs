/*
 * After closeTime seconds of enabled updates, performs the action chosen by typeBehavior on this
 * object, its parent or its children, then restarts the timer. Modes that leave the object active
 * and the component enabled, such as ActiveChilds, repeat every closeTime. The others stop Update
 * by deactivating, destroying or disabling.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour {

	public enum TypeBehavior { Disable, Destroy, ActiveChildsAndDisableSelft, DisableAndDisableParent, DestroyParent, ActiveChilds, DisableAndDisableSelf}
	public float closeTime = 1;
	public TypeBehavior typeBehavior = TypeBehavior.Disable;

	private float lastTime;
	
	void Start ()
	{
	}

	void Update ()
	{
		lastTime += Time.deltaTime;
		if (lastTime >= closeTime)
		{
			lastTime = 0;
			switch (typeBehavior)
			{
				case TypeBehavior.Disable:
					gameObject.SetActive(false);
					break;
				case TypeBehavior.Destroy:
					Destroy(gameObject);
					break;
				case TypeBehavior.DestroyParent:
					Destroy(transform.parent.gameObject);
					break;
				case TypeBehavior.ActiveChildsAndDisableSelft:
					int l = transform.childCount;
					for (int i = 0; i < l; i++)
						transform.GetChild(i).gameObject.SetActive(true);
					enabled = false;
					break;
				case TypeBehavior.DisableAndDisableParent:
					gameObject.SetActive(false);

					transform.parent.gameObject.SetActive(false);
					// This mode needs a TimeManager on the parent; enabling it lets the parent's
					// timer run again once that parent is reactivated.
					transform.parent.GetComponent<TimeManager>().enabled = true;
					break;
				case TypeBehavior.ActiveChilds:
					int m = transform.childCount;
					for (int i = 0; i < m; i++)
						transform.GetChild(i).gameObject.SetActive(true);
					break;
				case TypeBehavior.DisableAndDisableSelf:
					gameObject.SetActive(false);
					enabled = false;
					break;
			}
		}
	}
}
