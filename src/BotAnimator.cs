/*
 * Runs a bot's weapon handling and sets its movement animation speed. Each LateUpdate fires shots
 * on a random timer, then steps through a weapon switch in two timed phases, remove and then
 * reach, and ticks the current weapon only when no switch is running. Weapons are found by their
 * indexWeapon value through a linear search, so currentIndexWeapon and indexNextWeapon hold those
 * values, not array positions. Aim, reload, shot and ammo pickup do nothing while IsBlockWeapon is
 * true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class BotAnimator : MonoBehaviour {

	public Animator animator;
	public RigdollState rigdollState;
	public Weapon[] weapons;

	Vector3 velocity;

	Vector3 m_Move;
	Vector3 m_CamForward;

	private bool isShot;

	private bool isSingleShotUzi;
	private bool isSingleShotMashinegun;
	private bool isRemove;
	private bool isReach;

	public FirstPersonController firstPersonController;

	private float newSpeed;

	private float lastReachTime;
	private float lastRemoveTime;
	private int indexNextWeapon;

	public int stepShoot;
	private int count;
	private float shootTime;
	public float timeRandomShooting = 5;
	private float lastTimeShooting;
	public bool isRunig;

	private int currentIndexWeapon;

	/// <summary>
	/// Fires whenever the elapsed time reaches shootTime, which starts at 0, so the first frame
	/// fires. After stepShoot plus one firings, a new stepShoot from 1 to 4 and a new delay are
	/// drawn. For example, with stepShoot 2 the third firing draws the new values. A firing can do
	/// nothing if the weapon is blocked.
	/// </summary>
	void AI_Update_Shotting(){
		lastTimeShooting += Time.deltaTime;
		if (lastTimeShooting >= shootTime) {
			lastTimeShooting = 0;
			count++;
			if (count > stepShoot) {
				count = 0;
				stepShoot = Random.Range (1, 5);
				shootTime = Random.Range (0.1f, timeRandomShooting);
			}

			OnShotUpClick ();

		}

	}

	/// <summary>
	/// Callers use the result as an array position without checking for -1.
	/// </summary>
	private int FindIndexWeapon(int indexWeapon){
		for (int i = 0, count = weapons.Length; i < count; i++) {
			if (weapons [i].indexWeapon == indexWeapon) {
				return i;
			}
		}
		Debug.Log ("err get currentIndexWeapon");
		return -1;
	}

	/// <summary>
	/// Gives each weapon the bot's AudioSource and Animator and hides every weapon whose id differs
	/// from currentIndexWeapon.
	/// </summary>
	void Start () {
		Animator anim = GetComponent<Animator>();

		AudioSource audioSource = GetComponent<AudioSource> ();
		for (int i = 0; i < weapons.Length; i++) {
			weapons [i].audioSource = audioSource;
			weapons [i].gunAnimator = anim;
			if (weapons [i].indexWeapon != currentIndexWeapon) {
				weapons [i].SetActive (false);
			}
		}

	}

	void LateUpdate(){
		AI_Update_Shotting ();
		if (isRemove) {
			lastRemoveTime += Time.deltaTime;
			// Once the remove time passes, hides the old weapon, loads the next weapon's animator
			// controller, shows that weapon and starts the reach phase.
			if (lastRemoveTime >= weapons [FindIndexWeapon (currentIndexWeapon)].removeTime) {
				lastRemoveTime = 0;
				isRemove = false;
				animator.SetBool ("remove", false);
				weapons [FindIndexWeapon (currentIndexWeapon)].SetActive (false);
				animator.runtimeAnimatorController = weapons [FindIndexWeapon (indexNextWeapon)].runtimeAnimatorController;
				currentIndexWeapon = indexNextWeapon;
				weapons [FindIndexWeapon (currentIndexWeapon)].SetActive(true);
				isReach = true;
				animator.SetBool ("reach", true);
				return;
			}
			return;
		}
		if (isReach) {
			lastReachTime += Time.deltaTime;
			// Reload is called on the newly drawn weapon when the reach phase ends.
			if (lastReachTime >= weapons [FindIndexWeapon (currentIndexWeapon)].reachTime) {
				lastReachTime = 0;
				isReach = false;
				animator.SetBool ("reach", false);
				weapons [FindIndexWeapon (currentIndexWeapon)].Reload ();

			}
			return;
		}

		// Reached only when no switch phase is active.
		weapons [FindIndexWeapon (currentIndexWeapon)].Update ();
	}


	public void Move(Vector3 move)
	{
		// convert the world relative moveInput vector into a local-relative
		// forward amount required to head in the desired direction.
		if (move.magnitude > 1f) move.Normalize();
		// Only the local forward component drives speed. For example, a world move of (0,0,0.5) on
		// a bot facing +z gives 0.5, which sets isRunig.
		move = transform.InverseTransformDirection(move);
		move = Vector3.ProjectOnPlane(move, Vector3.up);
		float forward = move.z;
		if (forward == 0) {
			animator.SetFloat ("speed", forward);
		} else if (forward < 0) {
			animator.SetFloat ("speed", forward);
		} else {
			animator.SetFloat ("speed", forward);
		}
		isRunig = forward >= 0.4f;

	}

	public Weapon GetCurrentWeapon(){
		return weapons [FindIndexWeapon (currentIndexWeapon)];
	}

	public Transform GetCurrentAmmoSpawnPoint(){
		return weapons [FindIndexWeapon(currentIndexWeapon)].spawnAmmoPoint;
	}

	/// <summary>
	/// True while a switch runs or the current weapon is reloading or shooting.
	/// </summary>
	bool IsBlockWeapon(){
		return isReach || isRemove || weapons [FindIndexWeapon (currentIndexWeapon)].isTimeReload || weapons [FindIndexWeapon (currentIndexWeapon)].isShot;
	}

	public bool CurrentWeponIsReload(){
		return weapons [FindIndexWeapon (currentIndexWeapon)].isTimeReload;
	}

	public bool CurrentWeaponIsShoot(){
		return weapons [FindIndexWeapon (currentIndexWeapon)].isShot;
	}

	public bool CurrentWeaponIsRemove(){
		return isRemove;
	}

	public bool CurrentWeaponIsReach(){
		return isReach;
	}

	public void OnAimClick(){
		if (!IsBlockWeapon ()) {
			firstPersonController.isAim = !firstPersonController.isAim;	
			animator.SetBool ("iam", firstPersonController.isAim);
			if (weapons [FindIndexWeapon (currentIndexWeapon)].aimOpticalPricel) {
				weapons [FindIndexWeapon (currentIndexWeapon)].aimOpticalPricel.SetActive (firstPersonController.isAim);
			}
		}
	}

	public void OnReloadUPClick(){
		if (!IsBlockWeapon ()) {
			weapons [FindIndexWeapon (currentIndexWeapon)].Reload ();

		}
	}


	public void OnShotUpClick(){
		if (!IsBlockWeapon ()) {
			// Fires only with ammo left or infinite ammo. isRunig is passed so the weapon can tell
			// whether the bot is running.
			if (weapons [FindIndexWeapon (currentIndexWeapon)].ammo > 0 || weapons [FindIndexWeapon (currentIndexWeapon)].isInfinityAmmo) {
				weapons [FindIndexWeapon (currentIndexWeapon)].Shot (isRunig, Vector3.zero);
			}


		}

	}

	/// <summary>
	/// Adds the ammo, then starts a switch to that weapon's id. An id at or past weapons.Length
	/// becomes 0.
	/// </summary>
	public void AddAmmo(int indexWeapon, int ammo){
		if (!IsBlockWeapon ()) {
			weapons [FindIndexWeapon(indexWeapon)].AddAmmo (ammo);
			isReach = false;
			isRemove = false;
			weapons [FindIndexWeapon (currentIndexWeapon)].isTimeReload = false;
			weapons [FindIndexWeapon (currentIndexWeapon)].isShot = false;

			indexNextWeapon = indexWeapon;
			if (indexNextWeapon >= weapons.Length) {
				indexNextWeapon = 0;
			}
			animator.SetBool ("remove", true);
			isRemove = true;
		}
	}

	/// <summary>
	/// Leaves currentIndexWeapon unchanged, so LateUpdate still updates that hidden weapon.
	/// </summary>
	public void SetNoWeapon(){
		foreach (Weapon weapon in weapons) {
			weapon.SetActive (false);	
		}
	}

	/// <summary>
	/// Not gated by IsBlockWeapon: it cancels any switch and reload and targets id plus one. With
	/// three weapons, id 2 wraps to 0.
	/// </summary>
	public void NextWeapon() {
		isReach = false;
		isRemove = false;
		weapons [FindIndexWeapon (currentIndexWeapon)].isTimeReload = false;
		weapons [FindIndexWeapon (currentIndexWeapon)].isShot = false;
		indexNextWeapon = currentIndexWeapon;
		indexNextWeapon++;
		if (indexNextWeapon >= weapons.Length) {
			indexNextWeapon = 0;
		}
		animator.SetBool ("remove", true);


		isRemove = true;
	}

}
