/*
 * Builds small scenes in code, calls Engine.Load, then steps them with Engine.Frame or Engine.Run
 * and checks active and enabled flags, parents, positions and the destroyed-equals-null rule of
 * Object's ==. Each test starts with Engine.Reset, because every GameObject constructor adds the
 * object to the shared Engine.objects list. The collision test reaches a non-public context-menu
 * method through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 13, 15 and 16: TimeManager's modes, JamBullet and CreateCollisions, on the engine stand-in.
public class HelperTests
{
    /// <summary>
    /// The inactive child is what the child-activating modes are expected to switch on. The mode is
    /// assigned after AddComponent, which wakes a Behaviour at once only when Engine.loaded is set;
    /// these tests call Engine.Load after building.
    /// </summary>
    static TimeManager Timed(TimeManager.TypeBehavior mode, GameObject parent = null)
    {
        var go = new GameObject(mode.ToString());
        go.transform.parent = parent?.transform;
        var child = new GameObject("Child");
        child.transform.parent = go.transform;
        child.SetActive(false);
        var timeManager = go.AddComponent<TimeManager>();
        timeManager.typeBehavior = mode;
        return timeManager;
    }

    [Fact]
    public void TimeManagerAppliesEachModeAfterCloseTime()
    {
        Engine.Reset();
        var disable = Timed(TimeManager.TypeBehavior.Disable);
        var destroy = Timed(TimeManager.TypeBehavior.Destroy);
        var parentOfDestroyParent = new GameObject("Parent");
        Timed(TimeManager.TypeBehavior.DestroyParent, parentOfDestroyParent);
        var activeChildsAndDisableSelft = Timed(TimeManager.TypeBehavior.ActiveChildsAndDisableSelft);
        var parent = new GameObject("TimedParent");
        var parentTimer = parent.AddComponent<TimeManager>();
        parentTimer.enabled = false;
        var disableAndDisableParent = Timed(TimeManager.TypeBehavior.DisableAndDisableParent, parent);
        var activeChilds = Timed(TimeManager.TypeBehavior.ActiveChilds);
        var disableAndDisableSelf = Timed(TimeManager.TypeBehavior.DisableAndDisableSelf);
        Engine.Load();

        // 0.98 is just short of the change and 0.04 more is just past it, so each mode must act
        // between run totals of 0.98 and 1.02.
        Engine.Run(0.98f);
        Assert.True(disable.gameObject.activeSelf && destroy != null && parentOfDestroyParent != null);
        Engine.Run(0.04f);
        Assert.False(disable.gameObject.activeSelf);
        // Destroyed objects compare equal to null through Object's ==, so these check that Destroy
        // and DestroyParent acted.
        Assert.True(destroy == null && parentOfDestroyParent == null);
        Assert.True(activeChildsAndDisableSelft.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(activeChildsAndDisableSelft.enabled);
        Assert.False(disableAndDisableParent.gameObject.activeSelf || parent.activeSelf);
        Assert.True(parentTimer.enabled);
        Assert.False(disableAndDisableSelf.gameObject.activeSelf || disableAndDisableSelf.enabled);

        var child = activeChilds.transform.GetChild(0).gameObject;
        Assert.True(child.activeSelf);
        child.SetActive(false);
        // With the child switched off again, another 1.04 is expected to turn it back on while the
        // timer stays enabled.
        Engine.Run(1.04f);
        Assert.True(child.activeSelf && activeChilds.enabled);
    }

    [Fact]
    public void JamBulletSticksToWhatItHits()
    {
        Engine.Reset();
        var wall = new GameObject("Wall");
        wall.AddComponent<Collider>();
        // The wall's default unit box spans x 4.5 to 5.5; the bullet's 0.1 box at the origin spans
        // -0.05 to 0.05, so the first frame has no contact.
        wall.transform.position = new Vector3(5, 0, 0);
        var bullet = new GameObject("Bullet");
        bullet.AddComponent<JamBullet>();
        bullet.AddComponent<Collider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        Engine.Load();
        Engine.Frame();
        Assert.Null(bullet.transform.parent);
        Assert.NotNull(bullet.GetComponent<Rigidbody>());

        // At x 4.5 the bullet spans 4.45 to 4.55 and overlaps the wall from 4.5; the parent setter
        // keeps world position, so the bullet stays at (4.5, 0, 0).
        bullet.transform.position = new Vector3(4.5f, 0, 0);
        Engine.Frame();
        Assert.Same(wall.transform, bullet.transform.parent);
        Assert.Equal(new Vector3(4.5f, 0, 0), bullet.transform.position);
    }

    [Fact]
    public void CreateCollisionsContextMenuCopiesThePrefabOncePerChild()
    {
        Engine.Reset();
        var barricades = new GameObject("Barricades");
        var creator = barricades.AddComponent<CreateCollisions>();
        creator.goPrefabCollisions = new GameObject("CollisionPrefab");
        creator.goPrefabCollisions.AddComponent<Collider>();
        creator.parenttransform = new GameObject("Collisions").transform;
        for (int i = 0; i < 2; i++)
        {
            var barricade = new GameObject("Barricade");
            barricade.transform.parent = barricades.transform;
            barricade.transform.position = new Vector3(i * 3, 0, 1);
            barricade.transform.eulerAngles = new Vector3(0, 90 * i, 0);
        }

        // Single throws unless exactly one non-public instance method carries a ContextMenu with
        // this item text; Invoke with null passes no arguments.
        var command = typeof(CreateCollisions).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == "Создать коллизии");
        command.Invoke(creator, null);

        var copies = creator.parenttransform;
        Assert.Equal(2, copies.childCount);
        // Children keep the order they were added in, so child 1 copies the second barricade at
        // (3, 0, 1), turned 90 degrees about y.
        Assert.Equal(new Vector3(3, 0, 1), copies.GetChild(1).position);
        Assert.Equal(90, copies.GetChild(1).eulerAngles.y, 3);
        Assert.NotSame(creator.goPrefabCollisions, copies.GetChild(0).gameObject);
        Assert.NotNull(copies.GetChild(0).GetComponent<Collider>());
    }
}
