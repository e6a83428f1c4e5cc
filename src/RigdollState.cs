/*
 * Toggles the rigidbodies under rootTransform between physics-driven and kinematic. Start caches
 * each body with its collider and pose; Update calls SetStateRigDoll only when state differs from
 * lastState, so each change applies once.
 */
using UnityEngine;

public class RigdollState : MonoBehaviour {

	public Transform rootTransform;

	public bool state;
	public bool lastState;

	CashData[] cashDatas;

	void Start(){
		
		Rigidbody[] rigidbodys = rootTransform.GetComponentsInChildren<Rigidbody>();
		int length = rigidbodys.Length;
		cashDatas = new CashData[length];
		for(int i = 0; i < length; i++){
			
			cashDatas[i] = new CashData();
			cashDatas[i].rigidbody = rigidbodys[i];
			cashDatas[i].collider = rigidbodys[i].GetComponent<Collider>();
			cashDatas[i].transform = cashDatas[i].rigidbody.transform;
			// Rotation is kept in world space and position in local space; RestoryPositions writes
			// them back the same way.
			cashDatas[i].eulerAngles = cashDatas[i].transform.eulerAngles;
			cashDatas[i].localPosition = cashDatas[i].transform.localPosition;


		}
	
	}

	void Update(){

		if(state != lastState){
			lastState = state;
			SetStateRigDoll(state);
		}

	}

	void SetStateRigDoll(bool state){

		if(state){

			foreach(CashData c in cashDatas){

				// Saving here means switching back restores the pose held when physics was
				// enabled, not the Start pose.
				c.SavePositions();
				c.rigidbody.isKinematic = false;
				c.collider.enabled = true;
			}

		} else {
			foreach(CashData c in cashDatas){
				c.rigidbody.isKinematic = true;
				c.collider.enabled = false;
				// Kinematic is set first so physics cannot move the restored pose.
				c.RestoryPositions();
			}

		}
	}

	class CashData {
		public Rigidbody rigidbody;
		public Transform transform;
		public Vector3 eulerAngles;
		public Vector3 localPosition;
		public Collider collider;

		public void SavePositions(){
			eulerAngles = transform.eulerAngles;
			localPosition = transform.localPosition;
		}

		public void RestoryPositions(){
			transform.eulerAngles = eulerAngles;
			transform.localPosition = localPosition;
		}

	}





}
