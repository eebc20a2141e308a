using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using EnemiesExpanded;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the plug-in once as the host does; each test's bodies leave the world after it.</summary>
public abstract class HostTest : IDisposable
{
    protected static readonly ContentPack Pack;
    readonly List<GameObject> spawned = new List<GameObject>();

    static HostTest()
    {
        Chainloader.LoadPlugins(typeof(EnemiesExpandedPlugin).Assembly);
        ContentManager.LoadContent();
        Pack = ContentManager.allLoadedContentPacks.Single(p => p.identifier == EnemiesExpandedPlugin.MODUID);
    }

    protected GameObject Spawn(string bodyName, TeamIndex team, Vector3 position)
    {
        GameObject body = UnityEngine.Object.Instantiate(BodyCatalog.FindBodyPrefab(bodyName));
        body.GetComponent<TeamComponent>().teamIndex = team;
        body.transform.position = position;
        spawned.Add(body);
        return body;
    }

    /// <summary>A tick at the origin facing +z, past its spawn state.</summary>
    protected GameObject FlyingTick()
    {
        GameObject tick = Spawn("TickBody", TeamIndex.Monster, Vector3.zero);
        Steps(1.8f);
        return tick;
    }

    /// <summary>A live sphere collider on a layer, such as a wall or water.</summary>
    protected GameObject Sphere(int layer, Vector3 position, float radius)
    {
        var sphere = new GameObject("sphere") { layer = layer };
        sphere.transform.position = position;
        sphere.AddComponent<SphereCollider>().radius = radius;
        spawned.Add(sphere);
        return sphere;
    }

    /// <summary>Holds the grab input for one skill use, as the AI's Grab driver would.</summary>
    protected static void Grab(GameObject tick)
    {
        tick.GetComponent<InputBankTest>().skill1.down = true;
        Simulation.Step(3);
        tick.GetComponent<InputBankTest>().skill1.down = false;
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not near {expected}");

    protected static void Steps(float seconds) => Simulation.Step((int)Math.Round(seconds * 60));
    protected static EntityStateMachine Machine(GameObject body, string name) => EntityStateMachine.FindByCustomName(body, name);
    protected static T Component<T>(GameObject body) => body.GetComponent<T>();

    public void Dispose()
    {
        foreach (GameObject body in spawned) UnityEngine.Object.Destroy(body);
    }
}
