// Stand-ins for the three Standard Assets types the game's scripts use: CrossPlatformInputManager
// (the joystick axes the host sets), FirstPersonController (holds isAim; it does not walk, the host
// places the player) and AICharacterControl (sends its NavMeshAgent to the player and hands the
// agent's move to the bot's character, BotAnimator). Compiled with the game's scripts, as Unity
// compiles Standard Assets with a project. Not the Standard Assets' code.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out float value) ? value : 0;
        public static void SetAxis(string name, float value) => s_Axes[name] = value;
    }
}

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public bool isAim;
    }
}

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class AICharacterControl : MonoBehaviour
    {
        Transform target;

        void Start()
        {
            target = GameObject.FindWithTag("Player").transform;
        }

        void Update()
        {
            var agent = GetComponent<NavMeshAgent>();
            agent.SetDestination(target.position);
            GetComponent<BotAnimator>().Move(agent.desiredVelocity);
        }
    }
}
