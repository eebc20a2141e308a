/*
 * Defines one enemy as a subclass that supplies names, stats, renderer materials and rewards, and
 * builds it in a fixed order. Initialize records the object as the class's shared instance, loads
 * the asset bundle, then calls InitializeCharacter, which makes the body prefab, attaches the
 * bundle's model and registers the body. The base Initialize does not call SetupDeathRewards or
 * the abstract steps for state machines, skills, skins and master. SetupDeathRewards needs
 * bodyPrefab to be set first. The small classes below carry the data these members return.
 */
using RoR2;
using UnityEngine;

namespace EnemiesExpanded.Modules.Characters
{
    /// <summary>
    /// One enemy: Initialize loads its bundle and builds it through InitializeCharacter, which a
    /// subclass extends with its machines, skills, skins and master.
    /// </summary>
    public abstract class CharacterBase<T> where T : CharacterBase<T>, new()
    {
        /// <summary>
        /// Each closed type CharacterBase&lt;T&gt; has its own copy of this field, so each
        /// character class keeps one instance. It stays null until Initialize runs.
        /// </summary>
        public static T instance;

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string modelPrefabName { get; }
        public abstract BodyInfo bodyInfo { get; }
        public abstract PostDeathRewards deathRewards { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public virtual void Initialize()
        {
            // The cast gives null unless the running object is a T, as it is when a class names
            // itself as T.
            instance = this as T;
            // This is loaded before InitializeCharacter because that method reads the model prefab
            // from this bundle.
            assetBundle = Asset.LoadAssetBundle(assetBundleName);
            InitializeCharacter();
        }

        /// <summary>
        /// Builds the body prefab from bodyInfo with the bundle's model and registers it.
        /// </summary>
        public virtual void InitializeCharacter()
        {
            // bodyPrefab is assigned first because the next lines read components from it. The
            // model object is then taken from the component that SetupCharacterModel returns.
            bodyPrefab = Prefabs.CreateBodyPrefab(bodyInfo);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            prefabCharacterModel = Prefabs.SetupCharacterModel(bodyPrefab, assetBundle.LoadAsset<GameObject>(modelPrefabName), customRendererInfos);
            characterModelObject = prefabCharacterModel.gameObject;
            Content.AddBodyPrefab(bodyPrefab);
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();

        /// <summary>
        /// Puts deathRewards on the body prefab.
        /// </summary>
        public void SetupDeathRewards()
        {
            PostDeathRewards rewards = deathRewards;
            DeathRewards bodyRewards = bodyPrefab.GetComponent<DeathRewards>();
            // Unity's bool conversion is false for a missing component, so a component is added
            // only when none exists. A second call overwrites the values instead of adding another
            // component.
            if (!bodyRewards)
            {
                bodyRewards = bodyPrefab.AddComponent<DeathRewards>();
            }
            bodyRewards.goldReward = rewards.gold;
            bodyRewards.expReward = rewards.exp;
            bodyRewards.logUnlockableDef = rewards.logDef;
        }
    }

    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;

        /// <summary>
        /// The game's body is found by this name with "Body" added.
        /// </summary>
        public string bodyNameToClone;

        public Texture characterPortrait;
        public Color bodyColor;
        public GameObject crosshair;
        public GameObject podPrefab;

        public float maxHealth;
        public float healthRegen;
        public float armor;
        public float moveSpeed;
        public int jumpCount;

        public string idleSound;
        public string deathSound;
    }

    public class CustomRendererInfo
    {
        public string childName;
        public Material material;
    }

    public class PostDeathRewards
    {
        public uint gold;
        public uint exp;
        public UnlockableDef logDef;
    }

    /// <summary>
    /// A stage by its scene name, with the number Director's lists give it.
    /// </summary>
    public class StageSpawnInfo
    {
        private readonly string stageName;
        private readonly int minimumStageCompletions;

        public StageSpawnInfo(string stageName, int minimumStageCompletions)
        {
            this.stageName = stageName;
            this.minimumStageCompletions = minimumStageCompletions;
        }

        public string GetStageName()
        {
            return stageName;
        }
    }
}
