/*
 * Runs a ticket purchase at the bus cashier as a state machine for each puppet, stored in
 * _targetData. The passenger walks to the cashier position, orders tickets, waits for a valid
 * ticket, hands over money, waits for change and takes it, and then the behavior removes itself.
 * Only the passenger the bus names as the current cashier passenger advances. Others are held in
 * place, parented to the bus and facing the cashier direction. The money handed over is built from
 * the denomination values in the configured money prefab list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusPassengerCashierAI
	: Behavior
{
	#region Constructor

	public BusPassengerCashierAI( SmartBus bus )
		: base( 15 )
	{
		_bus = bus;
		_cashier = bus.getCashier();
		// Denomination values are read once. The payment loops treat a lower index as a smaller
		// bill or coin.
		_moneyValues = Config.data.moneyPrefabList.ConvertAll( x => x.value );
	}

	#endregion

	#region Instance constants

	private const float _chanceForNoReturnMoney = 0.1f;
	private const float _chanceOfBuyingTwoTickets = 0.15f;
	private const float _chanceOfBuyingThreeTickets = 0.05f;
	private const float _chanceForNonRegularTicket = 0.25f;
	private const float _chanceForNonOneTripTicket = 0.15f;
	private const float _chanceForBigBill = 0.1f;

	#endregion

	#region Instance fields

	private SmartBus _bus;
	private CashierBehavior _cashier;

	private List<int> _moneyValues = new List<int>();

	private Dictionary<Puppet, Data> _targetData = new Dictionary<Puppet, Data>();

	#endregion

	#region Instance properties

	public override bool isInputBehavior()
	{
		return false;
	}

	#endregion

	#region Utils

	private UnityEngine.Vector3 calcBusStepOnOffPos( int doorIndex )
	{
		// The point lies half a meter outward from the door bottom and is snapped down to walkable
		// or static geometry within 1 m.
		UnityEngine.Vector3 busSteponPos = _bus.getBus().getDoorBottomPos(doorIndex) + _bus.getBus().getDoorOutwardsDir(doorIndex)*0.5f;

		// It must be placed on the ground.
		UnityEngine.RaycastHit hitInfo;
		if ( Physics.Raycast( busSteponPos, Vector.Down, out hitInfo, 1.0f, Layers.Start().AddWalkable().AddStatic() ) )
		{
			busSteponPos = hitInfo.point;
		}

		return busSteponPos;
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



		Data data = new Data();

		data.anim = pup.GetComponent<PassengerMecanimController>();

		// Assign.
		_targetData[pup] = data;
	}

	public override void removedFromPuppet( Puppet pup )
	{
		Data data = _targetData[pup];
		// A messageID other than -1 means a notification is still shown, so it is removed along
		// with the state.
		if ( data.messageID != -1 )
		{
			GARRETRASingleton<NotificationSystem>.inst.removeNotification( data.messageID, 0.0f );
		}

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

		Data data = _targetData[pup];

		c.parentTo( _bus.transform );
		c.followPath( false );
		c.setStrafeInput( 0.0f );
		c.setForwardInput( 0.0f );

		// Because removeBehavior is reached only from walkAway, every purchase ends by detaching
		// this behavior.
		if ( data.state == Data.State.walkAway )
		{
			c.removeBehavior( this );
			return false;
		}

		c.setForwardDirection( _bus.getCashierFwd(), forceMeshRotate: true );

		if ( _bus.getCashierPassenger() == c )
		{
			DrunkCharacterNPC d = c as DrunkCharacterNPC;

			switch ( data.state )
			{
				case Data.State.reachCashier:
					UnityEngine.Vector3 diff = _bus.getCashierPos() - c.getPosition();
					float dist = diff.magnitude;
					if ( dist > 0.1f )
					{
						UnityEngine.Vector3 dir = diff / dist;
						// Each step is at most the character's scaled speed for this frame and
						// never reaches closer than 0.05 m short. Facing blends toward the cashier
						// direction by dist - 0.25, which Lerp clamps, so within 0.25 m the
						// passenger fully faces the cashier.
						diff = Mathf.Min( dist - 0.05f, c.speed * dt * c.getSpeedFactor()) * dir;
						c.setPosition( c.getPosition() + diff );
						c.setForwardDirection( Vector3.Lerp( c.getHeadDirection(), _bus.getCashierFwd(), dist - 0.25f), true );
						c.setForwardInput( 1.0f );
					}
					else
					{
						c.setPosition( _bus.getCashierPos() );
						c.setForwardDirection( _bus.getCashierFwd(), true);
						// Within 0.1 m the passenger is snapped exactly into place, and the next
						// state begins.
						data.state++;
					}
					break;

				case Data.State.orderTicket:
					if ( d )
					{
						d.requestTicket( _bus );
						// A drunk passenger always asks for two regular week tickets.
						_cashier.setDesiredTicket( c, TicketType.Week, TicketPriceClass.Regular, 2 );
					}
					else
					{
						// Rolls are independent: 5% buy three, then 15% of the rest buy two, which
						// is about 14.25% overall, and the rest buy one. Three tickets are always
						// one-trip. Otherwise 85% are one-trip, and the rest are day tickets when
						// a further roll is above 0.75 and week tickets otherwise.
						int numTickets = UnityEngine.Random.value < _chanceOfBuyingThreeTickets ? 3 : UnityEngine.Random.value < _chanceOfBuyingTwoTickets ? 2 : 1;
						TicketType type = numTickets > 2 || UnityEngine.Random.value > _chanceForNonOneTripTicket ? TicketType.OneTrip : UnityEngine.Random.value > 0.75f ? TicketType.Day : TicketType.Week;
						_cashier.setDesiredTicket( c, type, c.ticketClass, numTickets );
					}

					data.state++;
					break;

				case Data.State.waitForTicket:
					// An invalid ticket triggers the refusal animation, and the state stays put
					// until a ticket with a positive price is issued.
					if ( _cashier.consumeInvalidTicket() )
					{
						if ( data.anim )
						{
							data.anim.triggerRefuseAnim();
						}
					}
					else if( _cashier.getTicketPrice() > 0 )
					{
						if ( d )
						{
							d.gotValidTicket();
						}
						GARRETRASingleton<NotificationSystem>.inst.removeNotification( data.messageID, 0.0f );
						data.state++;
					}
					// else continue to wait
					break;

				case Data.State.giveMoney:
					float price = _cashier.getTicketPrice();
					// The price is rounded up to whole money. For example, 2.40 becomes 3.
					float moneyToGive = UnityEngine.Mathf.CeilToInt( price );
					// Exact payment with no change is possible only when the rounded amount is at
					// most 5 or a multiple of 5, outside the tutorial, and at 10% odds. Because
					// the amount is whole, a remainder below 0.05 means an exact multiple.
					if ( ( moneyToGive <= 5.0f || UnityEngine.Mathf.Repeat( moneyToGive, 5.0f ) < _chanceOfBuyingThreeTickets )
						&& UnityEngine.Random.value < _chanceForNoReturnMoney && !Registry.Tutorial.doingTutorial )
					{
						//no returns, sorry!
						data.changeExpected = 0.0f;
						moneyToGive = price;
					}
					else
					{
						//append some chump change
						float otherMoney = moneyToGive;
						int currMoney = 0;
						int currMoneyIndex = _moneyValues.Count;
						// Finds the smallest denomination index whose lower neighbour is below the
						// amount, capped at the last index. For example, with 1, 2, 5, 10 and an
						// amount of 3, the search stops at index 2, the 5.
						while( currMoneyIndex - 1 > 0 && otherMoney <= _moneyValues[currMoneyIndex-1] )
						{
							--currMoneyIndex;
						}
						currMoneyIndex = Mathf.Min( currMoneyIndex, _moneyValues.Count - 1 );
						
						// Each pass either pays the current denomination, at 10% odds, or steps
						// down one and pays that. With 1, 2, 5, 10 and an amount of 3, most runs
						// pay 2 and then 1, giving exactly 3. A big-bill roll pays 5 and ends.
						while( currMoney < moneyToGive )
						{
							if( (currMoneyIndex > 0) && otherMoney <= _moneyValues[ currMoneyIndex ] )
							{
								if( UnityEngine.Random.Range( 0.0f, 1.0f ) < _chanceForBigBill )
								{
									otherMoney -= _moneyValues[ currMoneyIndex ];
									currMoney += _moneyValues[ currMoneyIndex ];
								}
								else
								{
									currMoneyIndex = Mathf.Max( currMoneyIndex - 1, 0 );
									otherMoney -= _moneyValues[ currMoneyIndex ];
									currMoney += _moneyValues[ currMoneyIndex ];
								}
							}
							else if( currMoneyIndex == 0 )
							{
								otherMoney -= _moneyValues[ currMoneyIndex ];
								currMoney += _moneyValues[ currMoneyIndex ];		
							}
							else
							{
								currMoneyIndex = Mathf.Max( currMoneyIndex - 1, 0 );
							}
						}
						moneyToGive = currMoney;
						if(d)
						{
							data.changeExpected = 0;
						}
						else
						{
							// Change due is what was handed over minus the exact price. Drunk
							// passengers expect none.
							data.changeExpected = moneyToGive - price;
						}
					}

					if ( data.anim )
					{
						// The give animation returns a duration, which sets when the passenger may
						// walk off.
						data.walkAwayAt = UnityEngine.Time.time + data.anim.triggerGiveAnim( moneyToGive );
					}

					_cashier.setMoneyGiven( moneyToGive );

					data.state++;
					//refresh HUDs
					GARRETRASingleton<QuickMenuController>.inst.refreshList();
					break;

				case Data.State.waitForChange:
					// The 0.01 tolerance absorbs float rounding in the cashier's change total.
					if ( _cashier.getChangeAmount() >= data.changeExpected - 0.01f )
					{
						if ( data.anim && data.changeExpected > 0.0f )
						{
							data.anim.setGiveAnim( false );
							// When change is due, the take animation's duration replaces the
							// walk-off time.
							data.walkAwayAt = UnityEngine.Time.time + data.anim.triggerTakeAnim();
						}
						data.state++;
					}
					break;

				case Data.State.takeMoney:
					// Without an animator, walkAwayAt stays at -1, so this state passes at once.
					if ( UnityEngine.Time.time > data.walkAwayAt )
					{
						if ( data.anim )
						{
							data.anim.setGiveAnim( false );
						}
						_cashier.passengerTookMoney( c );
						data.state++;
					}
					break;
			}
		}

		return true;
	}

	#endregion

	private class Data
	{
		/// <summary>
		/// The order matters: each step does state++, so the states must stay in this sequence.
		/// </summary>
		public enum State
		{
			reachCashier,
			orderTicket,
			waitForTicket,
			giveMoney,
			waitForChange,
			takeMoney,
			walkAway
		}

		public State state;

		public int messageID = -1;
		public float changeExpected;

		public PassengerMecanimController anim;

		public float walkAwayAt = -1.0f;
	}
}
