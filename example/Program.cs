// The start: does the host's part for the plug-in, as BepInEx and the game would, on the
// stand-in host, and prints what comes back.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using EnemiesExpanded;
using EnemiesExpanded.Enemies.Referables;
using EntityStates;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Localization;
using UnityEngine;

// BepInEx adds the plug-in (Awake runs); the game gathers and loads the content packs.
Chainloader.LoadPlugins(typeof(EnemiesExpandedPlugin).Assembly);
// LoadContent gathers only providers subscribed to collectContentPackProviders when it runs, so
// the plug-in must be loaded first for its pack to be built.
ContentManager.LoadContent();

// Single throws unless exactly one loaded pack has the plug-in's MODUID, so a missing or doubled
// pack stops the run here.
ContentPack pack = ContentManager.allLoadedContentPacks.Single(p => p.identifier == EnemiesExpandedPlugin.MODUID);
Console.WriteLine($"Content pack {pack.identifier}:");
Console.WriteLine("  bodies: " + string.Join(", ", pack.bodyPrefabs.Select(b => b.name)));
Console.WriteLine("  masters: " + string.Join(", ", pack.masterPrefabs.Select(m => m.name)));
Console.WriteLine("  projectiles: " + string.Join(", ", pack.projectilePrefabs.Select(p => p.name)));
Console.WriteLine("  unlockables: " + string.Join(", ", pack.unlockableDefs.Select(u => u.cachedName)));
Console.WriteLine("  skill defs: " + string.Join(", ", pack.skillDefs.Select(s => s.skillName)));
Console.WriteLine("  skill families: " + string.Join(", ", pack.skillFamilies.Select(f => f.name)));
Console.WriteLine("  entity states: " + string.Join(", ", pack.entityStateTypes.Select(t => t.Name)));
Console.WriteLine("  buffs: " + string.Join(", ", pack.buffDefs.Select(b => b.name)));
Console.WriteLine("  effects: " + string.Join(", ", pack.effectDefs.Select(e => e.prefab.name)));
Console.WriteLine("  sound events: " + string.Join(", ", pack.networkSoundEventDefs.Select(s => s.eventName)));
Console.WriteLine($"Config [Enemies] Enable Thqwarp = {EnemiesExpandedConfig.enableThqwarp.Value}");

// The director builds each stage's monster cards.
foreach (string stage in new[] { "lakes", "village", "meridian" })
{
    Console.WriteLine($"Stage {stage} monster cards:");
    // Each stage name is passed as it stands, and a category with no cards prints no lines.
    foreach (DirectorCardCategorySelection.Category category in ClassicStageInfo.BuildMonsterCards(stage).categories)
        foreach (DirectorCard card in category.cards)
            Console.WriteLine($"  {category.name}: {card.spawnCard.name} cost {card.spawnCard.directorCreditCost} weight {card.selectionWeight}");
}

GameObject tickPrefab = BodyCatalog.FindBodyPrefab("TickBody");
CharacterBody tickBody = tickPrefab.GetComponent<CharacterBody>();
Console.WriteLine("Texts:");
Console.WriteLine("  name: " + Language.GetString(tickBody.baseNameToken));
Console.WriteLine("  subtitle: " + Language.GetString(tickBody.subtitleNameToken));
Console.WriteLine("  family: " + Language.GetString(EnemyExpandedAssets.tickFamily.selectionChatString));
// Single() also throws unless the pack holds exactly one unlockable.
Console.WriteLine("  log unlock: " + Language.GetString(pack.unlockableDefs.Single().nameToken));
// The lore token comes from the name token, so X_NAME gives X_LORE; Replace changes every _NAME in
// it. Only the text before the first line break is printed.
Console.WriteLine("  lore: " + Language.GetString(tickBody.baseNameToken.Replace("_NAME", "_LORE")).Split('\n')[0]);

// A tick spawns beside an enemy of another team, and its grab input is held as its AI would.
GameObject enemy = UnityEngine.Object.Instantiate(BodyCatalog.FindBodyPrefab("BeetleBody"));
// Putting the beetle on Player makes it an enemy to a tick on any other team.
enemy.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
enemy.transform.position = new Vector3(0, 0, 8);
GameObject tick = UnityEngine.Object.Instantiate(tickPrefab);
// Held down for the whole run and never released, so the grab skill is requested on every step.
tick.GetComponent<InputBankTest>().skill1.down = true;

EntityStateMachine[] machines = tick.GetComponents<EntityStateMachine>();
// seen[i] holds the last state printed for machines[i]. It starts null, so each machine's first
// non-null state is printed on the step it appears.
var seen = new EntityState[machines.Length];
HealthComponent enemyHealth = enemy.GetComponent<HealthComponent>();
Console.WriteLine($"Spawned {tick.name} beside {enemy.name} (health {enemyHealth.health}); stepping 6 s at {1 / Time.fixedDeltaTime:0} steps a second:");
// The loop ends after 360 steps, which is 6 s at a 1/60 s step, or as soon as the tick is
// destroyed, since a destroyed Unity object tests false.
for (int frame = 1; frame <= 360 && tick; frame++)
{
    Simulation.Step();
    for (int i = 0; i < machines.Length; i++)
    {
        if (machines[i].state == seen[i]) continue;
        seen[i] = machines[i].state;
        // The time shown is the end of that step: frame 1 at a 1/60 s step prints 0.017s.
        Console.WriteLine($"  {frame * Time.fixedDeltaTime:0.000}s {machines[i].customName}: {seen[i].GetType().Name}");
    }
}
// Read after the last step, so this shows all damage the beetle took during the run.
Console.WriteLine($"Enemy health: {enemyHealth.health} of {enemy.GetComponent<CharacterBody>().maxHealth}");
