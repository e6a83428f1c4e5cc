/*
 * Drives an enemy bot that moves with a NavMeshAgent and attacks on a timed cycle. When the
 * agent's remaining distance drops to distanceAttack, the bot stops and waits predDmageTime. It
 * then sets the Attack animation for damageTime and resumes at its stored speed. OnEnable
 * re-enables its animator, agent, collider, AI control and BotAnimator so a deactivated bot can be
 * reused. A trigger contact with the Player-tagged collider deals 10 damage.
 */
using UnityEngine;

public class Bot : Player
{
	public float distanceAttack = 1;
	public float damageTime = 1;
	public float predDmageTime = 1;

	private Animator m_animator;
	private NavMeshAgent navMeshAgent;
	private float lastDamageTime;
	private float lastDamagePreTime;
	private bool isPreDamage, isDamage;
	private Collider colliderPlayer;
	private float lastSpeed;

	void Awake()
	{
		m_animator = GetComponent<Animator>();
		navMeshAgent = GetComponent<NavMeshAgent>();
	}

	void OnEnable()
	{
		rigdollState.state = false;
		SetDamageTriggers(true);
		GetComponent<Animator>().enabled = true;
		GetComponent<NavMeshAgent>().enabled = true;
		GetComponent<Collider>().enabled = true;
		GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<BotAnimator>().enabled = true;
		isDeath = false;
	}

	void Start()
	{
		colliderPlayer = GameObject.FindWithTag("Player").GetComponent<Collider>();
		// Stored once so the attack cycle can put back the speed it sets to zero during the windup
		// and swing.
		lastSpeed = navMeshAgent.speed;
	}

	void Update()
	{
		if (isDeath)
			return;

		if (isPreDamage)
		{
			lastDamagePreTime += Time.deltaTime;
			if (lastDamagePreTime > predDmageTime)
			{
				lastDamagePreTime = 0;
				m_animator.SetBool("Attack", true);
				isPreDamage = false;
				isDamage = true;
			}
		}
		else if (isDamage)
		{
			lastDamageTime += Time.deltaTime;
			if (lastDamageTime > damageTime)
			{
				lastDamageTime = 0;
				m_animator.SetBool("Attack", false);
				navMeshAgent.speed = lastSpeed;
				isDamage = false;
			}
		}

		if (!isDamage && !isPreDamage)
		{
			// Any exception from the path query deactivates the bot instead of escaping Update.
			try
			{
				// A pending path or a remaining distance of exactly zero does not start an attack.
				if (!navMeshAgent.pathPending && navMeshAgent.remainingDistance != 0)
				{
					if (navMeshAgent.remainingDistance <= distanceAttack)
					{
						isPreDamage = true;
						navMeshAgent.speed = 0;
					}
				}
			}
			catch
			{
				gameObject.SetActive(false);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (colliderPlayer == other)
		{
			other.GetComponent<Player>().Damage(10);
		}
	}	
}
