/*
 * Resolves one hitscan shot. OnShot raycasts along the ray and uses IsPlayerCollider to find the
 * Player or Bot to damage and whether the hit was on the head. It uses IsBot to choose a blood
 * effect or a plain impact effect from the pools. Knife shots also play a sound picked by the tag
 * of what they hit. The impact effect closes when the tracer would arrive.
 */
using System;
using UnityEngine;
public class AmmoShot  : MonoBehaviour {
	[Serializable]
	public class SoundData
	{
		public AudioClip sound;
		public string tag;

		/// <summary>
		/// Returns true and plays the clip only when the collider's tag matches exactly.
		/// </summary>
		public bool TryPlayFromCollider(Collider collider, AudioSource audioSource)
		{
			if ( collider.tag == tag)
			{
				audioSource.clip = sound;
				audioSource.Play();
				return true;
			}
			return false;
		}
	}
		
	public SoundData[] soundData;
	public AudioClip sound_miss;
	public Transform trSpawnPoint;
	public float maxDistanceShot = 500f;
	public float multipleSpeed = 1f;
	public PoolGameObject bullet;
	public bool isUseFlashShotEffect = false;
	public PoolGameObject flashShot;
	public PoolGameObject flashHit;
	public PoolGameObject bloodHit;
	public int damage = 20;
	public int damageHead = 40;
	public bool isKnife;

	/// <summary>
	/// Each match restarts the source, so the last matching entry is the one heard; the miss clip
	/// plays only if no entry matched.
	/// </summary>
	void PlaySoundFromShot(Collider collider, AudioSource audioSource)
	{
		var isPlayed = false;
		foreach (var item in soundData) 
		{
			if ( item.TryPlayFromCollider(collider, audioSource) )
			{
				isPlayed = true;
			}
		}

		if ( isPlayed == false)
		{
			audioSource.clip = sound_miss;
			audioSource.Play();
		}
	}

	public void OnShot (Ray ray, AudioSource audioSource, Transform argTrSpawnPoint, Vector3 mainCameraEulerAngles, int layerMask)
	{
		// The argument overwrites the stored spawn point, and later shots keep using it.
		trSpawnPoint = argTrSpawnPoint;
		Player player = null;
		Vector3 pointHit = Vector3.zero;
		RaycastHit rc;
		Vector3 targetPoint = ray.GetPoint(maxDistanceShot);
		  
		bool isHeadShot = false;

		var isHit = Physics.Raycast (ray, out rc, maxDistanceShot, layerMask);

		if (isHit)
		{
			targetPoint = rc.point;
			if (IsPlayerCollider(rc.collider, out player, out isHeadShot))
			{
				pointHit = targetPoint;
				if (isKnife)
				{
					PlaySoundFromShot(rc.collider, audioSource);
				}
			} 
			else
			{
				pointHit = targetPoint;
				if (isKnife)
				{
					PlaySoundFromShot(rc.collider, audioSource);
				}
			} 
		} 
		else
		{
			// A knife that hits nothing returns with no effect, sound or damage.
			if (isKnife)
			{
				return;
			}
			pointHit = targetPoint;
		} 

		float distanceShot = Vector3.Distance(trSpawnPoint.position, pointHit);
		// Moves the impact point 0.1 units back along the ray, so the effect sits in front of the
		// surface.
		pointHit = ray.GetPoint(distanceShot - 0.1f);

		GameObject objectShot = null;
		if ( bullet != null )
		{
			objectShot = bullet.GetObject( trSpawnPoint.position, Vector3.zero );
		}
		GameObject objectShotFlash = null;
		if ( isUseFlashShotEffect )
		{
			objectShotFlash = flashShot.GetObject( trSpawnPoint.position );
		}
		GameObject objectHit = null;
		// On a miss rc.collider is null, so IsBot returns false and the plain flash is used.
		if ( IsBot(rc.collider) )
		{
			objectHit = bloodHit.GetObject( trSpawnPoint.position );
			objectHit.transform.GetChild(0).eulerAngles = mainCameraEulerAngles;
		} 
		else 
		{
			objectHit = flashHit.GetObject( trSpawnPoint.position );
		}

		if ( isUseFlashShotEffect )
		{
			objectShotFlash.transform.position = trSpawnPoint.position;
			objectShotFlash.SetActive(true);
		}
		AmmoFly ammoFly = null;
		if ( bullet != null )
		{
			ammoFly = objectShot.transform.GetChild(0).GetComponent<AmmoFly>();
			ammoFly.endPoint = targetPoint;
			ammoFly.transform.position = trSpawnPoint.position;
			ammoFly.transform.eulerAngles = trSpawnPoint.eulerAngles;
			ammoFly.eulerAngles = trSpawnPoint.eulerAngles;
			objectShot.SetActive(true);
		}
	
		objectHit.transform.position = pointHit;
		if ( bullet == null )
		{
			// Without a bullet there is no flight time, so the effect closes after 0.1 seconds.
			objectHit.GetComponent<TimeManager>().closeTime = 0.1f;
		}
		else 
		{
			// The effect lives as long as the bullet flies: 100 units at speed 200 and multiplier
			// 1 gives 0.5 seconds.
			float timeLive = distanceShot / (ammoFly.speed * multipleSpeed);
			objectHit.GetComponent<TimeManager>().closeTime = timeLive;
		}
		objectHit.SetActive(true);
		
		// Head hits deal damageHead and other hits deal damage, which are 40 and 20 by default.
		if (player != null)
		{
			if (isHeadShot == true)
			{
				player.Damage(damageHead);
			}
			else
			{
				player.Damage(damage);
			}
		}
	}

	/// <summary>
	/// Only the Player tag returns true, yet the Bot, Head and Damage tags still fill player with
	/// the Bot, and OnShot then damages it.
	/// </summary>
	bool IsPlayerCollider(Collider argCollider, out Player player, out bool isHeadShot)
	{
		bool isPlayer = false;
		isHeadShot = false;
		player = null;
		if ( argCollider.CompareTag("Player") )
		{
			isPlayer = true;
			player = argCollider.GetComponent<Player>();
			isHeadShot = false;
		}
		else if ( argCollider.CompareTag("Bot") )
		{
			isPlayer = false;
			player = argCollider.GetComponent<Bot>();
			isHeadShot = false;
		}
		else if ( argCollider.CompareTag("Head") )
		{
			isPlayer = false;
			player = argCollider.GetComponentInParent<Bot>();
			isHeadShot = true;
		}
		else if ( argCollider.CompareTag("Damage") )
		{
			isPlayer = false;
			player = argCollider.GetComponentInParent<Bot>();
			isHeadShot = false;
		}
		return isPlayer;
	}

	bool IsBot(Collider argCollider)
	{
		if ( argCollider == null) 
		{
			return false;
		}
		return argCollider.CompareTag("Bot") || argCollider.CompareTag("Head");
	}
}
