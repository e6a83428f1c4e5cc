/*
 * Holds serializable weapon settings and state. Shot starts a shot and Reload and AddAmmo manage
 * the magazine and reserve. Weapon is not a MonoBehaviour, so its owner must call Update each
 * frame to advance the timers. A shot fires one ray, or shotGunParticle spread rays, through the
 * AmmoShot and holds isShot for whileShote steps of timeSingleShotGun. Each extra step fires
 * again. Update checks isShot before isTimeReload, so a reload's timer waits until shooting ends.
 * gunAnimator and audioSource are hidden from the inspector and must be assigned before use.
 */
using UnityEngine;

[System.Serializable]
public class Weapon {

	public string name;
	public LayerMask layerMask;
	public bool isInfinityAmmo;
	public int indexWeapon;
	public bool secondAtatck;
	public GameObject aimOpticalPricel;

	public AudioClip sound_shot, sound_reload, sound_getWeapon, sound_getHide;

	[HideInInspector]
	public AudioSource audioSource;

	[HideInInspector]
	public Animator gunAnimator;

	public Camera mainCamera;

	// Gui object weapon
	public GameObject gui_gun;

	// Spawn objects
	public GameObject[] meshRenderer_gun;
	public AmmoShot ammoShot;
	public UnityEngine.UI.Text textAmmoCount;
	public Transform spawnAmmoPoint;
	public RuntimeAnimatorController runtimeAnimatorController;

	public float timeReload;
	/// <summary>
	/// ammo is the magazine count and allAmmo the reserve; the reserve is capped at maxAmmo and the
	/// magazine refills up to maxAmmoInMagazine.
	/// </summary>
	public int ammo = 12, maxAmmoInMagazine = 12, allAmmo = 100, maxAmmo = 100;

	// Interval between shights
	public float timeSingleShotGun = 1;

	// Bullet spawn space
	public float accuracy = 1f;
	public float accuracyRunnig = 1f;

	// HUD
	public float hudAccuracy, hudRunningAccuracy;
	public float reachTime = 1, removeTime = 1;

	// Shot
	public int whileShote = 1;
	/// <summary>
	/// Rays per shot when shotGunEffect is set; each ray also replays the shot sound.
	/// </summary>
	public int shotGunParticle = 10;

	// State
	public bool isShot, isTimeReload;
	public bool shotGunEffect;

	// Timers
	private float lastTimeSingleShotGun;
	private float lastTimeReload;
	private int countShooting;

	void PlayShot()
	{
		if (audioSource)
		{
			audioSource.clip = sound_shot;
			audioSource.Play();
		}
	}
	void PlayReload()
	{
		if (audioSource)
		{
			audioSource.clip = sound_reload;
			audioSource.Play();
		}
	}
	void PlayGetWeapon()
	{
		if (audioSource)
		{
			audioSource.clip = sound_getWeapon;
			audioSource.Play();
		}
	}
	void PlayHideWeapon()
	{
		if (audioSource)
		{
			audioSource.clip = sound_getHide;
			audioSource.Play();
		}
	}

	public void Shot(bool isRuning, Vector3 mainCameraAngles)
	{
		if (isShot)
			return;

		// With an empty magazine and finite ammo, the call becomes a reload request instead.
		if (ammo > 0 || isInfinityAmmo)
		{
			isShot = true;
			if (secondAtatck)
			{
				// Integer Range(0, 10) yields 0 to 9, so 6 to 9, four in ten, play shot2.
				if (Random.Range(0, 10) > 5)
					gunAnimator.SetBool("shot2", true);
				else
					gunAnimator.SetBool("shot", true);

			}
			else
				gunAnimator.SetBool("shot", true);

			Ray ray;
			if (mainCamera != null)
			{
				Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
				ray = mainCamera.ScreenPointToRay(screenCenter);
			}
			else
				ray = new Ray(spawnAmmoPoint.position, spawnAmmoPoint.forward);

			if (shotGunEffect)
			{
				for (int i = 0; i < shotGunParticle; i++)
				{
					Vector3 dir = ray.direction;
					if (isRuning)
					{
						dir.x += Random.Range(-accuracyRunnig, accuracyRunnig);
						dir.y += Random.Range(-accuracyRunnig, accuracyRunnig);
						dir.z += Random.Range(-accuracyRunnig, accuracyRunnig);
					}
					else
					{
						dir.x += Random.Range(-accuracy, accuracy);
						dir.y += Random.Range(-accuracy, accuracy);
						dir.z += Random.Range(-accuracy, accuracy);
					}
					// dir already holds ray.direction, so the ray aims along twice the aim plus
					// the random offset, which the Ray normalizes; with accuracy 1 each axis
					// shifts up to ±1 against an aim of length 2.
					Ray rayParticle = new Ray(ray.origin, ray.direction + dir);
					ammoShot.OnShot(rayParticle, audioSource, spawnAmmoPoint, mainCameraAngles, layerMask.value);
					PlayShot();
				}
			}
			else
			{
				Vector3 dir = ray.direction;
				if (isRuning)
				{
					dir.x += Random.Range(-accuracyRunnig, accuracyRunnig);
					dir.y += Random.Range(-accuracyRunnig, accuracyRunnig);
					dir.z += Random.Range(-accuracyRunnig, accuracyRunnig);
				}
				else
				{
					dir.x += Random.Range(-accuracy, accuracy);
					dir.y += Random.Range(-accuracy, accuracy);
					dir.z += Random.Range(-accuracy, accuracy);
				}
				ray.direction += dir;
				ammoShot.OnShot(ray, audioSource, spawnAmmoPoint, mainCameraAngles, layerMask.value);
				PlayShot();
			}
				

			// Ammo drops by one per Shot call, even when shotGunEffect fires many rays.
			if (!isInfinityAmmo)
			{
				ammo--;
				if (textAmmoCount)
					textAmmoCount.text = ammo.ToString();
			}
		}
		else
		{
			Reload();
		}
	}

