/*
 * Tracks health for player and bot objects, and how each reacts is chosen by the object's tag.
 * Damage lowers health. A bot at zero turns off its AI, navigation, animation and collider, sets
 * its ragdoll state and adds to a kill count shared by all instances. The player at zero switches
 * to the death camera animation and reports a loss after three seconds. Update runs a seven-second
 * blinking period, during which damage is ignored, and otherwise times the camera's damage flag.
 * Replay is subscribed in Start for the player only; it restores full health, starts blinking and
 * gives control back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.Characters.ThirdPerson;

public class Player : MonoBehaviour
{
    public int health = 125;
    public int maxHealth = 125;

    public RigdollState rigdollState;
    public Blinking blinking;
    public Text txtHealth;
    public FirstPesonAnimator firstPesonAnimator;
    public Animator animatorCamera;
    public RuntimeAnimatorController dieRuntimeAnimatorController;
    public RuntimeAnimatorController noDieRuntimeAnimatorController;

    public float damageTimePlayer = 1f;
    public GameObject[] damageTriggers;

    /// <summary>
    /// Renders as current over max, for example "125/125".
    /// </summary>
    const string m_healthTemp = "{0}/{1}";    
    float lastBlinkingTime;
    float lastTime;
    bool isDamageTime;
    [HideInInspector] public bool isDeath;

    /// <summary>
    /// Static, so every Player instance adds to the same total, and Replay does not reset it.
    /// </summary>
    static int killedZobies;

    public void SetDamageTriggers(bool state)
    {
        foreach (GameObject go in damageTriggers)
            go.SetActive(state);
    }

    void Start()
    {
        UpdateHealth();

        // Only the object tagged Player subscribes, so bots are never reset by a replay.
        if (this.CompareTag("Player"))
        {
            GameMenu.Instance.OnReplaySuccess += Replay;
        }
    }

    void Update()
    {
        // While blinking is on, the damage-flag timer is paused and resumes once blinking ends.
        if (blinking != null && blinking.enabled)
        {
            lastBlinkingTime += Time.deltaTime;

            // The timer goes back to zero when blinking expires, so the next blinking period
            // starts fresh.
            if (lastBlinkingTime > 7.0f)
            {
                lastBlinkingTime = 0.0f;
                blinking.enabled = false;
            }
        }
        else
        {
            if (isDamageTime)
            {
                lastTime += Time.deltaTime;

                // A hit during this window sets isDamageTime again but leaves lastTime as it is,
                // so the window is not extended.
                if (lastTime >= damageTimePlayer)
                {
                    lastTime = 0.0f;
                    isDamageTime = false;

                    animatorCamera.SetBool("IsDamageTime", false);
                }
            }
        }
    }

    void UpdateHealth()
    {
        if (txtHealth != null)
            txtHealth.text = string.Format(m_healthTemp, health, maxHealth);
    }

    public void Damage(int damage)
    {
        // Hits taken while blinking are dropped, not deferred.
        if (blinking != null && blinking.enabled)
            return;

        health -= damage;

        // For example, 20 health and 30 damage gives -10, which is clamped to 0.
        if (health < 0)
            health = 0;

        if (this.CompareTag("Bot"))
        {
            // A dead bot is counted as killed only once.
            if (health <= 0 && !isDeath)
            {
                GetComponent<AICharacterControl>().enabled = false;

                isDeath = true;

                GetComponent<NavMeshAgent>().enabled = false;
                GetComponent<Animator>().enabled = false;
                GetComponent<Collider>().enabled = false;

                SetDamageTriggers(false);

                GetComponent<TimeManager>().enabled = true;
                GetComponent<Rigidbody>().isKinematic = true;

                GetComponent<BotAnimator>().enabled = false;

                killedZobies++;

                // Every bot death after the count passes 1000 calls this again.
                if (killedZobies > 1000)
                    GameMenu.Instance.OnEnd(true, -1, 0);

                rigdollState.state = true;
            }
        }
        else if (this.CompareTag("Player"))
        {
            // After death, further hits do nothing until Replay clears isDeath.
            if (isDeath)
                return;

            if (health <= 0)
            {
                isDeath = true;

                SatMainPlayer(false);
                animatorCamera.SetBool("IsDie", true);
                GetComponent<FirstPersonController>().enabled = false;
                // OnDead is called by name after a delay, which leaves time for the death
                // animation before the loss is reported.
                Invoke("OnDead", 3.0f);
            }
            else
            {
                animatorCamera.SetBool("IsDamageTime", true);
                isDamageTime = true;
            }
        }

        UpdateHealth();
    }

    public void PickItem(int indexWeapon, int count)
    {
        // Index 0 is a medkit, and count is the health it restores; any other index adds ammo for
        // that weapon.
        if (indexWeapon == 0)
            PickMedKit(count);
        else
            firstPesonAnimator.AddAmmo(indexWeapon, count);
    }
    
    public void PickMedKit(int count)
    {
        health += count;

        // For example, 100 + 50 gives 150, which is clamped to 125 when maxHealth is 125.
        if (health > maxHealth)
            health = maxHealth;

        UpdateHealth();
    }

    void Replay()
    {
        health = maxHealth;
        UpdateHealth();

        // Blinking grants seven seconds of invulnerability after a replay.
        blinking.enabled = true;

        SatMainPlayer(true);
        isDeath = false;

        GetComponent<FirstPersonController>().enabled = true;
    }

    void OnDead()
    {
        GameMenu.Instance.OnEnd(false, -1, 0);
    }

    void SatMainPlayer(bool state)
    {
        {
            // Looks the player up by tag instead of using this object, so it acts on whichever
            // object has that tag.
            FirstPersonController fpc = GameObject.FindWithTag("Player").GetComponent<FirstPersonController>();

            if (fpc)
                fpc.enabled = state;

            if (firstPesonAnimator != null)
                firstPesonAnimator.enabled = state;

            if(state)
            {
                // The controller is replaced only when a different one is assigned, and IsDie is
                // cleared before the swap.
                if (animatorCamera.runtimeAnimatorController != noDieRuntimeAnimatorController)
                {
                    animatorCamera.SetBool("IsDie", false);
                    animatorCamera.runtimeAnimatorController = noDieRuntimeAnimatorController;
                }

                animatorCamera.SetBool("IsDamageTime", false);
            }
            else
            {
                if (animatorCamera.runtimeAnimatorController != dieRuntimeAnimatorController)
                {
                    animatorCamera.SetBool("IsDamageTime", false);
                    animatorCamera.runtimeAnimatorController = dieRuntimeAnimatorController;
                }

                // Set after any swap, so the flag lands on the controller that is now active.
                animatorCamera.SetBool("IsDie", true);
            }
        }
    }
}
