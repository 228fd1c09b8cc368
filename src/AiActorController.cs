/*
 * Drives one AI-controlled actor through per-frame coroutines that share this object's fields.
 * Start sets up three focus trackers and launches the routines. The squad routine handles
 * sprinting, cover, strafing, following the leader and patrols. The combat routine picks and keeps
 * targets and decides when to halt and fire. The agent routines run the vehicle side: speed zones,
 * anti-stuck reversing, attack runs and boarding a target vehicle. The routines talk to each other
 * only through shared fields and timers such as path, target, targetVehicle and the TimedAction
 * fields, so the order in which these are set and cleared matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AiActorController : ActorController, IScriptedPathSeekerCallbackTarget
{
	public struct GotoRequest
	{
		public Vector3 destination;

		public bool closestOnNavmesh;
	}

	/// <summary>
	/// Keeps a smoothed engagement distance that follows the real target distance at a limited rate
	/// instead of jumping to it.
	/// </summary>
	public class Focus
	{
		public float gain;

		public float distance;

		public Focus(float gain)
		{
			this.gain = gain;
		}

		/// <summary>
		/// Moves distance toward targetDistance by at most gain metres per second. With gain 20 and
		/// a 0.05 s frame, it moves 1 m per frame, so going from 0 to 50 m takes about 2.5 s.
		/// </summary>
		public void UpdateTargetDistance(float targetDistance)
		{
			distance = Mathf.MoveTowards(distance, targetDistance, gain * Time.deltaTime);
		}
	}

	public const float PLANE_START_ATTACK_DOT = 0.9f;

	private const float ARRIVE_DISTANCE = 1f;

	private const float TEMPORARY_COVER_DISTANCE = 4f;

	private const float STRAFE_DISTANCE = 3f;

	private const float FOLLOW_DISTANCE = 3f;

	private const float PLAYER_APPROACH_DISTANCE = 15f;

	/// <summary>
	/// Tuning values read by Start (focus gains), CombatRoutine (halt range), MarkTakingFire
	/// (reaction window) and the agent routines (countermeasure delay range).
	/// </summary>
	public AiParameters PARAMETERS = new AiParameters
	{
		HALT_LONG_RANGE_ENGAGEMENT_RANGE = 50f,
		FOCUS_DISTANCE_GAIN_INFANTRY = 20f,
		FOCUS_DISTANCE_GAIN_VEHICLES = 40f,
		FOCUS_DISTANCE_GAIN_HUGE_VEHICLES = 80f,
		TAKING_FIRE_REACTION_TIME = 2f,
		MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN = 0.5f,
		MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX = 1.5f
	};

	public Squad squad;

	public Actor target;

	public Vehicle targetVehicle;

	public Vehicle repairTarget;

	public int waypoint;

	/// <summary>
	/// Holds the last destination passed to SetPath, so RecalculatePath and SquadRoutine can
	/// rebuild or compare the current goal.
	/// </summary>
	public GotoRequest lastGotoRequest;

	public bool isSprinting;

	/// <summary>
	/// Set by CombatGoto when the leader's path is replaced by a combat move. SquadRoutine clears
	/// it once that path ends and reissues the squad's last move segment.
	/// </summary>
	public bool combatMovementHasOverridenLeaderPath;

	public bool engageTargetWhileProne;

	public bool cachedIsFollowing;

	public bool aboutToEnterCaptureZoneAttack;

	public float vehicleSpeedLimitMultiplier = 1f;

	public bool forceAntiStuckReverse;

	public int antiStuckEvents;

	public bool signalPassengersEnterAircraft;

	public bool waitForPlayer;

	public bool canTurnCarTowardsWaypoint;

	public Vector3 takingFireDirection;

	public Focus infantryFocus;

	public Focus vehicleFocus;

	public Focus hugeVehicleFocus;

	/// <summary>
	/// While no missile tracks the driven vehicle, the agent routines restart this timer every
	/// frame with a random lifetime. When tracking begins it is no longer restarted, so it runs out
	/// 0.5 to 1.5 s later.
	/// </summary>
	public TimedAction countermeasureReactAction = new TimedAction(1f);

	public TimedAction vehicleIsNotStuckAction = new TimedAction(2.5f);

	public TimedAction forceReverseAction = new TimedAction(1.5f);

	public TimedAction attackRunAction = new TimedAction(4f);

	public TimedAction attackRunCooldownAction = new TimedAction(8f);

	public TimedAction helicopterTakeoffAction = new TimedAction(2f);

	public TimedAction sprintCooldownAction = new TimedAction(8f);

	public TimedAction keepTargetAction = new TimedAction(3f);

	private TimedAction sprintAction = new TimedAction(4f);

	private TimedAction haltAction = new TimedAction(1f);

	private TimedAction takingFireAction = new TimedAction(2f);

	private TimedAction temporaryCoverAction = new TimedAction(4f);

	private TimedAction strafeAction = new TimedAction(2f);

	private TimedAction gotoFollowPointCooldownAction = new TimedAction(1f);

	/// <summary>
	/// Waypoints of the current move. Null means no path. SetPath builds it as the single
	/// destination point.
	/// </summary>
	private Vector3[] path;

	public bool isSquadLeader
	{
		get
		{
			return squad != null && squad.leader == this;
		}
	}

	public bool hasPath
	{
		get
		{
			// Counts as arrived once the ground-plane distance to the last point is 1 m or less. A
			// destination 0.8 m away horizontally but 5 m higher therefore gives no path.
			return path != null && (path[path.Length - 1] - actor.Position()).ToGround().magnitude > ARRIVE_DISTANCE;
		}
	}

	public float targetDistance
	{
		get
		{
			// Throws if target is null, so callers check HasTarget or HasSpottedTarget first.
			return Vector3.Distance(actor.Position(), target.Position());
		}
	}

	public EvaluatedWeaponEffectiveness targetEffectiveness
	{
		get
		{
			return GetWeaponEffectivenessAgainstTarget(actor.activeWeapon, target);
		}
	}

	private void Start()
	{
		// The focus objects must exist before CombatRoutine first calls UpdateTargetDistance. Each
		// routine's first yield gives Start time to finish.
		infantryFocus = new Focus(PARAMETERS.FOCUS_DISTANCE_GAIN_INFANTRY);
		vehicleFocus = new Focus(PARAMETERS.FOCUS_DISTANCE_GAIN_VEHICLES);
		hugeVehicleFocus = new Focus(PARAMETERS.FOCUS_DISTANCE_GAIN_HUGE_VEHICLES);
		StartCoroutine(FlipDelayAgentRoutine());
		StartCoroutine(SquadRoutine());
		StartCoroutine(CombatRoutine());
	}

	public bool HasTarget()
	{
		return target != null;
	}

	public bool HasSpottedTarget()
	{
		return HasTarget() && ActorManager.ActorsCanSeeEachOther(actor, target);
	}

	/// <summary>
	/// The prone decision only resets when the target actually changes. Every call, even with the
	/// same target, restarts the keep-target window.
	/// </summary>
	public void SetTarget(Actor newTarget)
	{
		if (newTarget != target)
		{
			engageTargetWhileProne = false;
		}
		target = newTarget;
		keepTargetAction.Start();
	}

	public void DropTarget()
	{
		target = null;
		engageTargetWhileProne = false;
	}

	public bool KeepTarget()
	{
		return !IsTakingFire();
	}

	/// <summary>
	/// A target sitting in a seat is judged by the weapon's vehicle rating, otherwise by its
	/// infantry rating. Preferred maps to Preferred, Yes to Standard, and anything else to No.
	/// </summary>
	public EvaluatedWeaponEffectiveness GetWeaponEffectivenessAgainstTarget(Weapon weapon, Actor target)
	{
		Weapon.Effectiveness effectiveness = target.seat != null ? weapon.configuration.effVehicle : weapon.configuration.effInfantry;
		if (effectiveness == Weapon.Effectiveness.Preferred)
		{
			return EvaluatedWeaponEffectiveness.Preferred;
		}
		return effectiveness == Weapon.Effectiveness.Yes ? EvaluatedWeaponEffectiveness.Standard : EvaluatedWeaponEffectiveness.No;
	}

	/// <summary>
	/// Each hit restarts the reaction window, so repeated fire keeps IsTakingFire true and
	/// overwrites the remembered direction with the newest one.
	/// </summary>
	public void MarkTakingFire(Vector3 direction)
	{
		takingFireDirection = direction;
		takingFireAction.StartLifetime(PARAMETERS.TAKING_FIRE_REACTION_TIME);
	}

	public bool IsTakingFire()
	{
		return !takingFireAction.TrueDone();
	}

	public bool HasPath()
	{
		return hasPath;
	}

	public Vector3 GetWaypointDelta()
	{
		return path[waypoint] - actor.Position();
	}

	/// <summary>
	/// Reads waypoint + 1, so call it only when IsLastWaypoint is false.
	/// </summary>
	public Vector3 GetUpcomingBetweenWaypointsDelta()
	{
		return path[waypoint + 1] - path[waypoint];
	}

	public bool IsLastWaypoint()
	{
		// With the one-point paths SetPath builds, waypoint 0 is already the last.
		return waypoint >= path.Length - 1;
	}

	/// <summary>
	/// Goto asks for the closest navmesh point. GotoExactDestination asks for the exact point. Both
	/// go through SetPath.
	/// </summary>
	public void Goto(Vector3 point, bool sprint)
	{
		SetPath(point, true, sprint);
	}

	public void GotoExactDestination(Vector3 point, bool sprint)
	{
		SetPath(point, false, sprint);
	}

	public void GotoTargetVehicle(bool sprint)
	{
		GotoExactDestination(targetVehicle.transform.position, sprint);
	}

	/// <summary>
	/// Rebuilds the path to the last requested destination without sprinting. The anti-stuck
	/// reverse uses it after backing up.
	/// </summary>
	public void RecalculatePath()
	{
		SetPath(lastGotoRequest.destination, lastGotoRequest.closestOnNavmesh, false);
	}

	/// <summary>
	/// Replaces any current path and restarts at waypoint 0. The request is stored first so
	/// RecalculatePath can repeat it.
	/// </summary>
	private void SetPath(Vector3 destination, bool closestOnNavmesh, bool sprint)
	{
		lastGotoRequest.destination = destination;
		lastGotoRequest.closestOnNavmesh = closestOnNavmesh;
		path = new Vector3[] { destination };
		waypoint = 0;
		if (sprint)
		{
			StartSprint();
		}
	}

	/// <summary>
	/// Pass false to stop moving but keep the boarding goal, as the seat-entry code does right
	/// before it seats the actor.
	/// </summary>
	public void CancelPath(bool clearTargetVehicle)
	{
		path = null;
		if (clearTargetVehicle)
		{
			DropTargetVehicle();
		}
	}

	/// <summary>
	/// Needs a squad with a leader. The follow point is 3 m behind the leader along its facing, and
	/// each call starts a 1 s cooldown that SquadRoutine checks before calling again.
	/// </summary>
	public void GotoFollowPoint()
	{
		Actor leader = squad.leader.actor;
		gotoFollowPointCooldownAction.Start();
		Goto(leader.Position() - leader.transform.forward * FOLLOW_DISTANCE, false);
	}

	public bool GotoFollowPointIsCoolingDown()
	{
		return !gotoFollowPointCooldownAction.TrueDone();
	}

	public void Halt(float seconds)
	{
		haltAction.StartLifetime(seconds);
	}

	public bool IsHalted()
	{
		return !haltAction.TrueDone();
	}

	public bool IsMoving()
	{
		return hasPath && !IsHalted();
	}

	public bool UpdateSprintFlag()
	{
		// Sprinting only holds while the sprint window runs, the actor has a path, is not halted
		// and is on foot.
		return !sprintAction.TrueDone() && IsMoving() && !isSeated;
	}

	public void StartSprint()
	{
		sprintAction.Start();
		sprintCooldownAction.Start();
	}

	/// <summary>
	/// Combat moves may replace the path only for an actor on foot who is not boarding a vehicle
	/// and not already heading to cover.
	/// </summary>
	public bool AllowCombatOverrideMovement()
	{
		return !isSeated && !IsEnteringVehicle() && !IsInTemporaryCover();
	}

	/// <summary>
	/// Moves 4 m along the ground-projected direction. A zero or purely vertical direction
	/// normalizes to zero, so the goal becomes the actor's own position.
	/// </summary>
	public void FindTemporaryCoverTowardsDirection(Vector3 direction)
	{
		CombatGoto(actor.Position() + direction.ToGround().normalized * TEMPORARY_COVER_DISTANCE);
		temporaryCoverAction.Start();
	}

	public void FindTemporaryCoverTowardsPosition(Vector3 position)
	{
		FindTemporaryCoverTowardsDirection(position - actor.Position());
	}

	public bool IsInTemporaryCover()
	{
		return !temporaryCoverAction.TrueDone();
	}

	/// <summary>
	/// (delta.z, 0, -delta.x) is delta turned 90 degrees in the ground plane. For a target 10 m
	/// along +z, that gives (10, 0, 0), so the actor steps 3 m along +x or -x, picked at random.
	/// </summary>
	public void StrafeTarget()
	{
		Vector3 delta = target.Position() - actor.Position();
		float side = UnityEngine.Random.Range(-1f, 1f) < 0f ? -STRAFE_DISTANCE : STRAFE_DISTANCE;
		CombatGoto(actor.Position() + new Vector3(delta.z, 0f, -delta.x).normalized * side);
		strafeAction.Start();
	}

	public bool IsStrafingTarget()
	{
		return !strafeAction.TrueDone();
	}

	/// <summary>
	/// Marks the move for a leader only. The |= keeps an earlier mark until SquadRoutine clears it.
	/// </summary>
	private void CombatGoto(Vector3 point)
	{
		Goto(point, false);
		combatMovementHasOverridenLeaderPath |= isSquadLeader;
	}

	public bool IsMeleeCharging()
	{
		return HasSpottedTarget() && actor.activeWeapon != null && actor.activeWeapon.configuration.melee;
	}

	/// <summary>
	/// Lying prone is chosen only against infantry beyond HALT_LONG_RANGE_ENGAGEMENT_RANGE, which
	/// is 50 m by default.
	/// </summary>
	public void CheckEngageTargetWhileProne()
	{
		engageTargetWhileProne = target.seat == null && targetDistance > PARAMETERS.HALT_LONG_RANGE_ENGAGEMENT_RANGE;
	}

	public bool Prone()
	{
		return engageTargetWhileProne;
	}

	public void PushAntiStuckEvent()
	{
		antiStuckEvents++;
	}

	public bool PlayerIsApproaching()
	{
		Actor player = ActorManager.instance.player;
		// True only for a player on foot within 15 m. The agent routines use it to decide whether
		// a vehicle should wait.
		return player != null && player.seat == null && Vector3.Distance(player.Position(), actor.Position()) < PLAYER_APPROACH_DISTANCE;
	}

	public bool HasTargetVehicle()
	{
		return targetVehicle != null;
	}

	public bool IsEnteringVehicle()
	{
		return HasTargetVehicle() && !isSeated;
	}

	public void DropTargetVehicle()
	{
		targetVehicle = null;
	}

	public void EnterSeat(Seat seat)
	{
		seat.occupant = actor;
		actor.seat = seat;
		DropTargetVehicle();
		vehicleIsNotStuckAction.Start();
	}

	/// <summary>
	/// Puts the actor at the vehicle's origin before unlinking both sides of the seat. actor.seat
	/// must not be null.
	/// </summary>
	public void LeaveVehicle(bool forced)
	{
		actor.transform.position = actor.seat.vehicle.transform.position;
		actor.seat.occupant = null;
		actor.seat = null;
	}

	/// <summary>
	/// Leaves the current squad, if any, and founds a new one that copies the old order, or gets a
	/// null order when there was no squad.
	/// </summary>
	public void CreateRogueSquad()
	{
		DropTargetVehicle();
		Squad.Order order = squad != null ? squad.order : null;
		squad?.members.Remove(this);
		new Squad(this).order = order;
	}

	/// <summary>
	/// Needs a non-null squad.
	/// </summary>
	public bool IsPatrolingBase()
	{
		return squad.order != null && squad.order.type == Squad.Order.Type.PatrolBase;
	}

	public bool IsRepairing()
	{
		return repairTarget != null;
	}

	/// <summary>
	/// Activates the first weapon in the list that can repair. If none can, the active weapon stays
	/// as it is.
	/// </summary>
	public void SwitchToRepairWeapon()
	{
		foreach (Weapon weapon in actor.weapons)
		{
			if (weapon.CanRepair())
			{
				actor.activeWeapon = weapon;
				return;
			}
		}
	}

	private IEnumerator<object> AgentRoutine()
	{
		yield return 0;
		while (true)
		{
			// A boarding target that has been deactivated in the scene is dropped, so the actor
			// stops walking to it.
			if (!isDriver && targetVehicle != null && !targetVehicle.gameObject.activeInHierarchy)
			{
				DropTargetVehicle();
			}
			// isDriver is checked first so that actor.seat is only read for drivers.
			if (!isDriver || !actor.seat.vehicle.IsBeingTrackedByMissile())
			{
				countermeasureReactAction.StartLifetime(UnityEngine.Random.Range(PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN, PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX));
			}
			if (isDriver)
			{
				// Resets each frame and then takes the smallest multiplier of all zones containing
				// the actor. Overlapping zones of 0.5 and 0.8 give 0.5.
				vehicleSpeedLimitMultiplier = 1f;
				foreach (SpeedLimitZone speedLimitZone in ActorManager.instance.speedLimitZones)
				{
					if (speedLimitZone.IsInside(actor.Position()))
					{
						vehicleSpeedLimitMultiplier = Mathf.Min(vehicleSpeedLimitMultiplier, speedLimitZone.speedMultiplier);
					}
				}
			}
			if (isSeated && actor.seat.vehicle != null && isDriver)
			{
				Vehicle vehicle = actor.seat.vehicle;
				Type type = vehicle.GetType();
				Matrix4x4 localToWorldMatrix = vehicle.transform.localToWorldMatrix;
				Vector3 transformCenterWorld = localToWorldMatrix.MultiplyPoint(Vector3.zero);
				Vector3 up = localToWorldMatrix.MultiplyVector(Vector3.up);
				Vector3 forward = localToWorldMatrix.MultiplyVector(Vector3.forward);
				// A leader's vehicle flipped so its up axis points downward is marked stuck, and
				// the squad continues on foot.
				if (isSquadLeader && up.y < 0f)
				{
					vehicle.stuck = true;
					squad.ContinueOnFoot();
				}
				else if (hasPath)
				{
					forceAntiStuckReverse = false;
					bool isCarType = type == typeof(Car) || type == typeof(Boat) || type == typeof(Tank);
					// Cars, boats and tanks on the player's team wait while they have free seats,
					// the squad is not led by the player, and the player approaches on foot.
					waitForPlayer = (isCarType && !vehicle.IsFull() && actor.team == GameManager.PlayerTeam() && !squad.HasPlayerLeader() && PlayerIsApproaching());
					if (type == typeof(ArcadeCar))
					{
						Vector3 waypointDelta = GetWaypointDelta();
						ArcadeCar arcadeCar = (ArcadeCar)vehicle;
						canTurnCarTowardsWaypoint = arcadeCar.CanTurnTowards(waypointDelta);
					}
					if (!IsLastWaypoint() && isCarType)
					{
						Vector3 upcomingBetweenWaypointsDelta = GetUpcomingBetweenWaypointsDelta().ToGround();
						// Two waypoints that share a ground position give no heading to steer
						// along, so the next one is taken at once.
						if (upcomingBetweenWaypointsDelta == Vector3.zero)
						{
							waypoint++;
						}
					}
					if (squad == null || !squad.pickingUpPassengers)
					{
						Vector3 localVelocity = vehicle.LocalVelocity();
						// Moving faster than 1 m/s forward or backward, or being deliberately
						// halted, restarts the 2.5 s grace period. Only if the grace period runs
						// out does the vehicle count as stuck.
						if (IsHalted() || Mathf.Abs(localVelocity.z) > 1f)
						{
							vehicleIsNotStuckAction.StartLifetime(2.5f);
						}
						else if (vehicleIsNotStuckAction.TrueDone())
						{
							// Watercraft out of water cannot reverse free. Unless the vehicle
							// roams, the squad gives it up and walks.
							if (vehicle.IsWatercraft() && vehicle.aiType != Vehicle.AiType.Roam && !vehicle.IsInWater())
							{
								vehicle.stuck = true;
								squad.ContinueOnFoot();
							}
							else
							{
								PushAntiStuckEvent();
								forceAntiStuckReverse = true;
								Debug.Log("Force Reverse");
								forceReverseAction.Start();
								// This loop suspends the routine for the whole reverse (1.5 s), so
								// no other agent logic runs meanwhile.
								while (!forceReverseAction.TrueDone())
								{
									yield return 0;
								}
								forceAntiStuckReverse = false;
								// The actor may have left the seat during the reverse. If so, the
								// loop starts over instead of reading the seat.
								if (!isSeated)
								{
									continue;
								}
								// A longer 3.5 s grace period lets the vehicle pick up speed on
								// the new path before it can be judged stuck again.
								vehicleIsNotStuckAction.StartLifetime(3.5f);
								RecalculatePath();
							}
						}
					}
				}
				// Starts a 4 s attack run when the target is in front of the vehicle (positive
				// dot), closer than 300 m and visible, and no run or cooldown is active.
				if (actor.seat.HasAnyMountedWeapons() && HasSpottedTarget() && Vector3.Dot(forward, target.CenterPosition() - transformCenterWorld) > 0f && attackRunAction.TrueDone() && attackRunCooldownAction.TrueDone() && Vector3.Distance(transformCenterWorld, target.transform.position) < 300f)
				{
					attackRunAction.StartLifetime(4f);
					attackRunCooldownAction.StartLifetime(8f);
				}
				if (squad.ShouldWaitForPassengers(vehicle))
				{
					helicopterTakeoffAction.Start();
					signalPassengersEnterAircraft = false;
				}
				if (type == typeof(Airplane) && actor.seat.HasAnyMountedWeapons() && HasSpottedTarget() && attackRunAction.TrueDone())
				{
					Vector3 attackDelta = target.CenterPosition() - transformCenterWorld;
					Vector3 horizontalAttackDelta = attackDelta.ToGround();
					// Positive when the target is below the vehicle. A target 100 m away
					// horizontally and 40 m lower gives about 21.8 degrees, which passes the 30
					// degree limit.
					float angleBelowHorizon = -Mathf.Atan2(attackDelta.y, horizontalAttackDelta.magnitude) * Mathf.Rad2Deg;
					// The dot above 0.9 requires the nose to point within about 26 degrees of the
					// target horizontally. Closer than 80 m on the ground plane, no run starts.
					if (attackRunAction.TrueDone() && attackRunCooldownAction.TrueDone() && Vector3.Dot(forward.ToGround().normalized, horizontalAttackDelta.normalized) > PLANE_START_ATTACK_DOT && horizontalAttackDelta.magnitude > 80f && angleBelowHorizon < 30f)
					{
						attackRunAction.StartLifetime(8f);
						attackRunCooldownAction.StartLifetime(8f);
					}
				}
			}
			// Boarding starts within 4 m plus the vehicle's pathing radius of its origin. A full
			// vehicle sends the actor off as its own squad instead.
			if (actor.CanEnterSeat() && HasTargetVehicle() && Vector3.Distance(actor.CenterPosition(), targetVehicle.transform.position) < 4f + targetVehicle.pathingRadius)
			{
				CancelPath(clearTargetVehicle: false);
				if (!targetVehicle.IsFull())
				{
					// Only a regular member boarding its own squad's vehicle under an AI leader
					// asks for a non-exclusive seat.
					bool exclusive = squad == null || squad.squadVehicle != targetVehicle || isSquadLeader || squad.HasPlayerLeader();
					EnterSeat(targetVehicle.GetEmptySeat(exclusive));
				}
				else
				{
					CreateRogueSquad();
				}
			}
			yield return 0;
		}
	}

	private IEnumerator<object> SquadRoutine()
	{
		yield return 0;
		while (true)
		{
			isSprinting = UpdateSprintFlag();
			aboutToEnterCaptureZoneAttack = false;
			// Re-aims the walk at the vehicle when the current goal is a navmesh-snapped point or
			// lies more than 4 m, on the ground plane, from the vehicle.
			if (IsEnteringVehicle() && hasPath && !IsInTemporaryCover() && (lastGotoRequest.closestOnNavmesh || (lastGotoRequest.destination - targetVehicle.transform.position).ToGround().magnitude > 4f))
			{
				GotoTargetVehicle(false);
			}
			// Actors without a squad skip everything below, including cover and repair handling.
			if (squad == null)
			{
				yield return 0;
				continue;
			}
			if (isSquadLeader)
			{
				// A leader with no target sprints whenever the 8 s sprint cooldown has run out.
				if (hasPath && sprintCooldownAction.TrueDone() && !HasTarget())
				{
					StartSprint();
				}
				if (!hasPath && combatMovementHasOverridenLeaderPath)
				{
					combatMovementHasOverridenLeaderPath = false;
					squad.ReissueLastMoveSegment();
				}
				squad.Update();
				if (squad.order != null && squad.order.type == Squad.Order.Type.Attack && squad.order.target != null)
				{
					float distance = Vector3.Distance(transform.position, squad.order.target.transform.position);
					float captureRange = squad.order.target.GetCaptureRange();
					// True only in the ring between the capture range and twice that range. With a
					// 10 m range, a leader 15 m away counts, one 8 m or 25 m away does not.
					aboutToEnterCaptureZoneAttack = distance < 2f * captureRange && distance > captureRange;
				}
			}
			if (!isSeated && AllowCombatOverrideMovement())
			{
				// Cover is tried first when the squad allows it. Otherwise a spotted target within
				// 30 m is strafed, once per strafe window.
				if (squad == null || squad.AllowTakeTemporaryCover())
				{
					if (IsTakingFire())
					{
						FindTemporaryCoverTowardsDirection(takingFireDirection);
						StartSprint();
					}
					else if (HasSpottedTarget())
					{
						FindTemporaryCoverTowardsPosition(target.CenterPosition());
						StartSprint();
					}
				}
				else if (HasSpottedTarget() && !IsStrafingTarget() && targetDistance < 30f)
				{
					StrafeTarget();
				}
			}
			if (IsPatrolingBase())
			{
				if (!hasPath)
				{
					Goto(squad.order.source.RandomPatrolPosition(), false);
				}
			}
			else if (!isSquadLeader)
			{
				if (cachedIsFollowing)
				{
					if (!actor.parachuteDeployed && !GotoFollowPointIsCoolingDown())
					{
						GotoFollowPoint();
					}
				}
				else if (!HasPath() && squad.passengersDroppedOutsideTransportVehicle && !squad.pickingUpPassengers && squad.order != null)
				{
					Goto(squad.order.target.RandomPositionInCaptureZone(), false);
				}
				else if (squad.HasPlayerLeader() && isSeated && actor.seat.vehicle.claimingSquad != squad && !actor.seat.vehicle.playerIsInside)
				{
					LeaveVehicle(false);
				}
			}
			if (IsRepairing() && !actor.activeWeapon.CanRepair())
			{
				SwitchToRepairWeapon();
			}
			// If the walk to the vehicle ended without boarding, a new exact-destination walk to
			// the vehicle starts.
			if (IsEnteringVehicle() && !hasPath)
			{
				GotoExactDestination(targetVehicle.transform.position, false);
			}
			yield return 0;
		}
	}

	private IEnumerator<object> UpgradedAgentRoutine()
	{
		yield return 0;
		while (true)
		{
			if (!isDriver && targetVehicle != null && !targetVehicle.gameObject.activeInHierarchy)
			{
				DropTargetVehicle();
			}
			if (!isDriver || !actor.seat.vehicle.IsBeingTrackedByMissile())
			{
				countermeasureReactAction.StartLifetime(UnityEngine.Random.Range(PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MIN, PARAMETERS.MISSILE_LAUNCH_COUNTERMEASURE_TIME_MAX));
			}
			if (isDriver)
			{
				vehicleSpeedLimitMultiplier = 1f;
				foreach (SpeedLimitZone speedLimitZone in ActorManager.instance.speedLimitZones)
				{
					if (speedLimitZone.IsInside(actor.Position()))
					{
						vehicleSpeedLimitMultiplier = Mathf.Min(vehicleSpeedLimitMultiplier, speedLimitZone.speedMultiplier);
					}
				}
			}
			if (isSeated && actor.seat.vehicle != null && isDriver)
			{
				Vehicle vehicle = actor.seat.vehicle;
				Type type = vehicle.GetType();
				Matrix4x4 localToWorldMatrix = vehicle.transform.localToWorldMatrix;
				Vector3 transformCenterWorld = localToWorldMatrix.MultiplyPoint(Vector3.zero);
				Vector3 up = localToWorldMatrix.MultiplyVector(Vector3.up);
				Vector3 forward = localToWorldMatrix.MultiplyVector(Vector3.forward);
				// Same as the flip check above, except airplanes are never given up as stuck for
				// being upside down.
				if (isSquadLeader && up.y < 0f && type != typeof(Airplane))
				{
					vehicle.stuck = true;
					squad.ContinueOnFoot();
				}
				else if (hasPath)
				{
					forceAntiStuckReverse = false;
					bool isCarType = type == typeof(Car) || type == typeof(Boat) || type == typeof(Tank);
					waitForPlayer = (isCarType && !vehicle.IsFull() && actor.team == GameManager.PlayerTeam() && !squad.HasPlayerLeader() && PlayerIsApproaching());
					if (type == typeof(ArcadeCar))
					{
						Vector3 waypointDelta = GetWaypointDelta();
						ArcadeCar arcadeCar = (ArcadeCar)vehicle;
						canTurnCarTowardsWaypoint = arcadeCar.CanTurnTowards(waypointDelta);
					}
					if (!IsLastWaypoint() && isCarType)
					{
						Vector3 upcomingBetweenWaypointsDelta = GetUpcomingBetweenWaypointsDelta().ToGround();
						if (upcomingBetweenWaypointsDelta == Vector3.zero)
						{
							waypoint++;
						}
					}
					if (squad == null || !squad.pickingUpPassengers)
					{
						Vector3 localVelocity = vehicle.LocalVelocity();
						if (IsHalted() || Mathf.Abs(localVelocity.z) > 1f)
						{
							vehicleIsNotStuckAction.StartLifetime(2.5f);
						}
						else if (vehicleIsNotStuckAction.TrueDone())
						{
							if (vehicle.IsWatercraft() && vehicle.aiType != Vehicle.AiType.Roam && !vehicle.IsInWater())
							{
								vehicle.stuck = true;
								squad.ContinueOnFoot();
							}
							else
							{
								PushAntiStuckEvent();
								forceAntiStuckReverse = true;
								Debug.Log("Force Reverse");
								forceReverseAction.Start();
								while (!forceReverseAction.TrueDone())
								{
									yield return 0;
								}
								forceAntiStuckReverse = false;
								if (!isSeated)
								{
									continue;
								}
								vehicleIsNotStuckAction.StartLifetime(3.5f);
								RecalculatePath();
							}
						}
					}
				}
				// Here attack runs and waiting for passengers apply only to helicopters.
				if (type == typeof(Helicopter))
				{
					if (actor.seat.HasAnyMountedWeapons() && HasSpottedTarget() && Vector3.Dot(forward, target.CenterPosition() - transformCenterWorld) > 0f && attackRunAction.TrueDone() && attackRunCooldownAction.TrueDone() && Vector3.Distance(transformCenterWorld, target.transform.position) < 300f)
					{
						attackRunAction.StartLifetime(4f);
						attackRunCooldownAction.StartLifetime(8f);
					}
					if (squad.ShouldWaitForPassengers(vehicle))
					{
						helicopterTakeoffAction.Start();
						signalPassengersEnterAircraft = false;
					}
				}
				if (type == typeof(Airplane) && actor.seat.HasAnyMountedWeapons() && HasSpottedTarget() && attackRunAction.TrueDone())
				{
					Vector3 attackDelta = target.CenterPosition() - transformCenterWorld;
					Vector3 horizontalAttackDelta = attackDelta.ToGround();
					float angleBelowHorizon = -Mathf.Atan2(attackDelta.y, horizontalAttackDelta.magnitude) * Mathf.Rad2Deg;
					if (attackRunAction.TrueDone() && attackRunCooldownAction.TrueDone() && Vector3.Dot(forward.ToGround().normalized, horizontalAttackDelta.normalized) > PLANE_START_ATTACK_DOT && horizontalAttackDelta.magnitude > 80f && angleBelowHorizon < 30f)
					{
						attackRunAction.StartLifetime(8f);
						attackRunCooldownAction.StartLifetime(8f);
					}
				}
			}
			if (actor.CanEnterSeat() && HasTargetVehicle() && Vector3.Distance(actor.CenterPosition(), targetVehicle.transform.position) < 4f + targetVehicle.pathingRadius)
			{
				CancelPath(clearTargetVehicle: false);
				if (!targetVehicle.IsFull())
				{
					bool exclusive = squad == null || squad.squadVehicle != targetVehicle || isSquadLeader || squad.HasPlayerLeader();
					EnterSeat(targetVehicle.GetEmptySeat(exclusive));
				}
				else
				{
					CreateRogueSquad();
				}
			}
			yield return 0;
		}
	}

	private IEnumerator<object> CombatRoutine()
	{
		yield return 0;
		while (true)
		{
			// A melee weapon against a spotted target makes the actor sprint to a point one unit
			// short of the target along its own facing.
			if (IsMeleeCharging())
			{
				Goto(target.Position() - actor.transform.forward, false);
				StartSprint();
			}
			// The current target is kept while the actor is not under fire and the 3 s keep window
			// is running. The window restarts while the target stays visible and the active weapon
			// is rated above No against it.
			if (target != null && KeepTarget() && !keepTargetAction.TrueDone())
			{
				if (ActorManager.ActorsCanSeeEachOther(actor, target) && actor.activeWeapon != null && GetWeaponEffectivenessAgainstTarget(actor.activeWeapon, target) > EvaluatedWeaponEffectiveness.No)
				{
					keepTargetAction.Start();
				}
			}
			else
			{
				// Once the window ends or fire is taken, the next target from ActorManager
				// replaces the old one. With no candidate, the old target is dropped.
				Actor nextTargetOfActor = ActorManager.GetNextTargetOfActor(actor);
				if (nextTargetOfActor != null)
				{
					SetTarget(nextTargetOfActor);
				}
				else if (target != null)
				{
					DropTarget();
				}
			}
			if (HasSpottedTarget())
			{
				// All three focus distances follow the same target distance, each at its own gain.
				infantryFocus.UpdateTargetDistance(targetDistance);
				vehicleFocus.UpdateTargetDistance(targetDistance);
				hugeVehicleFocus.UpdateTargetDistance(targetDistance);
				if (AllowCombatOverrideMovement())
				{
					if (!engageTargetWhileProne)
					{
						CheckEngageTargetWhileProne();
					}
					if (actor.activeWeapon != null && actor.activeWeapon.configuration.haltStrategy > Weapon.HaltStrategy.Never && !IsTakingFire())
					{
						Weapon.HaltStrategy haltStrategy = actor.activeWeapon.configuration.haltStrategy;
						bool haltsOnlyWhenPreferred = haltStrategy == Weapon.HaltStrategy.PreferredAnyRange || haltStrategy == Weapon.HaltStrategy.PreferredLongRange;
						bool haltsOnlyAtLongRange = haltStrategy == Weapon.HaltStrategy.AlwaysLongRange || haltStrategy == Weapon.HaltStrategy.PreferredLongRange;
						// Halts for 1 s when the weapon's strategy allows it. Preferred strategies
						// need a Preferred rating, and long-range strategies need the target
						// beyond the halt range. A prone actor that is still moving is halted in
						// any case.
						if (((!haltsOnlyWhenPreferred || targetEffectiveness == EvaluatedWeaponEffectiveness.Preferred || targetEffectiveness == EvaluatedWeaponEffectiveness.PreferredRangePenalty) && (!haltsOnlyAtLongRange || targetDistance > PARAMETERS.HALT_LONG_RANGE_ENGAGEMENT_RANGE)) || (Prone() && IsMoving()))
						{
							Halt(1f);
						}
					}
				}
				yield return 0;
			}
			else
			{
				yield return 0;
			}
		}
	}
}
