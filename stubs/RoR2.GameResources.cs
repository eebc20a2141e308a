// Stand-in for the game's own assets (host): the few prefabs and defs that the plug-in clones
// or reads, built in code with just the parts their callers touch. Any other address gives a
// blank placeholder named after it. Their numbers are the stand-in's own.
using EntityStates;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    internal static class GameResources
    {
        static readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();

        internal static T Load<T>(string key) where T : UnityEngine.Object
        {
            if (!loaded.TryGetValue(key, out UnityEngine.Object asset))
            {
                // Unity's Resources.Load gives null for a path it does not hold, so callers here
                // never meet a null load.
                asset = Build(key) ?? (typeof(T) == typeof(GameObject) ? new GameObject(key, false) : (UnityEngine.Object)Activator.CreateInstance(typeof(T)));
                asset.name = asset.name ?? key;
                loaded[key] = asset;
            }
            return (T)asset;
        }

        static UnityEngine.Object Build(string key)
        {
            switch (key)
            {
                case "Prefabs/CharacterBodies/WispBody": return Body("WispBody", 35, 3.5f, 7, null);
                case "Prefabs/CharacterBodies/BeetleBody": return Body("BeetleBody", 80, 2, 6, "Head");
                case "BuffDefs/HiddenInvincibility":
                    var buff = ScriptableObject.CreateInstance<BuffDef>();
                    buff.iconSprite = new Sprite { name = "texBuffHiddenInvincibility" };
                    return buff;
                case "Prefabs/CharacterMasters/WispMaster":
                    var master = new GameObject("WispMaster", false);
                    master.AddComponent<CharacterMaster>().bodyPrefab = Load<GameObject>("Prefabs/CharacterBodies/WispBody");
                    master.AddComponent<BaseAI>();
                    master.AddComponent<AISkillDriver>().customName = "ChaseAndShoot";
                    return master;
                case "Prefabs/Projectiles/CommandoGrenadeProjectile":
                    var grenade = new GameObject("CommandoGrenadeProjectile", false);
                    ProjectileController controller = grenade.AddComponent<ProjectileController>();
                    controller.ghostPrefab = new GameObject("CommandoGrenadeGhost", false);
                    controller.startSound = "Play_commando_M2_grenade_throw";
                    ProjectileImpactExplosion explosion = grenade.AddComponent<ProjectileImpactExplosion>();
                    explosion.blastRadius = 11;
                    explosion.blastDamageCoefficient = 7;
                    explosion.lifetime = 8;
                    return grenade;
                case "RoR2/Base/MixEnemy/dccsMixEnemy.asset": return MonsterCategories();
            }
            return null;
        }

        internal static DirectorCardCategorySelection MonsterCategories()
        {
            var selection = ScriptableObject.CreateInstance<DirectorCardCategorySelection>();
            selection.categories = new[] { "BasicMonsters", "Minibosses", "Champions" }
                .Select(c => new DirectorCardCategorySelection.Category { name = c, cards = new DirectorCard[0] }).ToArray();
            return selection;
        }

        /// <summary>The game's own content: its bodies.</summary>
        internal static ContentPack GamePack()
        {
            // The game's own content lists every body it ships, not just these two.
            var pack = new ContentPack { identifier = "RoR2" };
            pack.bodyPrefabs.Add(new[] { Load<GameObject>("Prefabs/CharacterBodies/WispBody"), Load<GameObject>("Prefabs/CharacterBodies/BeetleBody") });
            return pack;
        }

        /// <summary>A flying monster body: machines, skills, a model with one hurt box and a child locator.</summary>
        static GameObject Body(string name, float health, float damage, float speed, string headName)
        {
            var body = new GameObject(name, false);
            body.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.baseNameToken = name.ToUpperInvariant().Replace("BODY", "_BODY_NAME");
            characterBody.baseMaxHealth = health;
            characterBody.baseDamage = damage;
            characterBody.baseMoveSpeed = speed;
            characterBody.coreTransform = body.transform;
            body.AddComponent<SphereCollider>();
            body.AddComponent<RigidbodyMotor>().rigid = body.AddComponent<Rigidbody>();
            body.AddComponent<RigidbodyDirection>();
            body.AddComponent<InputBankTest>();
            body.AddComponent<SfxLocator>();
            body.AddComponent<DeathRewards>();

            var modelBase = new GameObject("ModelBase", false);
            modelBase.transform.Attach(body.transform);
            var model = new GameObject("mdl" + name.Replace("Body", ""), false);
            model.transform.Attach(modelBase.transform);
            model.AddComponent<CharacterModel>().body = characterBody;
            model.AddComponent<Animator>();
            var hurtBoxObject = new GameObject("HurtBox", false);
            hurtBoxObject.transform.Attach(model.transform);
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.collider = hurtBoxObject.AddComponent<SphereCollider>();
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            hurtBoxGroup.hurtBoxes = new[] { hurtBox };
            hurtBoxGroup.mainHurtBox = hurtBox;
            var children = new List<ChildLocator.NameTransformPair> { new ChildLocator.NameTransformPair { name = "HurtBox", transform = hurtBoxObject.transform } };
            if (headName != null)
            {
                var head = new GameObject(headName, false);
                head.transform.Attach(model.transform);
                head.transform.localPosition = new Vector3(0, 1, 0.5f);
                children.Add(new ChildLocator.NameTransformPair { name = headName, transform = head.transform });
            }
            model.AddComponent<ChildLocator>().transformPairs = children.ToArray();
            ModelLocator modelLocator = body.AddComponent<ModelLocator>();
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.modelTransform = model.transform;

            HealthComponent healthComponent = body.AddComponent<HealthComponent>();
            hurtBox.healthComponent = healthComponent;
            EntityStateMachine bodyMachine = body.AddComponent<EntityStateMachine>();
            bodyMachine.customName = "Body";
            bodyMachine.initialStateType = bodyMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            EntityStateMachine weaponMachine = body.AddComponent<EntityStateMachine>();
            weaponMachine.customName = "Weapon";
            weaponMachine.initialStateType = weaponMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            CharacterDeathBehavior death = body.AddComponent<CharacterDeathBehavior>();
            death.deathStateMachine = bodyMachine;
            death.deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
            body.AddComponent<SkillLocator>().primary = body.AddComponent<GenericSkill>();
            return body;
        }
    }
}
