/*
 * Runs scripted, coroutine-driven hints that add and remove beacons through HintBeaconSystem until
 * a player goal is met. showSequence aborts any running sequence and, if the highlightInteractors
 * setting is on, creates and starts the requested one. Each HintSequence runs its _sequence on
 * this singleton inside startCo, so end runs when it finishes normally; abort stops it and calls
 * end directly. Every beacon a sequence shows is kept in _activeHintBeacons, so end can remove
 * them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintSequenceSystem : GARRETRAFriendSingleton<HintSequenceSystem> {
	private HintSequence									_activeHintSequence;

	public abstract class HintSequence {
		private IEnumerator									_sequenceCo;
		/// <summary>
		/// IDs returned by showBeacon; removeAllBeacons empties it, so subclasses use its count to
		/// tell whether a hint is showing.
		/// </summary>
		protected List<int>									_activeHintBeacons = new List<int>();

		protected abstract IEnumerator						_sequence();

		public void start() {
			GARRETRAFriendSingleton<HintSequenceSystem>.inst.StartCoroutine( this.startCo() );
		}
		/// <summary>
		/// Wrapping _sequence in a second coroutine is what lets end run once the sequence body
		/// returns.
		/// </summary>
		private IEnumerator startCo() {
			this._sequenceCo = _sequence();
			yield return GARRETRAFriendSingleton<HintSequenceSystem>.inst.StartCoroutine( this._sequenceCo );
			this.end();
		}

		public virtual void abort() {
			if ( this._sequenceCo != null ) {
				GARRETRAFriendSingleton<HintSequenceSystem>.inst.StopCoroutine( this._sequenceCo );
			}
			this.end();
		}

		protected virtual void end() {
			this.removeAllBeacons();
		}
		/// <summary>
		/// The IDs are cleared even when HintBeaconSystem is gone, so the list never holds IDs from
		/// a previous run.
		/// </summary>
		protected void removeAllBeacons() {
			if ( GARRETRASingleton<HintBeaconSystem>.inst != null ) {
				foreach ( int beaconID in this._activeHintBeacons ) {
					GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon( beaconID );
				}
			}
			this._activeHintBeacons.Clear();
		}
	}
	public abstract class Ramp : HintSequence {
		private int											_msgID							= -1;
		private bool										_extend;

		protected Ramp( bool extend ) {
			this._extend = extend;
		}

		/// <summary>
		/// Hints the ramp interactor on the last driven bus until the ramp reaches the target
		/// state. The checks run every 0.2 s, and the hint also ends if the bus or interactor is
		/// destroyed, or if the bus moves more than 20 units from where the hint began. A floor
		/// interactor also gets a persistent manual-ramp notification, and any earlier one from
		/// this instance is removed first.
		/// </summary>
		protected override IEnumerator _sequence () {
			Bus player = Registry.player.getLastDrivenVehicle() as Bus;
			if ( player == null ) {
				yield break;
			}

			BusRampInteractor toggle = player.GetComponentInChildren<BusRampInteractor>();
			if ( toggle == null ) {
				yield break;
			}

			Vector3 busstartPos = player.getPosition();

			if ( toggle is BusRampFloorInteractor ) {
				if ( this._msgID >= 0 ) {
					GARRETRASingleton<NotificationSystem>.inst.removeNotification( this._msgID, 0f );
				}
				this._msgID = GARRETRASingleton<NotificationSystem>.inst.addNotification( BUSLocaKeys.message_manualRamp, NotificationSystem.symbols.info, -1f, NotificationType.Message, NotificationSystem.colors.info );
			}

			while ( true ) {
				yield return new WaitForSeconds( 0.2f );

				if ( player == null || toggle == null ) {
					break;
				}
				if ( Vector3.Distance( player.getPosition(), busstartPos ) > 20f ) {
					break;
				}
				if ( player.isRampFullyExtended() == this._extend ) {
					break;
				}
				// While the ramp is already moving toward the target the beacon is hidden; if it
				// is reversed, the beacon comes back. The count check keeps one beacon rather than
				// adding one per tick.
				if ( player.getRampShouldExtend() == this._extend ) {
					this.removeAllBeacons();
				}
				else {
					if ( _activeHintBeacons.Count == 0 ) {
						_activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, toggle.getTargetTransform() ) );
					}
				}
			}

			if ( this._msgID >= 0 ) {
				GARRETRASingleton<NotificationSystem>.inst.removeNotification( this._msgID, 0f );
			}
		}

		protected override void end () {
			if ( GARRETRASingleton<NotificationSystem>.inst ) {
				GARRETRASingleton<NotificationSystem>.inst.removeNotification( this._msgID, 0f );
			}
			base.end ();
		}

		/// <summary>
		/// These concrete subclasses supply the extend or retract target, which lets showSequence
		/// build them with new().
		/// </summary>
		public class Extend : Ramp { public Extend() : base( true ) {} }
		public class Retract : Ramp { public Retract() : base( false ) {} }
	}

	public class DoorJammed : HintSequence {
		private State										_state							= State.None;

		/// <summary>
		/// Static, so every DoorJammed instance shares this list; it is cleared and refilled each
		/// time a sequence starts.
		/// </summary>
		private static List<BusDoorJamUnlocker>				_tmpLevers						= new List<BusDoorJamUnlocker>();

		private enum State {
			None,
			Unlock,
			Unjam,
			Relock,
		}

		/// <summary>
		/// Deals with one door type at a time: a jammed door first, otherwise one whose emergency
		/// lever is still on. For that door the inner loop shows a hint once a frame. If the door
		/// is jammed with the lever off, it says unlock at the lever. If jammed with the lever on,
		/// it says unjam at the door, 1.5 units up. If the door is no longer jammed but the lever
		/// is on, it says relock at the lever. After that door is fixed the beacons are cleared and
		/// the next door is handled.
		/// </summary>
		protected override IEnumerator _sequence () {
			Bus player = Registry.player.getLastDrivenVehicle() as Bus;
			if ( player == null ) {
				yield break;
			}
			
			DoorJammed._tmpLevers.Clear();
			DoorJammed._tmpLevers.AddRange( player.GetComponentsInChildren<BusDoorJamUnlocker>() );

			while ( player.areAnyDoorsJammed() || player.isAnyDoorEmergencyLeverOn() ) {
				yield return null;

				Bus.DoorType jammedDoorType = player.getFirstJammedDoorType();
				if ( jammedDoorType == Bus.DoorType.None ) {
					jammedDoorType = player.getFirstEmergencyOnDoor();
				}
				if ( jammedDoorType == Bus.DoorType.None ) {
					Debug.LogWarning( "HintSequenceSystem: A door is jammed or has the emergency lever on, but could not find which one." );
					break;
				}

				// Resetting the state makes the first hint for a new door appear, even when it is
				// the same kind of hint the previous door ended on.
				this._state = State.None;
				BusDoorJamUnlocker lever = DoorJammed._tmpLevers.Find( x => x.getAffectedDoors() == jammedDoorType );
				Transform leverTrans = ( lever == null ) ? null : lever.getTargetTransform();
				Transform doorTrans = player.getDoorTransform( player.getFirstDoorOfType( jammedDoorType ) );

				while ( player.areDoorsJammed( jammedDoorType ) || player.isDoorEmergencyLeverOn( jammedDoorType ) ) {
					yield return null;

					if ( player.areDoorsJammed( jammedDoorType ) ) {
						if ( !player.isDoorEmergencyLeverOn( jammedDoorType ) ) {
							this.showHint( State.Unlock, leverTrans );
						}
						else {
							this.showHint( State.Unjam, doorTrans, Vector.Up * 1.5f );
						}
					}
					else {
						this.showHint( State.Relock, leverTrans );
					}
				}

				this.showHint( State.None, null );
			}
		}

		/// <summary>
		/// Returns early when the state has not changed, so beacons are not rebuilt every frame.
		/// State.None only clears them.
		/// </summary>
		private void showHint( State state, Transform target, Vector3? offset = default(Vector3?) ) {
			if ( this._state == state ) {
				return;
			}
			this._state = state;

			this.removeAllBeacons();
			switch ( state ) {
			case State.Unlock:
				this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, target, offset, false, -1f, BUSLocaKeys.action_doorUnlock ) );
				break;
			case State.Unjam:
				this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, target, offset, false, -1f, BUSLocaKeys.action_unjam_door ) );
				break;
			case State.Relock:
				this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, target, offset, false, -1f, BUSLocaKeys.action_doorRelock ) );
				break;
			}
		}
	}

	public abstract class InteractThroughMirror : HintSequence {
		private State										_state							= State.None;
		private int											_msgID							= -1;
		private readonly Type								_type;

		public CharacterNPC									passenger;
		public Transform									mirror;

		protected enum Type {
			TroubleMaker,
			DoorBlocker,
		}
		private enum State {
			None,
			ClickMirror,
			ClickPassenger,
		}

		protected InteractThroughMirror( Type type ) {
			this._type = type;
		}

		/// <summary>
		/// Each frame it checks whether the player is using mirror input. Without it, a look beacon
		/// marks the mirror and an interact beacon marks the passenger; with it, only the passenger
		/// beacon is shown. The sequence ends when the passenger loses the AI behaviour matching
		/// the type. With a null passenger it runs until aborted.
		/// </summary>
		protected override IEnumerator _sequence () {
			if ( this._type == Type.TroubleMaker ) {
				this._msgID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText( BUSLocaKeys.message_troubleMaker.localized + " [" + InputSetup.getAssignedButton("Mirror View") + "]", NotificationSystem.symbols.warning, -1f, NotificationType.Message, NotificationSystem.colors.warning );
			}

			while ( true ) {
				// The first yield comes before passenger or mirror is read, so a caller can set
				// them right after showSequence returns and before the next frame.
				yield return null;

				if ( passenger != null ) {
					if ( this._type == Type.TroubleMaker && !passenger.hasBehavior<PassengerTroubleMakerAI>() ) {
						break;
					}
					if ( this._type == Type.DoorBlocker && !passenger.hasBehavior<PassengerDoorBlockAI>() ) {
						break;
					}
				}

				if ( !Registry.player.hasBehavior<VehicleMirrorInputBehavior>() ) {
					if ( this._state != State.ClickMirror ) {
						this.removeAllBeacons();
						this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.look, mirror ) );
						if ( this.passenger != null ) {
							this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, this.passenger.transform, 1.5f * Vector.Up ) );
						}

						this._state = State.ClickMirror;
					}
				}
				else {
					if ( this.passenger != null && this._state != State.ClickPassenger ) {
						this.removeAllBeacons();
						this._activeHintBeacons.Add( GARRETRASingleton<HintBeaconSystem>.inst.showBeacon( HintBeaconSystem.beacons.interact, this.passenger.transform, 1.5f * Vector.Up ) );

						this._state = State.ClickPassenger;
					}
				}
			}
		}

		protected override void end () {
			base.end();
			if ( GARRETRASingleton<NotificationSystem>.inst ) {
				GARRETRASingleton<NotificationSystem>.inst.removeNotification( this._msgID, 0f );
			}
		}

		public class TroubleMaker : InteractThroughMirror { public TroubleMaker() : base( Type.TroubleMaker ) {} }
		public class DoorBlocker : InteractThroughMirror { public DoorBlocker() : base( Type.DoorBlocker ) {} }
	}

	/// <summary>
	/// A running sequence is always aborted first, even when the setting is off and null is
	/// returned.
	/// </summary>
	public HintSequence showSequence<T>() where T : HintSequence, new() {
		if ( this._activeHintSequence != null ) {
			this._activeHintSequence.abort();
		}
		if ( !CustomSettings.data.highlightInteractors ) {
			return null;
		}
		this._activeHintSequence = new T();
		if ( this._activeHintSequence != null ) {
			this._activeHintSequence.start();
		}
		return this._activeHintSequence;
	}
}
