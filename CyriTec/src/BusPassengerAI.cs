/*
 * Moves a CharacterNPC onto a bus, through the bus's internal node graph, and off again, while the
 * character controller is switched off. addedToPuppet records boarding state for each puppet in
 * _targetData. executeOn then runs every frame: first to a step point outside the door, then to
 * the entry node, then from node to node, reserving nodes through the bus's busy flags so
 * passengers do not overlap. A leaving passenger walks to the step-off point and is handed to
 * removePassenger. removedFromPuppet restores the controller and speed and sets the character on a
 * NavMesh path to a free waiting point at the last stop.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusPassengerAI
	: Behavior
{
	#region Constructor

	public BusPassengerAI( SmartBus bus )
		: base( 10 )
	{
		_bus = bus;
	}

	#endregion

	#region Instance constants

	public const float inBusSpeedFactor = 0.5f;
	public const float speedSmoothTime = 0.5f;

	#endregion

	#region Instance fields

	private SmartBus _bus;

	private Dictionary<Puppet, Data> _targetData = new Dictionary<Puppet, Data>();

	#endregion

	#region Instance properties

	public override bool isInputBehavior()
	{
		return false;
	}

	#endregion

	#region Utils

	/// <summary>
	/// With a character position, the step point depends on distance: beyond 2 m it lies 1 m
	/// outward from the door; between 1 and 2 m it lies 1 m from the door toward the character;
	/// within 1 m it lies 90% of the way to the character. For example, a character 1.5 m away gets
	/// a point 1 m along the line to her.
	/// </summary>
	private UnityEngine.Vector3 calcBusStepOnOffPos( int doorIndex, UnityEngine.Vector3? curCharPos = null )
	{
		// The default step point is one meter away from the bus door.
		UnityEngine.Vector3 busSteponPos = _bus.getBus().getDoorBottomPos(doorIndex);
		if ( curCharPos != null )
		{
			UnityEngine.Vector3 targetDiff = curCharPos.Value - busSteponPos;
			float distance = targetDiff.magnitude;
			if (distance > 2f)
				busSteponPos += _bus.getBus().getDoorOutwardsDir(doorIndex);
			else if (distance > 1f)
				busSteponPos += targetDiff/distance;
			else busSteponPos += targetDiff*0.9f;
		}
		else busSteponPos += _bus.getBus().getDoorOutwardsDir(doorIndex);
		
		// It must be placed on the ground.
		UnityEngine.RaycastHit hitInfo;
		// Casts only 1 m downward from the point. If nothing is hit, the point stays where it was
		// calculated.
		if ( Physics.Raycast( busSteponPos, Vector.Down, out hitInfo, 1.0f, Layers.Start().AddWalkable().AddStatic().AddGround() ) )
		{
			busSteponPos = hitInfo.point;
		}

		return busSteponPos;
	}


	/// <summary>
	/// This function is used to create a path immediately when a passenger has reached her destination
	/// without having to wait until she is removed and the normal path creation code within CharacterNPC
	/// code kicks in.
	/// </summary>
	private void createPathToWaitingPoint( CharacterNPC c, Data data )
	{
		// Needs a last reached stop with a waiting area and a free point. Otherwise
		// pathAfterUnboard keeps its current value, which may be null.
		SmartBusstop stop = ( _bus != null ? _bus.getLastReachedStop() : null );
		if ( stop != null && stop.getWaitingArea() )
		{
			UnityEngine.Vector3 waitPoint, waitPointLookAt;
			if ( stop.getWaitingArea().getFreePoint(out waitPoint, out waitPointLookAt) )
			{
				// Create a path to the target location.
				c.preCreatePathFromTo( data.busSteponPos, waitPoint, out data.pathAfterUnboard );
			}
		}
	}

	#endregion

	#region Behavior interface

	public override void addedToPuppet( Puppet pup )
	{
		CharacterNPC c = pup as CharacterNPC;
		if ( c == null )
		{
			return;
		}

		// Non-NPC puppets get no Data, so executeOn returns false for them before any lookup.
		Data data = new Data();

		//set up data structure
		c.enableCharController( false );
		// The entry node is marked busy at once so no other passenger steps onto it during
		// boarding.
		data.entryNode = _bus.getCurrNode( c );
		_bus.setPathNodeBusy( c, data.entryNode, true );
		data.insideBus = false;
		data.lastTargetNode = -1;
		// The door is the one closest to the entry node. A mismatch with the door's root node is
		// logged but boarding goes on.
		data.doorIndex = _bus.getBus().getClosestDoor( _bus.getPassengerNode( data.entryNode ).position );
		if ( data.entryNode != _bus.getRootNodeFromDoor( data.doorIndex ) )
		{
			UnityEngine.Debug.LogError( string.Format("The root node for the boarding door {0} does not match the entry node {1}!!", data.doorIndex, data.entryNode), pup );
		}

		data.busSteponPos = calcBusStepOnOffPos( data.doorIndex, pup.getPosition() );
		// A negative stepStartTime means the outside step point has not yet been reached.
		data.stepStartTime = -1;
		data.smoothSpeed = new Smoother.Value<float>( c.getForwardSpeed() );
		data.previousSpeed = c.getSpeed();
		// The current speed is saved first so that removedFromPuppet can restore it after the
		// fixed boarding speed of 3.
		c.speed = 3.0f;

		//dy data struct
		_targetData[pup] = data;
	}

	public override void removedFromPuppet( Puppet pup )
	{
		Data data = _targetData[pup];

		//remove passenger
		CharacterNPC c = pup as CharacterNPC;
		if ( c )
		{
			c.enableCharController( true );

			c.parentTo( null );
			// The in-bus speed modifier is set only once the passenger is inside, so it is reset
			// only in that case.
			if ( data == null || data.insideBus )
			{
				c.setSpeedModifier( "inBusSpeedFactor", 1.0f );
			}

			if ( data != null )
			{
				//stop occupying current node
				if ( data.entryNode >= 0 )
				{
					_bus.setPathNodeBusy( c, data.entryNode, false );
				}

				// Restore the previous speed.
				c.speed = data.previousSpeed;

				// If no unboarding path was built during the walk out, one more attempt is made
				// here. Failing that, the character gets no path and an error is logged.
				if ( data.pathAfterUnboard == null )
				{
					createPathToWaitingPoint( c, data );
				}

				if ( data.pathAfterUnboard != null )
				{
					c.setPath( data.pathAfterUnboard );
					c.followPath(true);
				}
				else
				{
					UnityEngine.Debug.LogError( "No path to a waiting point could be created!" );
				}
			}
		}

		// Data is always dropped, whether or not a character was found.
		_targetData.Remove( pup );
	}

	public override bool executeOn( Puppet pup, float dt )
	{
		base.executeOn( pup, dt );

		CharacterNPC c = pup as CharacterNPC;
		if ( c == null )
		{
			return false;
		}

		// Path following and target areas are switched off every frame, because this behavior sets
		// position and direction itself.
		c.followPath( false );
		c.setCurrTargetArea( null );
		Data data = _targetData[pup];
		c.setStrafeInput( 0.0f );
		if ( !data.insideBus )
		{
			c.parentTo( null );
			c.tempDenyDoingNothing( 1.0f );
			UnityEngine.Vector3 diff = Vector.Zero;
			// Phase one heads for the step point outside the door. Within 0.2 m, phase two starts
			// toward the entry node. In both phases, the move on this frame still uses the old
			// target.
			if ( data.stepStartTime < 0.0f )
			{
				diff = data.busSteponPos - c.getPosition();
				if ( diff.magnitude < 0.2f )
				{
					data.stepStartTime = UnityEngine.Time.time;
				}
			}
			else
			{
				diff = _bus.getPassengerNode( data.entryNode ).position - c.getPosition();
				// Reaching the entry node within 0.1 m completes boarding: the slower in-bus speed
				// applies, the bus is told which door type was used, and the door is released by
				// setting its index to -1.
				if ( diff.magnitude < 0.1f )
				{
					data.insideBus = true;
					data.stepStartTime = -1.0f;
					c.setSpeedModifier( "inBusSpeedFactor", inBusSpeedFactor );
					_bus.onPassengerBoarded( c, _bus.getBus().getDoorType(data.doorIndex), data.entryNode );
					data.doorIndex = -1; // release door
				}
			}

			// Normalizing leaves a zero vector at zero, so an exact hit on the target gives no
			// movement.
			diff.Normalize();

			// Smoothen forward speed.
			float actualSpeed = Smoother.linear( ref data.smoothSpeed, c.getSpeed(), speedSmoothTime );

			// Travel in direction of the diff vector.
			c.setPosition( c.getPosition() + actualSpeed * dt * diff );
			c.setForwardDirection( diff );
			c.setForwardInput( 1.0f );
		}
		else
		{
			// Parenting to the bus makes the passenger move with it, and the current node is
			// marked busy again every frame.
			c.parentTo( _bus.transform );
			_bus.setPathNodeBusy( c, _bus.getCurrNode( c ), true );

			// The path is rebuilt only when the bus gives a new target. Because lastTargetNode
			// starts at -1, the first frame inside always builds one. A leaving passenger switches
			// to the door closest to that target.
			if ( _bus.getTargetNode( c ) != data.lastTargetNode )
			{
				_bus.getFullPath( _bus.getCurrNode( c ), _bus.getTargetNode( c ), out data.path );
				if ( _bus.isPassengerLeaving( c ) )
				{
					data.doorIndex = _bus.getBus().getClosestDoor( _bus.getPassengerNode( _bus.getTargetNode( c ) ).position );
				}
			}
			data.lastTargetNode = _bus.getTargetNode( c );

			if ( _bus.isPassengerLeaving( c ) )
			{
				_bus.setRootNodeBusyUnboarding( data.entryNode );
			}

			WheelChairNPC wc = c as WheelChairNPC;

			if ( data.path.Count > 0 )
			{
				c.tempDenyDoingNothing( 1.0f );
				bool shouldMoveOn = true;
				Transform tNextNode = _bus.getPassengerNode( data.path[0] );
				UnityEngine.Vector3 diff = tNextNode.position - c.getPosition();
				float dist = diff.magnitude;
				diff.Normalize();

				// A wheelchair passenger holds still while more than one passenger is unboarding.
				if ( wc && _bus.getUnboardingPassengerCount() > 1 )
				{
					shouldMoveOn = false;
				}

				if ( shouldMoveOn )
				{
					if ( dist < 0.25f )
					{
						// Within 0.25 m of the next node, the passenger moves on only if that node
						// is the last one or the node after it is free. Then she releases the
						// reached node and reserves the next. Otherwise she waits at the node.
						if ( data.path.Count <= 1 || _bus.isPathNodeFree( c, data.path[1], data.path[0] ) )
						{
							_bus.setPathNodeBusy( c, data.path[0], false );
							data.path.RemoveAt( 0 );
							if ( data.path.Count > 0 )
							{
								_bus.setCurrNextNode( c, data.path[0] );
								_bus.setPathNodeBusy( c, data.path[0], true );
							}
						}
						else
						{
							UnityEngine.Debug.Log( string.Format("{0} waiting for waypoint", c), c );
							shouldMoveOn = false;
						}
					}
					else if ( dist <= _bus.getWaitingDistance( data.path[ 0 ], c ) )
					{
						UnityEngine.Debug.Log( string.Format("stopping: dist = {0}, minDist = {1}", dist, _bus.getWaitingDistance( data.path[ 0 ], c )) );
						shouldMoveOn = false;
					}
				}

				// A leaving passenger may walk only when the bus is at a stop that meets its
				// boarding conditions and her door is assigned, open, and has been open longer
				// than the door opening duration.
				bool hasStopSet = ( _bus.getCurrentBusStop() != null )
					&& _bus.getCurrentBusStop().checkBoardingConditions(
						_bus, 0.1f )
					&& data.doorIndex >= 0
					&& _bus.getBus().isDoorOpen( data.doorIndex )
					&& _bus.getBus().getLastDoorOpenChange( data.doorIndex ) + _bus.getBus().getDoorOpenDuration() < UnityEngine.Time.time;

				c.setSitting( false );
				// Movement also waits at least one second after any change in sitting, so standing
				// up finishes first.
				if ( shouldMoveOn && ( c.getLastSittingChangeTime() + 1.0f ) < UnityEngine.Time.time &&
					( !_bus.isPassengerLeaving( c ) || hasStopSet ) )
				{
					// Smoothen speed when moving within the bus.
					float speed = Smoother.linear( ref data.smoothSpeed, c.getSpeed(), speedSmoothTime );

					c.setPosition( c.getPosition() + speed * dt * diff );
					c.setForwardInput( 1.0f );
				}
				else
				{
					c.setForwardInput( 0.0f );
				}

				c.setForwardDirection( diff, forceMeshRotate: true );
			}
			else if ( _bus.isPassengerLeaving( c ) )
			{
				c.setRoadWalkable();
				c.setTempAvoidancePriorityRange(CharacterNPC.boardUnboardAvoidPriority);

				//local hack: a passenger leaving will deny anybody to do nothing for quite a while
				c.tempDenyDoingNothing( 10.0f );

				// A wheelchair passenger cannot step off until the ramp is fully extended, so she
				// asks for it and waits this frame.
				if ( wc && !_bus.getBus().isRampFullyExtended() )
				{
					// The wheel chair can not leave the bus at the moment. She has to wait until
					// the ramp has been extended.
					wc.requestRamp( _bus, getOff: true );
					c.setForwardInput( 0.0f );
					return true;
				}

				_bus.setPathNodeBusy( c, _bus.getTargetNode( c ), false );

				if ( data.doorIndex < 0 )
				{
					UnityEngine.Debug.LogWarning( "Passenger is leaving the bus, but has no doorIndex! " + c.name, c );
					// Calculate the closest door.
					data.doorIndex = _bus.getBus().getClosestDoor( _bus.getPassengerNode( _bus.getTargetNode( c ) ).position );
				}

				// The step-off point is calculated without a character position, so it lies 1 m
				// outward from the door. The path to the waiting point is rebuilt whenever that
				// point moves or no path exists.
				UnityEngine.Vector3 busSteponPos = calcBusStepOnOffPos( data.doorIndex );
				if ( data.busSteponPos != busSteponPos || data.pathAfterUnboard == null )
				{
					data.busSteponPos = busSteponPos;
					createPathToWaitingPoint( c, data );
				}

				UnityEngine.Vector3 diff = data.busSteponPos - c.getPosition();
				// Arrival needs a height gap under 0.05 m and a squared distance under 0.01, which
				// means within 0.1 m.
				if ( Mathf.Abs( diff.y ) < 0.05f && diff.sqrMagnitude < 0.01f )
				{
					// Remove passenger when it has reached the unboard spot.
					_bus.removePassenger( c );
				}
				else
				{
					diff.Normalize();
					c.setForwardDirection( diff );

					// Smoothen speed when moving towards the unboard spot.
					float speed = Smoother.linear( ref data.smoothSpeed, c.getSpeed(), speedSmoothTime );

					c.setPosition( c.getPosition() + speed * dt * diff );
					c.setForwardInput( 1.0f );
				}
			}
			else
			{
				//inside bus idling
				c.setForwardInput( 0.0f );
				// An idle passenger is snapped to her node's position and facing, sits only if
				// that node is a seat, and takes the bus's up vector.
				c.setDoingNothing( true );
				int currNode = _bus.getCurrNode( c );
				c.setSitting( _bus.isSeatNode( currNode ) );
				Transform t = _bus.getPassengerNode( currNode );
				c.setPosition( t.position );
				c.setForwardDirection( t.forward, forceMeshRotate: true );
				c.setUpVector( _bus.getBus().getUpVector() );
				// Resetting the smoothed speed makes the next move start from zero.
				data.smoothSpeed.setValue( 0.0f ); // Make smoothing restart on next move.
			}
		}

		return true;
	}

	#endregion

	/// <summary>
	/// State for one boarding passenger. path holds bus node indices, the next node first.
	/// lastTargetNode is -1 until a target has been seen. doorIndex is -1 once the door has been
	/// released after boarding.
	/// </summary>
	private class Data
	{
		public List<int> path;
		public int entryNode;
		public int lastTargetNode;

		public int doorIndex;

		public bool insideBus;

		public UnityEngine.Vector3 busSteponPos;
		public float stepStartTime = -1.0f;

		public UnityEngine.NavMeshPath pathAfterUnboard;

		public Smoother.Value<float> smoothSpeed;
		/// <summary>
		/// Restored as the character's speed when the behavior is removed.
		/// </summary>
		public float previousSpeed = 3f;
    }
}
