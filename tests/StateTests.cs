/*
 * Drives the tick's states through its own Body and Weapon machines on bodies spawned in a
 * simulated world, advancing time in seconds with Steps and in single frames with Simulation.Step.
 * The tests cover spawning and the hand-over to flight, death, flight input, the speed buff, and
 * grabbing a target. They also cover riding it until it dies or vanishes, the timed blast while
 * riding, the generic timed and delayed skill bases, water detection, and network round trips of
 * the grab aim and the ridden body.
 */
using EnemiesExpanded.Enemies.BaseStates;
using EnemiesExpanded.Enemies.Referables;
using EnemiesExpanded.Enemies.Tick.SkillStates;
using EnemiesExpanded.Modules.BaseStates;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The tick's states, run by its own machines on bodies in the world.</summary>
public class StateTests : HostTest
{
    [Fact]
    public void SpawnPlaysItsAnimationAndSoundThenFliesAndSkillsCannotInterruptIt()
    {
        GameObject tick = Spawn("TickBody", TeamIndex.Monster, Vector3.zero);
        Steps(0.1f);
        Assert.IsType<TickSpawnState>(Machine(tick, "Body").state);
        Animator animator = Component<ModelLocator>(tick).modelTransform.GetComponent<Animator>();
        // The Body layer of the model's animator plays Spawn, and the spawn sound plays on the
        // tick itself.
        Assert.Equal("Spawn", animator.states[animator.GetLayerIndex("Body")]);
        Assert.Contains(("Play_Tick_Spawn", tick), AkSoundEngine.playing.Values);
        // Skills cannot fire during spawn: ExecuteIfReady returns false while TickSpawnState holds
        // the Body machine.
        Assert.False(Component<SkillLocator>(tick).primary.ExecuteIfReady());
        // Spawn ends between 1.7 and 1.8 s in total, since the tick is still spawning after 0.1 +
        // 1.6 s and flying after another 0.1 s.
        Steps(1.6f);
        Assert.IsType<TickSpawnState>(Machine(tick, "Body").state);
        Steps(0.1f);
        Assert.IsType<AnimatedFlyState>(Machine(tick, "Body").state);
    }

    [Fact]
    public void DeathInterruptsRemovesTheModelLeavesTheExplosionAtTheCoreAndDestroysTheBody()
    {
        GameObject tick = Spawn("TickBody", TeamIndex.Monster, new Vector3(2, 3, 4));
        Steps(0.1f);
        GameObject model = Component<ModelLocator>(tick).modelTransform.gameObject;
        // Zero health brings on death in the next frame, and in that one frame both the body and
        // its model are destroyed, which Unity's bool conversion reports as false.
        Component<HealthComponent>(tick).health = 0;
        Simulation.Step();
        Assert.False(tick);
        Assert.False(model);
        // The death explosion is a spawned instance placed at the spawn point (2, 3, 4), not the
        // shared effect asset itself.
        Assert.Equal(new Vector3(2, 3, 4), TickDeathState.initialExplosion.transform.position);
        Assert.NotSame(EnemyExpandedAssets.tickExplosionEffect, TickDeathState.initialExplosion);
    }

    [Fact]
    public void FlyTurnsInputIntoMotionAimAnimationAndSkills()
    {
        GameObject tick = FlyingTick();
        InputBankTest input = Component<InputBankTest>(tick);
        // Move input (1,0,0) becomes motor velocity scaled by move speed, giving (8.5, 0, 0), and
        // the aim (0,0,2) is normalised to (0,0,1).
        input.moveVector = new Vector3(1, 0, 0);
        input.aimDirection = new Vector3(0, 0, 2);
        Simulation.Step();
        Assert.Equal(new Vector3(8.5f, 0, 0), Component<RigidbodyMotor>(tick).moveVector);
        Assert.Equal(new Vector3(0, 0, 1), Component<RigidbodyDirection>(tick).aimDirection);
        Animator animator = Component<ModelLocator>(tick).modelTransform.GetComponent<Animator>();
        // Moving along x while aiming along z reads as rightSpeed 1 and forwardSpeed 0.
        Assert.Equal((8.5f, 0f, 1f, true), (animator.floats["walkSpeed"], animator.floats["forwardSpeed"], animator.floats["rightSpeed"], animator.bools["isMoving"]));
        Simulation.Step();
        // One more frame moves the tick 8.5/60 along x, checked to four decimal places.
        Assert.Equal(8.5f / 60, tick.transform.position.x, 4);
        input.skill1.down = true;
        // Holding the primary key for two frames moves the Body machine into the grab attempt.
        Simulation.Step(2);
        Assert.IsType<TickGrabAttempt>(Machine(tick, "Body").state);
    }