	// Called when the player picks up extra ammo
	public void AddAmmo(int addAmmo)
	{
		allAmmo += addAmmo;
		if (allAmmo > maxAmmo)
			allAmmo = maxAmmo;
		
		// A pickup starts a reload at once if the magazine isn't full and no reload is running.
		if (!isTimeReload && ammo < maxAmmoInMagazine && allAmmo > 0)
			Reload();

		PlayGetWeapon();
	}

	public void Reload()
	{
		if (isTimeReload)
			return;

		// Starts only when there is ammo in reserve. Ammo moves later in Update, after timeReload.
		if (allAmmo > 0)
		{
			gunAnimator.SetBool("reload", true);
			isTimeReload = true;
			PlayReload();
		}
	}

	public void SetActive(bool state)
	{
		gui_gun.SetActive(state);
		foreach (GameObject g in meshRenderer_gun)
			g.SetActive(state);

		if (state)
			textAmmoCount.text = ammo.ToString();
	}

	public void Update()
	{
		if (isShot)
		{
			lastTimeSingleShotGun += Time.deltaTime;
			if (lastTimeSingleShotGun >= timeSingleShotGun)
			{
				lastTimeSingleShotGun = 0;

				countShooting++;
				// Example: whileShote 3 gives the shot from Shot plus two here, one per
				// timeSingleShotGun, then clears isShot on the third step; whileShote 1 is just a
				// cooldown.
				if (countShooting >= whileShote)
				{
					isShot = false;
					countShooting = 0;
					gunAnimator.SetBool("shot", false);
					if (secondAtatck)
						gunAnimator.SetBool("shot2", false);
				}
				else if (ammo > 0)
				{
					// Burst follow-ups get no spread and pass the camera's euler angles, or zero
					// angles when there is no camera.
					Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
					Ray ray;
					if (mainCamera)
						ray = mainCamera.ScreenPointToRay(screenCenter);
					else
						ray = new Ray(spawnAmmoPoint.position, spawnAmmoPoint.forward);

					if(mainCamera == null)
						ammoShot.OnShot(ray, audioSource, spawnAmmoPoint, Vector3.zero, layerMask.value);
				    else
						ammoShot.OnShot(ray, audioSource, spawnAmmoPoint, mainCamera.transform.eulerAngles, layerMask.value);
					
					if (!isInfinityAmmo)
						ammo--;
					if (textAmmoCount)
						textAmmoCount.text = ammo.ToString();
				}

				// Running dry ends the shot at once and requests a reload, which starts only if
				// the reserve holds ammo.
				if (ammo == 0)
				{
					isShot = false;
					countShooting = 0;
					gunAnimator.SetBool("shot", false);
					if (secondAtatck)
						gunAnimator.SetBool("shot2", false);
					Reload();
				}
			}
		}
		else if (isTimeReload)
		{
			lastTimeReload += Time.deltaTime;
			if (lastTimeReload >= timeReload)
			{
				lastTimeReload = 0;

				isTimeReload = false;
				gunAnimator.SetBool("reload", false);
				// The load is capped by the reserve when the reload finishes. Example: ammo 4, magazine
				// 12, reserve 50 gives 12 in the magazine and 42 in reserve; reserve 5 gives 9 and 0.
				int loadAmmo = maxAmmoInMagazine - ammo;
				if (loadAmmo > allAmmo)
					loadAmmo = allAmmo;
				if (loadAmmo > 0)
				{
					allAmmo -= loadAmmo;
					ammo += loadAmmo;
					textAmmoCount.text = ammo.ToString();
				}
			}
		}
	}
}
