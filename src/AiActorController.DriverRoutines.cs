/*
 * Runs per-frame AI vehicle logic in three coroutines that differ only in how a squad leader's
 * flipped vehicle is handled. Each tick drops a target vehicle that has gone inactive, rearms the
 * countermeasure reaction timer, and takes the lowest speed multiplier among the zones around the
 * actor. While driving, each tick also detects stuck or flipped vehicles, reverses out, and opens
 * attack runs for helicopters and airplanes. The routines share state with the rest of the class
 * through timer actions such as vehicleIsNotStuckAction, attackRunAction and forceReverseAction,
 * and through flags such as forceAntiStuckReverse and waitForPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Pathfinding;
using Pathfinding.RVO;
using Pathfinding.Util;
using System.Linq;

public partial class AiActorController : ActorController, IScriptedPathSeekerCallbackTarget
{
	public enum EvaluatedWeaponEffectiveness
	{
		No,
		TeammateDanger,
		StandardRangePenalty,
		PreferredRangePenalty,
		Standard,
		Preferred
	}

	public enum FocusType
	{
		Infantry,
		Vehicle,
		HugeVehicle
	}

	private enum FastMoverDefensiveManeuver
	{
		Break,
		GunsDefense,
		SpiralUp,
		SpiralDown,
		Immelmann
	}

	public enum SkillLevel
	{
		Beginner,
		Normal,
		Veteran,
		Elite
	}

	/// <summary>
	/// Tuning values for one AI profile. This file reads only the two
	/// MISSILE_LAUNCH_COUNTERMEASURE_TIME bounds, through PARAMETERS.
	/// </summary>
	public struct AiParameters
	{
		public float REACTION_TIME;

		public float LEAD_SWAY_MAGNITUDE;

		public float LEAD_NOISE_MAGNITUDE;

		public float ACQUIRE_TARGET_OFFSET_PER_METER;

		public float ACQUIRE_TARGET_DEPTH_EXTRA_OFFSET_PER_METER;

		public float ACQUIRE_TARGET_DURATION_BASE;

		public float ACQUIRE_TARGET_DURATION_PER_METER;

		public float AIM_BASE_SWAY;

		public float HALT_LONG_RANGE_ENGAGEMENT_RANGE;

		public float AIM_SWING_PARACHUTING;

		public float VISIBILITY_MULTIPLIER;

		public float FOCUS_DISTANCE_GAIN_INFANTRY;

		public float FOCUS_DISTANCE_GAIN_VEHICLES;

		public float FOCUS_DISTANCE_GAIN_HUGE_VEHICLES;

		public float AI_FIRE_RECTANGLE_BOUND;

		public float TAKING_FIRE_REACTION_TIME;

		/// <summary>
		/// The MIN and MAX pair bound the random lifetime given to countermeasureReactAction each
		/// tick; the float overload of Random.Range can return either bound.
		/// </summary>
		public float MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN;

		public float MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX;

		public float RECOIL_MULTIPLIER;

		public float LEAVE_BURNING_VEHICLE_TIME_MULTIPLIER;

		public float ALERT_SQUAD_TIME;

		public int SKILL_NORMAL_MOD;

		public int SKILL_VETERAN_MOD;
	}

	public delegate void DelOnDetectedEnemy();

	public delegate bool DelVerifyPath(Path path);

	/// <summary>
	/// In this variant a flipped squad leader marks the vehicle stuck, holds the coroutine 2.5
	/// seconds and then continues on foot. An upright leader with a path falls through to the same
	/// stuck checks as any other driver.
	/// </summary>
	private IEnumerator FlipDelayAgentRoutine() {
	// Skips one frame before looping; every iteration also ends with a one-frame yield, so the
	// checks repeat once per frame.
	yield return 0;
	while (true) {
	// Only non-drivers drop a target vehicle whose GameObject is inactive, so an actor heading for
	// a vehicle that gets disabled stops pursuing it.
	if (!this.isDriver /* Maybe was in a vehicle before */ && this.targetVehicle != null && !this.targetVehicle.gameObject.activeInHierarchy) {
	this.DropTargetVehicle();
	}
	
	// The timer is restarted every tick unless the actor drives a vehicle tracked by a missile, so
	// it can only run out once tracking has lasted one unbroken random delay.
	if (!this.isDriver || !this.actor.seat.vehicle.IsBeingTrackedByMissile()) {
	this.countermeasureReactAction.StartLifetime(UnityEngine.Random.Range(PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN, PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX));
	}
	
	
	// The multiplier is the smallest among zones containing the actor: zones of 0.6 and 0.8 give
	// 0.6, and no zone leaves it at 1.
	if (this.isDriver) {
	this.vehicleSpeedLimitMultiplier = 1f;
	foreach (SpeedLimitZone limit in ActorManager.instance.speedLimitZones) {
	if (limit.IsInside(this.actor.Position()))
	{
	this.vehicleSpeedLimitMultiplier = Mathf.Min(this.vehicleSpeedLimitMultiplier, limit.speedMultiplier);
	}
	}
	}
	
	if (this.isSeated && this.actor.seat.vehicle != null && this.isDriver) {
	Vehicle vehicle = this.actor.seat.vehicle;
	System.Type vehicleType = vehicle.GetType();
	// Position, up and forward come from the world matrix; an up vector with negative y means the
	// vehicle is tilted past 90 degrees from upright.
	UnityEngine.Matrix4x4 localMatrix = vehicle.transform.localToWorldMatrix;
	UnityEngine.Vector3 vehiclePos = localMatrix.MultiplyPoint(UnityEngine.Vector3.zero);
	UnityEngine.Vector3 vehicleUpDirection = localMatrix.MultiplyVector(UnityEngine.Vector3.up);
	UnityEngine.Vector3 vehicleForward = localMatrix.MultiplyVector(UnityEngine.Vector3.forward);
	
	// Airplanes are excluded, so an inverted airplane is never abandoned here. During the
	// 2.5-second wait none of the other checks in the loop run.
	if (this.isSquadLeader && vehicleUpDirection.y < 0f && vehicleType!=typeof(Airplane)) {
	vehicle.stuck = true;
	yield return new WaitForSeconds(2.5f);
	this.squad.ContinueOnFoot();
	} else if (this.hasPath)
	{
	this.forceAntiStuckReverse = false;
	
	
	// Exact type comparison: an instance of a subclass of Car, Boat or Tank does not match, and
	// ArcadeCar is handled on its own below.
	bool isCarType = vehicleType == typeof(Car) || vehicleType == typeof(Boat) || vehicleType == typeof(Tank);
	
	// Recomputed every tick, so the hold for an approaching player on the same team clears as soon
	// as the vehicle fills, the player leads the squad or stops approaching.
	this.waitForPlayer = isCarType && !vehicle.IsFull() && this.actor.team == GameManager.PlayerTeam() && !this.squad.HasPlayerLeader() && this.PlayerIsApproaching();
	if (vehicleType == typeof(ArcadeCar)) {
	UnityEngine.Vector3 waypointDelta = this.GetWaypointDelta();
	ArcadeCar car = (ArcadeCar)vehicle;
	this.canTurnCarTowardsWaypoint = car.CanTurnTowards(waypointDelta);
	}
	
	// When the next two waypoints share a ground position the segment between them is empty and is
	// skipped by advancing the index, but only while another waypoint remains.
	if (!this.IsLastWaypoint() && isCarType) {
	UnityEngine.Vector3 nextUpcomingWaypointDelta = this.GetUpcomingBetweenWaypointsDelta().ToGround();
	if (nextUpcomingWaypointDelta == UnityEngine.Vector3.zero) {
	this.waypoint++;
	}
	}
	
	// No stuck detection runs while the squad is picking up passengers, so stopping for them never
	// triggers a reverse.
	if (this.squad != null && this.squad.pickingUpPassengers) {
	} else {
	UnityEngine.Vector3 localVelocity = vehicle.LocalVelocity();
	// Being halted or moving faster than 1 unit per second along the vehicle's forward axis pushes
	// the deadline 2.5 seconds out. The vehicle therefore counts as stuck only after 2.5 seconds
	// of near-zero forward speed while not halted.
	if (this.IsHalted() || Mathf.Abs(localVelocity.z) > 1f) {
	this.vehicleIsNotStuckAction.StartLifetime(2.5f);
	} else
	if (this.vehicleIsNotStuckAction.TrueDone()) {
	// A non-roaming watercraft that is out of the water is given up instead of reversed.
	if (vehicle.IsWatercraft() && vehicle.aiType != Vehicle.AiType.Roam && !vehicle.IsInWater()) {
	vehicle.stuck = true;
	this.squad.ContinueOnFoot();
	}
	else {
	// The reverse blocks this loop: forceAntiStuckReverse stays true while the coroutine yields
	// frame by frame until forceReverseAction finishes, and is cleared afterwards.
	this.PushAntiStuckEvent();
	this.forceAntiStuckReverse = true;
	Debug.Log("Force Reverse");
	this.forceReverseAction.Start();
	
	while (!this.forceReverseAction.TrueDone()) {
	yield return 0;
	}
	
	this.forceAntiStuckReverse = false;
	// If the actor left its seat during the reverse, continue restarts the loop without the path
	// recalculation and without the end-of-tick yield.
	if (!this.isSeated) {
	continue;
	}
	// The longer 3.5-second deadline gives the vehicle time to move off before it can be judged
	// stuck again. The new path starts from wherever the reverse left it.
	this.vehicleIsNotStuckAction.StartLifetime(3.5f);
	this.RecalculatePath();
	}
	}
	}
	
	}
	
	if (vehicleType == typeof(Helicopter)) {
	// A helicopter starts a 4-second run only at a spotted target in front of it (positive dot
	// with forward) within 300 m. The 8-second cooldown starts at the same moment, so runs begin
	// at least 8 seconds apart with 4 idle seconds between them.
	if (this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && UnityEngine.Vector3.Dot(vehicleForward, this.target.CenterPosition() - vehiclePos) > 0f && this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone() && UnityEngine.Vector3.Distance(vehiclePos, this.target.transform.position) < 300f) {
	this.attackRunAction.StartLifetime(4f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	
	// Restarting helicopterTakeoffAction every tick while passengers are awaited keeps it from
	// finishing until the waiting stops.
	if (this.squad.ShouldWaitForPassengers(vehicle)) {
	this.helicopterTakeoffAction.Start();
	this.signalPassengersEnterAircraft = false;
	}
	}
	if (vehicleType == typeof(Airplane) && this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && this.attackRunAction.TrueDone()) {
	UnityEngine.Vector3 attackDelta = this.target.CenterPosition() - vehiclePos;
	UnityEngine.Vector3 horizontalAttackDelta = attackDelta.ToGround();
	// Angle of the target below the horizon in degrees. A target 50 m below and 50 m away gives 45,
	// which fails the 30-degree test.
	float angleBelowHorizon = -Mathf.Atan2(attackDelta.y, horizontalAttackDelta.magnitude) * Mathf.Rad2Deg;
	
	
	if (this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone()) {
	// A run needs the plane's ground heading to be within PLANE_START_ATTACK_DOT of the target
	// bearing, more than 80 m of horizontal distance and a target less than 30 degrees below the
	// horizon. Run and cooldown both last 8 seconds, so a new run may start as soon as one ends.
	if (UnityEngine.Vector3.Dot(vehicleForward.ToGround().normalized, horizontalAttackDelta.normalized) > PLANE_START_ATTACK_DOT && horizontalAttackDelta.magnitude > 80f && angleBelowHorizon < 30f) {
	this.attackRunAction.StartLifetime(8f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	}
	}
	
	}
	
	// The boarding distance grows with the vehicle's pathingRadius: a radius of 3 lets the actor
	// board from under 7 m of the vehicle's transform.
	if (this.actor.CanEnterSeat() && this.HasTargetVehicle() && UnityEngine.Vector3.Distance(this.actor.CenterPosition(), this.targetVehicle.transform.position) < 4f + this.targetVehicle.pathingRadius) {
	// The path is cancelled before boarding whether or not a seat is free.
	this.CancelPath(false);
	if (!this.targetVehicle.IsFull()) {
	// A member boarding its own squad's vehicle under a leader who is not the player asks for a
	// passenger seat, leaving the wheel to the leader.
	bool exclusive = this.squad == null || this.squad.squadVehicle != this.targetVehicle || this.isSquadLeader || this.squad.HasPlayerLeader();
	
	
	
	this.EnterSeat(this.targetVehicle.GetEmptySeat(exclusive));
	}
	else {
	// A full target vehicle sends the actor into CreateRogueSquad instead of into a seat.
	this.CreateRogueSquad();
	}
	}
	yield return 0;
	}
	}
	/// <summary>
	/// In this variant a flipped squad leader abandons the vehicle only after
	/// vehicleIsNotStuckAction runs out. Upright leaders never reach the path-following stuck
	/// checks.
	/// </summary>
	IEnumerator AiDriverFlipTimerRoutine() {
	yield return 0;
	while (true) {
	if (!this.isDriver /* Maybe was in a vehicle before */ && this.targetVehicle != null && !this.targetVehicle.gameObject.activeInHierarchy) {
	this.DropTargetVehicle();
	}
	
	if (!this.isDriver || !this.actor.seat.vehicle.IsBeingTrackedByMissile()) {
	this.countermeasureReactAction.StartLifetime(UnityEngine.Random.Range(PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN, PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX));
	}
	
	
	if (this.isDriver) {
	this.vehicleSpeedLimitMultiplier = 1f;
	foreach (SpeedLimitZone limit in ActorManager.instance.speedLimitZones) {
	if (limit.IsInside(this.actor.Position()))
	{
	this.vehicleSpeedLimitMultiplier = Mathf.Min(this.vehicleSpeedLimitMultiplier, limit.speedMultiplier);
	}
	}
	}
	
	if (this.isSeated && this.actor.seat.vehicle != null && this.isDriver) {
	Vehicle vehicle = this.actor.seat.vehicle;
	System.Type vehicleType = vehicle.GetType();
	UnityEngine.Matrix4x4 localMatrix = vehicle.transform.localToWorldMatrix;
	UnityEngine.Vector3 vehiclePos = localMatrix.MultiplyPoint(UnityEngine.Vector3.zero);
	UnityEngine.Vector3 vehicleUpDirection = localMatrix.MultiplyVector(UnityEngine.Vector3.up);
	UnityEngine.Vector3 vehicleForward = localMatrix.MultiplyVector(UnityEngine.Vector3.forward);
	
	if (this.isSquadLeader && vehicleUpDirection.y < 0f && vehicleType!=typeof(Airplane)) {
	// A flipped vehicle is given up once vehicleIsNotStuckAction, restarted each tick while the
	// leader is upright, has run out.
	if (this.vehicleIsNotStuckAction.TrueDone()) {
	vehicle.stuck = true;
	this.squad.ContinueOnFoot();
	}
	} else if (this.isSquadLeader) {
	// Because this branch takes every upright leader, only non-leader drivers with a path run the
	// reverse logic below. The timer restarted here also serves that logic, since both share
	// vehicleIsNotStuckAction.
	this.vehicleIsNotStuckAction.Start();
	}else if (this.hasPath)
	{
	this.forceAntiStuckReverse = false;
	
	
	bool isCarType = vehicleType == typeof(Car) || vehicleType == typeof(Boat) || vehicleType == typeof(Tank);
	
	this.waitForPlayer = isCarType && !vehicle.IsFull() && this.actor.team == GameManager.PlayerTeam() && !this.squad.HasPlayerLeader() && this.PlayerIsApproaching();
	if (vehicleType == typeof(ArcadeCar)) {
	UnityEngine.Vector3 waypointDelta = this.GetWaypointDelta();
	ArcadeCar car = (ArcadeCar)vehicle;
	this.canTurnCarTowardsWaypoint = car.CanTurnTowards(waypointDelta);
	}
	
	if (!this.IsLastWaypoint() && isCarType) {
	UnityEngine.Vector3 nextUpcomingWaypointDelta = this.GetUpcomingBetweenWaypointsDelta().ToGround();
	if (nextUpcomingWaypointDelta == UnityEngine.Vector3.zero) {
	this.waypoint++;
	}
	}
	
	if (this.squad != null && this.squad.pickingUpPassengers) {
	} else {
	UnityEngine.Vector3 localVelocity = vehicle.LocalVelocity();
	if (this.IsHalted() || Mathf.Abs(localVelocity.z) > 1f) {
	this.vehicleIsNotStuckAction.StartLifetime(2.5f);
	} else
	if (this.vehicleIsNotStuckAction.TrueDone()) {
	if (vehicle.IsWatercraft() && vehicle.aiType != Vehicle.AiType.Roam && !vehicle.IsInWater()) {
	vehicle.stuck = true;
	this.squad.ContinueOnFoot();
	}
	else {
	this.PushAntiStuckEvent();
	this.forceAntiStuckReverse = true;
	Debug.Log("Force Reverse");
	this.forceReverseAction.Start();
	
	while (!this.forceReverseAction.TrueDone()) {
	yield return 0;
	}
	
	this.forceAntiStuckReverse = false;
	if (!this.isSeated) {
	continue;
	}
	this.vehicleIsNotStuckAction.StartLifetime(3.5f);
	this.RecalculatePath();
	}
	}
	}
	
	}
	
	if (vehicleType == typeof(Helicopter)) {
	if (this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && UnityEngine.Vector3.Dot(vehicleForward, this.target.CenterPosition() - vehiclePos) > 0f && this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone() && UnityEngine.Vector3.Distance(vehiclePos, this.target.transform.position) < 300f) {
	this.attackRunAction.StartLifetime(4f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	
	if (this.squad.ShouldWaitForPassengers(vehicle)) {
	this.helicopterTakeoffAction.Start();
	this.signalPassengersEnterAircraft = false;
	}
	}
	if (vehicleType == typeof(Airplane) && this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && this.attackRunAction.TrueDone()) {
	UnityEngine.Vector3 attackDelta = this.target.CenterPosition() - vehiclePos;
	UnityEngine.Vector3 horizontalAttackDelta = attackDelta.ToGround();
	float angleBelowHorizon = -Mathf.Atan2(attackDelta.y, horizontalAttackDelta.magnitude) * Mathf.Rad2Deg;
	
	
	if (this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone()) {
	if (UnityEngine.Vector3.Dot(vehicleForward.ToGround().normalized, horizontalAttackDelta.normalized) > PLANE_START_ATTACK_DOT && horizontalAttackDelta.magnitude > 80f && angleBelowHorizon < 30f) {
	this.attackRunAction.StartLifetime(8f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	}
	}
	
	}
	
	if (this.actor.CanEnterSeat() && this.HasTargetVehicle() && UnityEngine.Vector3.Distance(this.actor.CenterPosition(), this.targetVehicle.transform.position) < 4f + this.targetVehicle.pathingRadius) {
	this.CancelPath(false);
	if (!this.targetVehicle.IsFull()) {
	bool exclusive = this.squad == null || this.squad.squadVehicle != this.targetVehicle || this.isSquadLeader || this.squad.HasPlayerLeader();
	
	
	
	this.EnterSeat(this.targetVehicle.GetEmptySeat(exclusive));
	}
	else {
	this.CreateRogueSquad();
	}
	}
	yield return 0;
	}
	}
	/// <summary>
	/// In this variant a flipped squad leader abandons the vehicle on the first tick it is seen
	/// upside down, with no timer and no wait. Upright leaders again skip the path-following stuck
	/// checks.
	/// </summary>
	IEnumerator AiDriverRoutine() {
	yield return 0;
	while (true) {
	if (!this.isDriver /* Maybe was in a vehicle before */ && this.targetVehicle != null && !this.targetVehicle.gameObject.activeInHierarchy) {
	this.DropTargetVehicle();
	}
	
	if (!this.isDriver || !this.actor.seat.vehicle.IsBeingTrackedByMissile()) {
	this.countermeasureReactAction.StartLifetime(UnityEngine.Random.Range(PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN, PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX));
	}
	
	
	if (this.isDriver) {
	this.vehicleSpeedLimitMultiplier = 1f;
	foreach (SpeedLimitZone limit in ActorManager.instance.speedLimitZones) {
	if (limit.IsInside(this.actor.Position()))
	{
	this.vehicleSpeedLimitMultiplier = Mathf.Min(this.vehicleSpeedLimitMultiplier, limit.speedMultiplier);
	}
	}
	}
	
	if (this.isSeated && this.actor.seat.vehicle != null && this.isDriver) {
	Vehicle vehicle = this.actor.seat.vehicle;
	System.Type vehicleType = vehicle.GetType();
	UnityEngine.Matrix4x4 localMatrix = vehicle.transform.localToWorldMatrix;
	UnityEngine.Vector3 vehiclePos = localMatrix.MultiplyPoint(UnityEngine.Vector3.zero);
	UnityEngine.Vector3 vehicleUpDirection = localMatrix.MultiplyVector(UnityEngine.Vector3.up);
	UnityEngine.Vector3 vehicleForward = localMatrix.MultiplyVector(UnityEngine.Vector3.forward);
	
	if (this.isSquadLeader && vehicleUpDirection.y < 0f && vehicleType!=typeof(Airplane)) {
	vehicle.stuck = true;
	this.squad.ContinueOnFoot();
	} else if (this.isSquadLeader) {
	this.vehicleIsNotStuckAction.Start();
	}else if (this.hasPath)
	{
	this.forceAntiStuckReverse = false;
	
	
	bool isCarType = vehicleType == typeof(Car) || vehicleType == typeof(Boat) || vehicleType == typeof(Tank);
	
	this.waitForPlayer = isCarType && !vehicle.IsFull() && this.actor.team == GameManager.PlayerTeam() && !this.squad.HasPlayerLeader() && this.PlayerIsApproaching();
	if (vehicleType == typeof(ArcadeCar)) {
	UnityEngine.Vector3 waypointDelta = this.GetWaypointDelta();
	ArcadeCar car = (ArcadeCar)vehicle;
	this.canTurnCarTowardsWaypoint = car.CanTurnTowards(waypointDelta);
	}
	
	if (!this.IsLastWaypoint() && isCarType) {
	UnityEngine.Vector3 nextUpcomingWaypointDelta = this.GetUpcomingBetweenWaypointsDelta().ToGround();
	if (nextUpcomingWaypointDelta == UnityEngine.Vector3.zero) {
	this.waypoint++;
	}
	}
	
	if (this.squad != null && this.squad.pickingUpPassengers) {
	} else {
	// The velocity is in the vehicle's own frame, so z is speed along its forward axis in either
	// direction; reversing faster than 1 also counts as moving.
	UnityEngine.Vector3 localVelocity = vehicle.LocalVelocity();
	if (this.IsHalted() || Mathf.Abs(localVelocity.z) > 1f) {
	this.vehicleIsNotStuckAction.StartLifetime(2.5f);
	} else
	if (this.vehicleIsNotStuckAction.TrueDone()) {
	if (vehicle.IsWatercraft() && vehicle.aiType != Vehicle.AiType.Roam && !vehicle.IsInWater()) {
	vehicle.stuck = true;
	this.squad.ContinueOnFoot();
	}
	else {
	this.PushAntiStuckEvent();
	this.forceAntiStuckReverse = true;
	Debug.Log("Force Reverse");
	this.forceReverseAction.Start();
	
	// Frames spent here also pause the countermeasure, speed-limit and boarding updates at the top
	// of the loop, which resume only after the reverse.
	while (!this.forceReverseAction.TrueDone()) {
	yield return 0;
	}
	
	this.forceAntiStuckReverse = false;
	if (!this.isSeated) {
	continue;
	}
	this.vehicleIsNotStuckAction.StartLifetime(3.5f);
	this.RecalculatePath();
	}
	}
	}
	
	}
	
	if (vehicleType == typeof(Helicopter)) {
	if (this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && UnityEngine.Vector3.Dot(vehicleForward, this.target.CenterPosition() - vehiclePos) > 0f && this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone() && UnityEngine.Vector3.Distance(vehiclePos, this.target.transform.position) < 300f) {
	this.attackRunAction.StartLifetime(4f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	
	if (this.squad.ShouldWaitForPassengers(vehicle)) {
	this.helicopterTakeoffAction.Start();
	this.signalPassengersEnterAircraft = false;
	}
	}
	if (vehicleType == typeof(Airplane) && this.actor.seat.HasAnyMountedWeapons() && this.HasSpottedTarget() && this.attackRunAction.TrueDone()) {
	UnityEngine.Vector3 attackDelta = this.target.CenterPosition() - vehiclePos;
	UnityEngine.Vector3 horizontalAttackDelta = attackDelta.ToGround();
	// Atan2 of height over horizontal distance with the sign flipped. A target 20 m above at 100 m
	// gives about -11 degrees and passes the below-30 test, because only targets beneath the plane
	// are limited.
	float angleBelowHorizon = -Mathf.Atan2(attackDelta.y, horizontalAttackDelta.magnitude) * Mathf.Rad2Deg;
	
	
	if (this.attackRunAction.TrueDone() && this.attackRunCooldownAction.TrueDone()) {
	if (UnityEngine.Vector3.Dot(vehicleForward.ToGround().normalized, horizontalAttackDelta.normalized) > PLANE_START_ATTACK_DOT && horizontalAttackDelta.magnitude > 80f && angleBelowHorizon < 30f) {
	this.attackRunAction.StartLifetime(8f);
	this.attackRunCooldownAction.StartLifetime(8f);
	}
	}
	}
	
	}
	
	if (this.actor.CanEnterSeat() && this.HasTargetVehicle() && UnityEngine.Vector3.Distance(this.actor.CenterPosition(), this.targetVehicle.transform.position) < 4f + this.targetVehicle.pathingRadius) {
	this.CancelPath(false);
	if (!this.targetVehicle.IsFull()) {
	// Exclusive is true for an actor with no squad, for any vehicle other than the squad's, for
	// the squad leader, and under a player leader.
	bool exclusive = this.squad == null || this.squad.squadVehicle != this.targetVehicle || this.isSquadLeader || this.squad.HasPlayerLeader();
	
	
	
	this.EnterSeat(this.targetVehicle.GetEmptySeat(exclusive));
	}
	else {
	this.CreateRogueSquad();
	}
	}
	// The loop has no exit, so the routine ends only when the coroutine is stopped.
	yield return 0;
	}
	}
}
