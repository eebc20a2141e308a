/*
 * Attaches this body to another body. OnEnter picks the ridden body's hurtbox nearest to this body
 * and creates an anchor object parented to a transform of the ridden body. From then on, Update
 * and the authority's FixedUpdate ease this body's rigidbody and model toward that anchor.
 * riddenBody must be set before OnEnter, either by whoever creates the state or, on other peers,
 * through OnDeserialize. While riding, the body sits on the no-collision layer with its
 * ModelLocator disabled; OnExit restores both and destroys the anchor.
 */
using System;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesExpanded.Enemies.BaseStates
{
    public class BaseRidingState : GenericCharacterMain
    {
        public CharacterBody riddenBody;
        public UnityEngine.Collider riddenCollider;
        /// <summary>
        /// Name of the ChildLocator child to ride on; findTransform falls back to other transforms
        /// when the ridden model has no such child.
        /// </summary>
        public string preferedTransform = "Head";
        public UnityEngine.Transform riddenTransform;

        /// <summary>
        /// Empty object parented to the riding transform; it moves with the ridden body and is the
        /// target UpdateRidingPosition eases toward.
        /// </summary>
        GameObject _anchor;
        /// <summary>
        /// _initialPosition is where the model stood on entry and the start of the ease-in;
        /// _lastPosition and _lastRotation hold the previous call's result for smoothing.
        /// </summary>
        Vector3 _initialPosition;
        Vector3 _lastPosition;
        Quaternion _lastRotation;
        Transform _modelTransform;
        public override void OnEnter()
        {
            base.OnEnter();

            riddenCollider = findClosestHurtbox();
            if (riddenCollider == null)
            {
                // No hurtbox means nothing to ride, so the state ends before any anchor is
                // created.
                outer.SetNextStateToMain();
                return;
            }

            Vector3 startVector = findTransform().position;

            _anchor = new GameObject("tickAnchor");
            _anchor.transform.SetParent(findTransform());
            _anchor.transform.position = startVector;

            // When the anchor sits on a child transform rather than the hurtbox, it takes the
            // ridden model's rotation (or the body's, without a model transform) and then turns
            // with its parent.
            if (findTransform() != riddenCollider.transform)
            {
                if (riddenBody.modelLocator != null && riddenBody.modelLocator.modelTransform != null)
                {
                    _anchor.transform.rotation = riddenBody.modelLocator.modelTransform.rotation;
                }
                else
                {
                    _anchor.transform.rotation = riddenBody.gameObject.transform.rotation;
                }
            }

            // The no-collision layer keeps the rider from colliding while attached.
            base.gameObject.layer = LayerIndex.noCollision.intVal;
            _modelTransform = GetModelTransform();
            _initialPosition = _modelTransform ? _modelTransform.position : base.transform.position;
            _lastPosition = _initialPosition;
            _lastRotation = base.transform.rotation;

            // Disabling ModelLocator stops it from placing the model, leaving UpdateRidingPosition
            // in control of the model transform.
            modelLocator.enabled = false;
        }

        /// <summary>
        /// Prefers the child named by preferedTransform in the ridden model's ChildLocator, then
        /// the ridden body's coreTransform when that child is missing, and otherwise the chosen
        /// hurtbox's transform, so riddenCollider must already be set for the last case.
        /// </summary>
        public virtual Transform findTransform()
        {
            if (riddenBody && riddenBody.GetComponent<ModelLocator>())
            {

                ChildLocator childLocator = riddenBody.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    if (childLocator.FindChild(preferedTransform))
                    {
                        return childLocator.FindChild(preferedTransform).transform;
                    }
                    return riddenBody.GetComponent<CharacterBody>().coreTransform;
                }
            }
            return riddenCollider.transform;
        }

        /// <summary>
        /// The body prefab's hurtboxes give the indices, but distances are measured on the live
        /// body's hurtboxes at those indices, so both must hold hurtboxes in the same order.
        /// </summary>
        private UnityEngine.Collider findClosestHurtbox()
        {
            if (riddenBody.hurtBoxGroup == null) return null;
            // Live bodies carry "(Clone)" in their object name; removing it yields the prefab name
            // that BodyCatalog looks up.
            string prefabName = riddenBody.hurtBoxGroup.mainHurtBox.healthComponent.gameObject.name;
            prefabName = prefabName.Replace("(Clone)", "");
            GameObject riddenPrefab = BodyCatalog.FindBodyPrefab(prefabName);
            if(!riddenPrefab) return null;
            HurtBox[] hurtboxes = null;
            int closestIndex = -1;
            if (riddenPrefab.GetComponentInChildren<HurtBoxGroup>())
            {
                hurtboxes = riddenPrefab.GetComponentInChildren<HurtBoxGroup>().hurtBoxes;
                for (int i = 0; i < hurtboxes.Length; i++)
                {
                    HurtBox hurtBox = hurtboxes[i];
                    if (hurtBox == null)
                    {
                        continue;
                    }
                    // The first non-null entry becomes the starting candidate; later entries
                    // replace it only when strictly closer to this body, so ties keep the lower
                    // index.
                    if (closestIndex == -1)
                    {
                        closestIndex = i;
                        continue;
                    }
                    if (Vector3.Distance(riddenBody.hurtBoxGroup.hurtBoxes[i].transform.position, base.transform.position) < Vector3.Distance(riddenBody.hurtBoxGroup.hurtBoxes[closestIndex].transform.position, base.transform.position))
                    {
                        closestIndex = i;
                        continue;
                    }
                }
            }
            return riddenBody.hurtBoxGroup.hurtBoxes[closestIndex].collider;
        }


        public override void Update()
        {
            base.Update();

            // Runs every rendered frame on any peer running the state, in addition to the
            // authority's call from FixedUpdate.
            if (riddenCollider != null && _anchor != null)
            {
                UpdateRidingPosition();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // A dead ridden body ends riding on any peer running the state; while it lives, the
            // authority zeroes its own move vector so its input does not push against the
            // attachment.
            if (riddenBody.healthComponent.alive)
            {
                if (base.isAuthority && base.rigidbodyMotor)
                {
                    rigidbodyMotor.moveVector = Vector3.zero;
                    if (riddenCollider != null && _anchor != null)
                    {
                        UpdateRidingPosition(true);
                    }
                    else
                    {
                        // Losing the anchor or collider also ends riding.
                        outer.SetNextStateToMain();
                    }
                }
            }
            else
            {
                outer.SetNextStateToMain();
            }

        }

        private void UpdateRidingPosition(bool fixedUpdate = false)
        {
            // Eases from the entry position to the anchor over the first third of a second,
            // because Lerp clamps fixedAge * 3 to 1; at fixedAge 0.1 the target is 30% of the way.
            // The second Lerp goes halfway from the previous result, so each call closes half the
            // remaining gap instead of snapping.
            Vector3 targetPosition = Vector3.Lerp(_initialPosition, _anchor.transform.position, fixedAge * 3);
            targetPosition = Vector3.Lerp(_lastPosition, targetPosition, 0.5f);
            rigidbodyMotor.rigid.MovePosition(targetPosition);
            if (_modelTransform)
            {
                _modelTransform.position = targetPosition;
                // Rotation closes 10% of the gap to the anchor's rotation per call, and the aim
                // direction follows the anchor's forward.
                Quaternion rot = Quaternion.Lerp(_lastRotation, _anchor.transform.rotation, 0.1f);
                _modelTransform.rotation = rot;
                rigidbodyDirection.aimDirection = _anchor.transform.forward;
                _lastRotation = rot;
            }
            _lastPosition = targetPosition;
        }
        public override void OnExit()
        {
            base.OnExit();
            // Undoes the layer change and ModelLocator disabling from OnEnter, so the body moves
            // and collides normally again.
            base.gameObject.layer = LayerIndex.defaultLayer.intVal;
            Destroy(_anchor);
            modelLocator.enabled = true;
        }

        /// <summary>
        /// Only interrupts of Frozen priority or higher can replace this state.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }

        /// <summary>
        /// The ridden body is sent with the state, so peers that did not create it still receive
        /// riddenBody for OnEnter.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {

            base.OnSerialize(writer);
            if (riddenBody) writer.Write(riddenBody.gameObject);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            GameObject riddenObject = reader.ReadGameObject();


            if (riddenObject) riddenBody = riddenObject.GetComponent<CharacterBody>();

        }
    }
}
