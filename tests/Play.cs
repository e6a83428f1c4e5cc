using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The engine stand-in is one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // The example's scene, its zombie generator off, with the weapon of this index drawn.
    public static Scene Ready(int weapon)
    {
        var s = Scene.Build();
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        s.zombies.createGenerator = false;
        Engine.Frame();
        for (int i = 0; i < weapon; i++)
        {
            s.weapons.NextWeapon();
            Engine.Run(3.5f);
        }
        return s;
    }

    // A zombie from the scene's own pool, straight ahead of the player.
    public static Bot Zombie(Scene s, float z, float y = 0) =>
        s.zombies.GetObject(new Vector3(0, y, z), Vector3.zero, true).GetComponent<Bot>();

    public static GameObject Child(PoolGameObject pool) => pool.transform.GetChild(0).gameObject;
}
