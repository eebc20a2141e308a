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

    protected static void Steps(float seconds) => Simulation.Step((int)Math.Round(seconds * 60));
    protected static EntityStateMachine Machine(GameObject body, string name) => EntityStateMachine.FindByCustomName(body, name);
    protected static T Component<T>(GameObject body) => body.GetComponent<T>();

    public void Dispose()
    {
        foreach (GameObject body in spawned) UnityEngine.Object.Destroy(body);
    }
}