    [Fact]
    public void SpeedSkillBuffsTheTickForOneSecondAndReturnsToMain()
    {
        GameObject tick = FlyingTick();
        CharacterBody body = Component<CharacterBody>(tick);
        Component<InputBankTest>(tick).skill2.down = true;
        // The key stays down for two frames and is then released, so the skill fires once.
        Simulation.Step(2);
        Component<InputBankTest>(tick).skill2.down = false;
        Assert.IsType<TickBuffSelf>(Machine(tick, "Weapon").state);
        // While TickBuffSelf runs, speed is 10.625. One frame later Weapon is back to Idle but the
        // buff remains.
        Assert.Equal(10.625f, body.moveSpeed);
        Simulation.Step();
        Assert.IsType<Idle>(Machine(tick, "Weapon").state);
        // The buff lasts about a second: it is still present after roughly 0.9 s more and gone
        // after roughly 1.05 s, with speed back at 8.5.
        Steps(0.9f);
        Assert.True(body.HasBuff(Buffs.tickSpeedBuff));
        Steps(0.15f);
        Assert.Equal((false, 8.5f), (body.HasBuff(Buffs.tickSpeedBuff), body.moveSpeed));
    }

    [Fact]
    public void GrabRidesTheNearestEnemyInReachAngleAndSight()
    {
        GameObject tick = FlyingTick();
        // Of five candidates only the beetle at z 8 qualifies. The beetle at 12 is farther, the
        // beetle at (4,0,2) lies well off the z line, and the wisp shares the tick's team. The
        // beetle at (0,1,5) is hidden by the world sphere at (0,0.5,2.5), halfway along the line
        // to it.
        Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 12));
        GameObject near = Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 8));
        Spawn("BeetleBody", TeamIndex.Player, new Vector3(4, 0, 2));
        Spawn("WispBody", TeamIndex.Monster, new Vector3(0, 0, 3));
        Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 1, 5));
        Sphere(LayerIndex.world.intVal, new Vector3(0, 0.5f, 2.5f), 0.3f);
        Grab(tick);
        TickGrabbingState riding = Assert.IsType<TickGrabbingState>(Machine(tick, "Body").state);
        // riddenBody holds the chosen target's CharacterBody.
        Assert.Same(Component<CharacterBody>(near), riding.riddenBody);
    }

    [Fact]
    public void GrabWithNoEnemyInReachReturnsToMainAfterAFifthOfASecond()
    {
        GameObject tick = FlyingTick();
        // A beetle at 36 is out of reach, so the attempt finds nothing and ends after about 0.2 s:
        // still attempting at 0.15 s, flying by 0.25 s.
        Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 36));
        Grab(tick);
        Steps(0.15f);
        Assert.IsType<TickGrabAttempt>(Machine(tick, "Body").state);
        Steps(0.1f);
        Assert.IsType<AnimatedFlyState>(Machine(tick, "Body").state);
    }

    [Fact]
    public void RideFollowsTheRiddenHeadWithArmorAndWithoutCollisionUntilItDies()
    {
        GameObject tick = FlyingTick();
        GameObject beetle = Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 8));
        Grab(tick);
        Steps(1);
        Transform head = Component<ModelLocator>(beetle).modelTransform.GetComponent<ChildLocator>().FindChild("Head");
        // While riding, the tick's position tracks the target's Head child.
        AssertNear(head.position, tick.transform.position);
        // During the ride the tick is in the noCollision layer, its ModelLocator is off and it has
        // the 125 armor buff.
        Assert.Equal((LayerIndex.noCollision.intVal, false, 125f), (tick.layer, Component<ModelLocator>(tick).enabled, Component<CharacterBody>(tick).armor));
        // Moving the beetle 3 units along x is followed within a second.
        beetle.transform.position = new Vector3(3, 0, 8);
        Steps(1);
        AssertNear(head.position, tick.transform.position);

        // Killing the ridden body ends the ride within 0.05 s and restores the default layer, the
        // ModelLocator and zero armor.
        Component<HealthComponent>(beetle).health = 0;
        Steps(0.05f);
        Assert.IsType<AnimatedFlyState>(Machine(tick, "Body").state);
        Assert.Equal((LayerIndex.defaultLayer.intVal, true, 0f), (tick.layer, Component<ModelLocator>(tick).enabled, Component<CharacterBody>(tick).armor));
    }

    [Fact]
    public void RideHoldsTheMotorStillAndEndsWhenTheRiddenBodyIsDestroyed()
    {
        GameObject tick = FlyingTick();
        Component<InputBankTest>(tick).moveVector = new Vector3(0, 0, 1);
        GameObject beetle = Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 6));
        Grab(tick);
        Steps(1);
        // Move input along z is ignored during the ride, and the motor is held at zero.
        Assert.Equal(Vector3.zero, Component<RigidbodyMotor>(tick).moveVector);
        // Destroying the target outright, not only killing it, also ends the ride.
        Object.Destroy(beetle);
        Steps(0.05f);
        Assert.IsType<AnimatedFlyState>(Machine(tick, "Body").state);
    }

    [Fact]
    public void RideOnABodyWithoutAHeadAttachesToItsCore()
    {
        GameObject tick = FlyingTick();
        GameObject wisp = Spawn("WispBody", TeamIndex.Player, new Vector3(0, 2, 8));
        Grab(tick);
        Steps(1);
        // On the wisp the tick settles at the body's core position.
        AssertNear(Component<CharacterBody>(wisp).corePosition, tick.transform.position);
    }

    [Fact]
    public void AfterFourSecondsRidingTheWeaponMachineBlastsEnemiesWithinSix()
    {
        GameObject tick = FlyingTick();
        HealthComponent ridden = Component<HealthComponent>(Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 8)));
        // The second beetle sits 8 units past the ridden one, out of the blast's reach, while the
        // same-team wisp sits right beside the target.
        HealthComponent outside = Component<HealthComponent>(Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 16)));
        HealthComponent ally = Component<HealthComponent>(Spawn("WispBody", TeamIndex.Monster, new Vector3(0, 0, 9)));
        Grab(tick);
        EntityStateMachine weapon = Machine(tick, "Weapon");
        // The Weapon machine is still Idle before four seconds, and the loop then waits frame by
        // frame for TickExplode.
        Steps(3.9f);
        Assert.IsType<Idle>(weapon.state);
        while (!(weapon.state is TickExplode)) Simulation.Step();
        var explode = (TickExplode)weapon.state;
        // No damage lands in the first 0.45 s of TickExplode. By 0.55 s the blast has landed and
        // Weapon is Idle again.
        Steps(0.45f);
        Assert.Equal((explode, 80f), (weapon.state, ridden.health));

        Steps(0.1f);
        Assert.IsType<Idle>(weapon.state);
        // Only the ridden beetle loses health, 17 times the tick's damage from its 80. The beetle
        // about 8 units away and the ally wisp are untouched.
        Assert.Equal((80 - 17 * Component<CharacterBody>(tick).damage, 80f, 35f), (ridden.health, outside.health, ally.health));
        AssertNear(Component<CharacterBody>(tick).corePosition, explode.explosionEffect.transform.position);
        // The explosion effect is placed at the tick's core, and Play_scav_attack2_explode plays
        // on the tick.
        Assert.Contains(("Play_scav_attack2_explode", tick), AkSoundEngine.playing.Values);

        // One blast a ride: the ride goes on, and the Weapon machine is not sent again.
        Steps(1);
        Assert.Equal((80 - 17 * Component<CharacterBody>(tick).damage, typeof(Idle)), (ridden.health, weapon.state.GetType()));
        Assert.IsType<TickGrabbingState>(Machine(tick, "Body").state);
    }

    /// <summary>
    /// Counts the hooks the timed skill base calls, so enter, update and exit can each be checked
    /// against the cast window.
    /// </summary>
    class CountingTimedState : ExampleTimedSkillState
    {
        public int enters, updates, exits;
        protected override void OnCastEnter() => enters++;
        protected override void OnCastFixedUpdate() => updates++;
        protected override void OnCastExit() => exits++;
    }

    /// <summary>
    /// Counts only exits of the delayed skill base.
    /// </summary>
    class CountingDelayedState : ExampleDelayedSkillState
    {
        public int exits;
        protected override void OnCastExit() => exits++;
    }

    [Fact]
    public void TimedSkillStatesCastOnceInTheirWindowScaledByAttackSpeed()
    {
        GameObject tick = FlyingTick();
        EntityStateMachine weapon = Machine(tick, "Weapon");
        // Attack speed 2 scales the window: the cast enters between 0.1 and 0.2 s and exits by 0.7
        // s after 30 to 33 frames of updates. The state itself ends by 0.8 s.
        Component<CharacterBody>(tick).attackSpeed = 2;
        var timed = new CountingTimedState();
        weapon.SetNextState(timed);
        Steps(0.1f);
        Assert.Equal(0, timed.enters);
        Steps(0.1f);
        Assert.Equal((1, 0), (timed.enters, timed.exits));
        Steps(0.5f);
        Assert.Equal((1, 1, timed), (timed.enters, timed.exits, weapon.state));
        Assert.InRange(timed.updates, 30, 33);
        Steps(0.1f);
        Assert.IsType<Idle>(weapon.state);

        var delayed = new CountingDelayedState();
        weapon.SetNextState(delayed);
        // The delayed state casts at its end: there is no exit by 0.7 s, and by 0.8 s there is one
        // exit and the machine is Idle.
        Steps(0.7f);
        Assert.Equal((0, delayed), (delayed.exits, weapon.state));
        Steps(0.1f);
        Assert.Equal(1, delayed.exits);
        Assert.IsType<Idle>(weapon.state);
    }

    [Fact]
    public void WaterDetectionSeesAWaterColliderAtTheFeet()
    {
        GameObject tick = FlyingTick();
        var state = new BaseWaterDetectionState();
        Machine(tick, "Weapon").SetNextState(state);
        Simulation.Step();
        Assert.False(state.isInWater());
        // A water-layer sphere of radius 1, centred half a unit below the tick, reaches its feet.
        // isInWater sees it at once without another frame, so the check queries at call time.
        Sphere(LayerIndex.water.intVal, new Vector3(0, -0.5f, 0), 1);
        Assert.True(state.isInWater());
    }

    [Fact]
    public void GrabAimAndRiddenBodyAreWrittenAndReadBack()
    {
        GameObject tick = FlyingTick();
        // The aim (1,0,0) is taken when the attempt enters. Serialising, deserialising and
        // serialising again must give that same vector first in the stream.
        Component<RigidbodyDirection>(tick).aimDirection = new Vector3(1, 0, 0);
        var attempt = new TickGrabAttempt();
        Machine(tick, "Body").SetNextState(attempt);
        Simulation.Step();
        var writer = new NetworkWriter();
        attempt.OnSerialize(writer);
        var received = new TickGrabAttempt();
        received.OnDeserialize(new NetworkReader(writer));
        var echoed = new NetworkWriter();
        received.OnSerialize(echoed);
        Assert.Equal(new Vector3(1, 0, 0), new NetworkReader(echoed).ReadVector3());

        CharacterBody beetle = Component<CharacterBody>(Spawn("BeetleBody", TeamIndex.Player, new Vector3(0, 0, 50)));
        writer = new NetworkWriter();
        // The ridden body is written to the stream and read back as the same spawned beetle
        // object.
        new BaseRidingState { riddenBody = beetle }.OnSerialize(writer);
        var riding = new BaseRidingState();
        riding.OnDeserialize(new NetworkReader(writer));
        Assert.Same(beetle, riding.riddenBody);
    }
}
