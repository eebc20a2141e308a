// Stand-in for the game's RoR2 code (host): bodies, health, buffs, skills, hurt boxes, the
// bullseye search, blasts, the director's cards and catalogs. Plain versions of what the plug-in,
// its modules and the example call, computed from their inputs. Not the game's code.
using EntityStates;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum TeamIndex { None = -1, Player, Monster }

    public struct TeamMask
    {
        int mask;
        public static TeamMask AllExcept(TeamIndex team) => new TeamMask { mask = ~(1 << (int)team) };
        public bool HasTeam(TeamIndex team) => (mask & (1 << (int)team)) != 0;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public struct LayerIndex
    {
        public int intVal;
        public int mask => 1 << intVal;
        public static readonly LayerIndex defaultLayer = new LayerIndex { intVal = 0 };
        public static readonly LayerIndex water = new LayerIndex { intVal = 4 };
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex noCollision = new LayerIndex { intVal = 13 };
    }

    public enum HullClassification { Human }
    public enum DamageType { BypassArmor }
    public enum DamageColorIndex { WeakPoint }
    public enum AttackerFiltering { Default, NeverHitSelf }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor;
        public bool canStack, isDebuff;
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
    }

    public class SurvivorDef : ScriptableObject { }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
    }

    public class EffectDef
    {
        public GameObject prefab;
        public EffectDef(GameObject prefab) { this.prefab = prefab; }
    }

    public class EffectComponent : MonoBehaviour
    {
        public bool parentToReferencedTransform;
        public string soundName;
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObject rootObject;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    }

    public class ChildLocator : MonoBehaviour
    {
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
    }

    public class HitBox : MonoBehaviour { }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public Collider collider;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
    }

    public class SfxLocator : MonoBehaviour
    {
        public string deathSound, aliveLoopStart;
    }

    public class DeathRewards : MonoBehaviour
    {
        public uint goldReward, expReward;
        public UnlockableDef logUnlockableDef;
    }

    public class RailMotor : MonoBehaviour { }

    public class CameraTargetParams : MonoBehaviour
    {
        public float fovOverride;
    }

    public struct ButtonState
    {
        public bool down;
    }

    /// <summary>The inputs an AI or a player holds.</summary>
    public class InputBankTest : MonoBehaviour
    {
        public Vector3 moveVector, aimDirection = Vector3.forward;
        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 aimOrigin => transform.position;
    }

    /// <summary>Moves its rigidbody by moveVector (units per second) each fixed step.</summary>
    public class RigidbodyMotor : MonoBehaviour
    {
        public Rigidbody rigid;
        public Vector3 moveVector;
        void FixedUpdate() => rigid.MovePosition(rigid.transform.position + moveVector * Time.fixedDeltaTime);
    }

    public class RigidbodyDirection : MonoBehaviour
    {
        public Vector3 aimDirection = Vector3.forward;
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken, subtitleNameToken;
        public Texture portraitIcon;
        public Color bodyColor;
        public GameObject defaultCrosshairPrefab, preferredPodPrefab;
        public float baseMaxHealth, baseRegen, baseMoveSpeed, baseArmor, baseDamage, baseAttackSpeed = 1, baseCrit;
        public int baseJumpCount;
        public Transform coreTransform;
        public bool isSprinting;

        public float maxHealth, moveSpeed, armor, damage, attackSpeed, crit;
        readonly Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
        readonly Dictionary<BuffDef, float> timedBuffs = new Dictionary<BuffDef, float>();

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public HurtBoxGroup hurtBoxGroup => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<HurtBoxGroup>() : null;
        public Vector3 corePosition => coreTransform ? coreTransform.position : transform.position;
        public Vector3 footPosition => transform.position;

        void Awake() => RecalculateStats();

        /// <summary>Base stats, then the stat hooks of the stat library.</summary>
        public void RecalculateStats()
        {
            // Unlike the game, no level growth or items count here, and of the hook arguments only
            // armorAdd and moveSpeedMultAdd are applied.
            R2API.RecalculateStatsAPI.StatHookEventArgs args = R2API.RecalculateStatsAPI.Collect(this);
            maxHealth = baseMaxHealth;
            damage = baseDamage;
            attackSpeed = baseAttackSpeed;
            crit = baseCrit;
            armor = baseArmor + args.armorAdd;
            moveSpeed = baseMoveSpeed * (1 + args.moveSpeedMultAdd);
        }

        public bool HasBuff(BuffDef buff) => buff != null && buffs.ContainsKey(buff);

        public void AddBuff(BuffDef buff)
        {
            buffs[buff] = buff.canStack && buffs.TryGetValue(buff, out int count) ? count + 1 : 1;
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef buff)
        {
            if (!buffs.TryGetValue(buff, out int count)) return;
            if (count > 1) buffs[buff] = count - 1;
            else buffs.Remove(buff);
            RecalculateStats();
        }

        public void AddTimedBuff(BuffDef buff, float duration)
        {
            timedBuffs[buff] = Math.Max(duration, timedBuffs.TryGetValue(buff, out float left) ? left : 0);
            if (!HasBuff(buff) || buff.canStack) AddBuff(buff);
        }

        void FixedUpdate()
        {
            foreach (BuffDef buff in timedBuffs.Keys.ToArray())
                if ((timedBuffs[buff] -= Time.fixedDeltaTime) <= 0)
                {
                    timedBuffs.Remove(buff);
                    RemoveBuff(buff);
                }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public CharacterBody body;
        public float health;
        bool deathHandled;
        public bool alive => health > 0;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            health = body ? body.maxHealth : 0;
        }

        /// <summary>
        /// Plain subtraction clamped at zero; the game's TakeDamage takes a DamageInfo and applies
        /// armor, shields and barrier, none of which happen here.
        /// </summary>
        internal void TakeDamage(float amount) => health = Math.Max(0, health - amount);

        /// <summary>Once health is gone, the death behaviour runs.</summary>
        void FixedUpdate()
        {
            if (alive || deathHandled) return;
            deathHandled = true;
            GetComponent<CharacterDeathBehavior>()?.OnDeath();
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public SerializableEntityStateType deathState;

        internal void OnDeath()
        {
            if (deathStateMachine) deathStateMachine.SetNextState(deathState.Instantiate());
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        public int stock;
        /// <summary>
        /// Always the family's first variant here, whereas the game uses the variant chosen in the
        /// loadout.
        /// </summary>
        public SkillDef skillDef => _skillFamily && _skillFamily.variants.Length > 0 ? _skillFamily.variants[0].skillDef : null;

        void Start() => stock = skillDef ? skillDef.baseMaxStock : 0;

        /// <summary>With stock enough, asks the skill's machine to take its activation state.</summary>
        public bool ExecuteIfReady()
        {
            SkillDef def = skillDef;
            if (!def || stock < def.requiredStock) return false;
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName);
            if (!machine || !machine.SetInterruptState(def.activationState.Instantiate(), def.interruptPriority)) return false;
            // Stock spent here never comes back, since nothing recharges it, whereas the game
            // refills it over baseRechargeInterval.
            stock -= def.stockToConsume;
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state;
        EntityState nextState;

        void Start() => SetState(initialStateType.Instantiate());

        public void SetNextState(EntityState newNextState) => nextState = newNextState;
        public void SetNextStateToMain() => nextState = mainStateType.Instantiate();

        /// <summary>Refused while the current state asks a higher priority than the one given.</summary>
        public bool SetInterruptState(EntityState newNextState, InterruptPriority priority)
        {
            if (state != null && state.GetMinimumInterruptPriority() > priority) return false;
            nextState = newNextState;
            return true;
        }

        void SetState(EntityState newState)
        {
            nextState = null;
            state?.OnExit();
            state = newState;
            state.outer = this;
            state.OnEnter();
        }

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        void Update() => state?.Update();

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
    }

    public struct CharacterAnimParamAvailability
    {
        /// <summary>
        /// Always default here, whereas the game reads which parameters the animator has.
        /// </summary>
        public static CharacterAnimParamAvailability FromAnimator(Animator animator) => default;
    }

    public class BodyAnimatorSmoothingParameters
    {
        public struct SmoothingParameters
        {
            public float forwardSpeedSmoothDamp, rightSpeedSmoothDamp;
        }
    }

    /// <summary>Splits the move vector into forward and right parts relative to the aim.</summary>
    public struct CharacterAnimatorWalkParamCalculator
    {
        public Vector2 animatorWalkSpeed { get; private set; }

        public void Update(Vector3 worldMoveVector, Vector3 animatorForward, ref BodyAnimatorSmoothingParameters.SmoothingParameters smoothingParameters, float deltaTime)
        {
            Vector3 forward = new Vector3(animatorForward.x, 0, animatorForward.z).normalized;
            Vector3 right = new Vector3(forward.z, 0, -forward.x);
            // The smoothing parameters and deltaTime are ignored, so the value follows the move
            // vector at once; the game damps it over time.
            animatorWalkSpeed = new Vector2(Vector3.Dot(worldMoveVector, forward), Vector3.Dot(worldMoveVector, right));
        }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => GameResources.Load<T>(path);
    }

    /// <summary>Finds body prefabs among the loaded content packs, the game's own first.</summary>
    public static class BodyCatalog
    {
        public static GameObject FindBodyPrefab(string bodyName) =>
            ContentManagement.ContentManager.allLoadedContentPacks.SelectMany(p => p.bodyPrefabs).FirstOrDefault(b => b.name == bodyName);
    }

    /// <summary>The hurt boxes of live bodies of the wanted teams, within distance and angle, nearest first.</summary>
    public class BullseyeSearch
    {
        public enum SortMode { DistanceAndAngle }

        public Vector3 searchOrigin, searchDirection;
        public bool filterByLoS;
        public float maxDistanceFilter = float.PositiveInfinity, maxAngleFilter = 180;
        public QueryTriggerInteraction queryTriggerInteraction;
        public SortMode sortMode;
        public TeamMask teamMaskFilter;
        HurtBox[] results = new HurtBox[0];

        public void RefreshCandidates()
        {
            results = GameObject.LiveComponents<HurtBoxGroup>().Select(g => g.mainHurtBox)
                .Where(h => h && h.healthComponent && h.healthComponent.alive)
                .Where(h => teamMaskFilter.HasTeam(h.healthComponent.body.teamComponent.teamIndex))
                .Select(h => (hurtBox: h, offset: h.transform.position - searchOrigin))
                .Where(c => c.offset.magnitude <= maxDistanceFilter && Vector3.Angle(searchDirection, c.offset) <= maxAngleFilter)
                .Where(c => !filterByLoS || !Physics.Blocked(searchOrigin, c.hurtBox.transform.position, LayerIndex.world.mask))
                .OrderBy(c => c.offset.magnitude).ThenBy(c => Vector3.Angle(searchDirection, c.offset))
                .Select(c => c.hurtBox).ToArray();
        }

        public IEnumerable<HurtBox> GetResults() => results;
    }

    /// <summary>Hits every live body of another team whose hurt box lies within the radius.</summary>
    public class BlastAttack
    {
        public enum FalloffModel { None, SweetSpot }

        public GameObject attacker, inflictor;
        public float baseForce, baseDamage, radius;
        public Vector3 bonusForce, position;
        public DamageType damageType;
        public bool crit;
        public TeamIndex teamIndex;
        public AttackerFiltering attackerFiltering;
        public DamageColorIndex damageColorIndex;
        public FalloffModel falloffModel;

        public void Fire()
        {
            // falloffModel, force and damageType are ignored here, so every target in range takes
            // full damage, doubled on crit; the game lowers damage toward the edge under falloff.
            foreach (HealthComponent target in GameObject.LiveComponents<HurtBox>()
                .Where(h => h.healthComponent && Vector3.Distance(h.transform.position, position) <= radius)
                .Select(h => h.healthComponent).Distinct().ToArray())
            {
                if (target.gameObject == attacker && attackerFiltering == AttackerFiltering.NeverHitSelf) continue;
                if (target.body.teamComponent.teamIndex == teamIndex) continue;
                target.TakeDamage(baseDamage * (crit ? 2 : 1));
            }
        }
    }

    public class SceneDef : ScriptableObject
    {
        public string baseSceneNameOverride;
    }

    public class SerializableLoadout { }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
        public HullClassification hullSize;
        public Navigation.MapNodeGroup.GraphType nodeGraphType;
        public int directorCreditCost;
        public bool occupyPosition, sendOverNetwork, forbiddenAsBoss;
        public Navigation.NodeFlags requiredFlags, forbiddenFlags;
    }

    public class CharacterSpawnCard : SpawnCard
    {
        public bool noElites;
        public SerializableLoadout loadout;
    }

    public class DirectorCard
    {
        public SpawnCard spawnCard;
        public int selectionWeight, minimumStageCompletions, spawnDistance;
        public bool preventOverhead;
    }

    public class DirectorCardCategorySelection : ScriptableObject
    {
        public struct Category
        {
            public string name;
            public DirectorCard[] cards;
        }

        public Category[] categories = new Category[0];

        public int FindCategoryIndexByName(string categoryName) => Array.FindIndex(categories, c => c.name == categoryName);

        public void AddCard(int categoryIndex, DirectorCard card) =>
            categories[categoryIndex].cards = categories[categoryIndex].cards.Append(card).ToArray();
    }

    public class FamilyDirectorCardCategorySelection : DirectorCardCategorySelection
    {
        public string selectionChatString;
    }

    /// <summary>Builds a stage's monster cards from the game's base cards, then lets the director library change them.</summary>
    public static class ClassicStageInfo
    {
        public static DirectorCardCategorySelection BuildMonsterCards(string stageName)
        {
            DirectorCardCategorySelection cards = GameResources.MonsterCategories();
            var lesserWisp = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            lesserWisp.name = "cscLesserWisp";
            lesserWisp.directorCreditCost = 10;
            cards.AddCard(0, new DirectorCard { spawnCard = lesserWisp, selectionWeight = 1 });
            R2API.DirectorAPI.ApplyToStage(stageName, cards);
            return cards;
        }
    }
}

namespace RoR2.Localization
{
    /// <summary>The game's language: each lookup asks every registered source for its strings.</summary>
    public static class Language
    {
        public static event Action<Action<string, string>> collectStrings;

        public static string GetString(string token)
        {
            var strings = new Dictionary<string, string>();
            collectStrings?.Invoke((key, text) => strings[key] = text);
            return strings.TryGetValue(token, out string found) ? found : token;
        }
    }
}
