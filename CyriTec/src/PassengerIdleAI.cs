using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Walks NPCs between passenger areas, pauses them at random and holds their path while a vehicle
/// is in the way. One instance can serve several puppets, so state is kept per puppet.
/// </summary>
public class PassengerIdleAI : Behavior
{
	private const float _vehicleBlockingCheckInterval = 0.5f;

    protected class PassengerInfo
    {
        public float idleTime;
        public float nextChanceToPause;
        public bool vehicleIsBlockingWay;
        public float lastVehicleBlockCheckTime = -1f;
    }

    private Dictionary<Puppet, PassengerInfo> _infos = new Dictionary<Puppet, PassengerInfo>();

    public PassengerIdleAI(int priority = -1000) : base(priority) { }

    public override bool isInputBehavior()
    {
        return false;
    }

    public override void addedToPuppet(Puppet pup)
    {
        var info = new PassengerInfo();
        _infos[pup] = info;        
    }

    public override void removedFromPuppet(Puppet pup)
    {
        _infos.Remove(pup);
    }

    public override bool executeOn(Puppet pup, float dt)
    {
        base.executeOn(pup, dt);

        var npc = pup as CharacterNPC;
        if (npc == null)
        {
            return false;
        }

        //find the corresponding puppet

        PassengerInfo info;
        if (!_infos.TryGetValue(pup, out info))
        {
            Debug.LogError("Failed to get state info for puppet " + pup.name + " in PassengerIdleAI!", pup.gameObject);
            return false;
        }
								
		// It looks better when pedestrians don't wait for vehicles from a distance, but when they come up close.
		// Also the passenger needs to know if it is blocked way more than only once a second
		var playerIsClose = (npc.getPosition() - Registry.player.getPosition()).sqrMagnitude < HelperFunctions.squared(40);
		// Within 40 units of the player the check runs every frame. Further away it runs at most
		// every 0.5 seconds.
		if (playerIsClose || Time.time - info.lastVehicleBlockCheckTime > _vehicleBlockingCheckInterval)
		{
			// check if we're blocked by a vehicle
			var dir = npc.getForwardDirection();
			var pos = npc.getPosition();
			var path = npc.getPath();
			var layers = LayersExtension.AddVehicles(Layers.Start());
			var offset = Vector.Up * 0.5f;

			// Look-ahead is 0.25 plus the remaining path, capped at 3. For example, 1 unit left
			// gives 1.25.
			float checkDistance = npc.hasPath() ? 0.25f + Mathf.Min(2.75f, npc.getRemainingPath()) : 3f;
			if (npc.hasPath() && path.corners.Length >= 2)
			{
				var start = path.corners[0];
				Vector3 corner;
				int cornerIndex = 1;
				// Skips corners within 0.5 units of the start so the direction doesn't come from a
				// near-zero segment. It stops at the last corner.
				do
				{
					corner = path.corners[cornerIndex++];
				} while (Vector3.SqrMagnitude(corner - start) < 0.25f && cornerIndex < path.corners.Length);

				Vector3 diff = corner - start;
				float dist = diff.magnitude;
				dir = diff / dist;
				// The ray starts 0.5 up and 0.25 behind the corner, so a vehicle right at the
				// start is still hit.
				info.vehicleIsBlockingWay = Physics.Raycast(start + offset - dir * 0.25f, dir, Mathf.Min(dist + 0.25f, checkDistance), (int) layers);
				// If the first segment is shorter than the look-ahead, the next segment is checked
				// with the leftover distance. For example, 3 minus 1 leaves 2.
				if (!info.vehicleIsBlockingWay && dist < checkDistance && path.corners.Length > cornerIndex)
				{
					diff = path.corners[cornerIndex] - corner;
					dir = diff.normalized;
					checkDistance -= dist;
					dist = diff.magnitude;
					info.vehicleIsBlockingWay = Physics.Raycast(corner + offset - dir * 0.25f, dir, Mathf.Min(checkDistance, dist + 0.25f), (int) layers);
				}
			}
			else
			{
				info.vehicleIsBlockingWay = Physics.Raycast(pos + offset - dir * 0.25f, dir, checkDistance, (int)layers);
			}

			info.lastVehicleBlockCheckTime = Time.time;
		}

		// A blocked NPC keeps its path but stops following it until the way clears.
		npc.followPath(!info.vehicleIsBlockingWay);
								

        if (npc.isDoingNothingAllowed() && info.idleTime > 0f)
        {
            info.idleTime -= dt;
            npc.setDoingNothing(true);
            npc.setForwardInput(0f);
            npc.setStrafeInput(0f);
        }
        else
        {
            // Minus one marks "not idling". A new pause is rolled at most once per second, with
            // probOfPausing as the chance.
            info.idleTime = -1f;
            npc.setDoingNothing(false);

            info.nextChanceToPause -= dt;
            if (info.nextChanceToPause < 0f)
            {
                info.nextChanceToPause = 1f;

                if (npc.isDoingNothingAllowed() && Random.value < npc.probOfPausing)
                {
                    info.idleTime = Random.Range(npc.minMaxIdleWaitTime.x, npc.minMaxIdleWaitTime.y);
                }
            }
        }

        Vector3 target;
        // Only asks for a new target when there is no path and none pending, so requests aren't
        // stacked.
        if (!npc.hasPath() && !npc.isWaitingForPath() && findNewTarget(pup, info, out target))
        {
            npc.createPathTo(target, false, true);
        }

        return true;
    }

    /// <summary>
    /// Returns false when no area or free point is found. With no area found, the NPC idles 3
    /// seconds before the next try.
    /// </summary>
    protected virtual bool findNewTarget(Puppet pup, PassengerInfo info, out Vector3 target)
    {
        target = Vector.Zero;
        Vector3 dir;

        Street targetArea = null;
        var npc = pup as CharacterNPC;
        if (!!npc)
        {
            var currTargetArea = npc.getCurrTargetArea();
            if (currTargetArea == null)
            {
                var closeStreets = GARRETRASingleton<GameSessionManager>.inst.getIngameController().getPlayerCloseStreets();

                if (closeStreets != null)
                {
                    // With more than one group of close streets, there is a 25% chance to skip the
                    // first group.
                    int startIndex = UnityEngine.Random.value < 0.25f && closeStreets.Count > 1 ? 1 : 0;
                    for (int i = startIndex; i < closeStreets.Count; i++)
                    {
                        var streets = closeStreets[i];
                        if (streets.Count == 0)
                        {
                            continue;
                        }

                        // select only streets that have a targetArea on them so that the passenger can't be stuck
                        // with an invalid target
                        targetArea = HelperFunctions.getRandomConditional(streets, x =>
                        {
                            var areas = PassengerArea.getAreasOnStreet(x);
                            return areas != null && areas.Count > 0;
                        });

                        if (targetArea != null)
                            break;
                    }
                }
            }
            else
            {
                // get street for current target area
                Street closestStreet = (currTargetArea.getCenterPos() - npc.getPosition()).sqrMagnitude < 4 * 4 ? currTargetArea.getOnStreet() : GARRETRASingleton<StreetSystem>.inst.getClosestStreet(npc.getPosition());

                if (closestStreet != null)
                {
                    // scheduled npc to despawn to be able to reuse the npc to spawn on another close street
                    bool doesCloseStreetsContainTargetArea = HelperFunctions.Contains(GARRETRASingleton<GameSessionManager>.inst.getIngameController().getPlayerCloseStreets(), streets => streets.Contains(closestStreet));
                    // A target is still picked after scheduling the despawn.
                    if (!doesCloseStreetsContainTargetArea)
                    {
                        var characterNPC = pup as CharacterNPC;
                        if (!!characterNPC)
                            characterNPC.scheduleDespawn();
                    }

                    // pick random new passenger area that is adjacent to last target area, preferably also in direction of movement
                    Intersection intersection = Intersection.getAttachedIntersection(closestStreet, HelperFunctions.dot(pup.getForwardDirection(), npc.getCurrTargetArea().getOnStreetTangent()) < 0);
                    if (intersection != null)
                    {
                        Intersection.StreetInfo validStreetInfo = HelperFunctions.getRandomConditional(intersection.connectedStreets, x =>
                        {
                            var areas = PassengerArea.getAreasOnStreet(x.street);
                            return areas != null && areas.Count > 0;
                        });
                        if (validStreetInfo != null)
                        {
                            targetArea = validStreetInfo.street;
                        }
                    }
                }
            }
        }

        PassengerArea passengerArea = null;
        if (targetArea != null)
        {
            var areas = PassengerArea.getAreasOnStreet(targetArea);
            // Non-empty, because targetArea was only picked where areas exist.
            passengerArea = areas[UnityEngine.Random.Range(0, areas.Count)];
        }
        else
        {
            Debug.Log("No suitable PassengerSpawnArea found, fallback to random.", pup);
            float radius = 7f;
            var nearbyAreas = PassengerSpawnArea.getAreasCloseBy(pup.getPosition(), radius, Config.data.passengerPathSearchRadius);
            if (nearbyAreas.Count > 0)
            {
                passengerArea = HelperFunctions.getRandom(nearbyAreas, false);
            }
        }

        if(passengerArea == null)
        {
            info.idleTime = 3f;

            Debug.LogWarning(pup.name + ": Could not find any target passenger area to get a path-target from!", pup.gameObject);
            return false;
        }

        if(npc != null) npc.setCurrTargetArea(passengerArea);

        return passengerArea.getFreePoint(out target, out dir);
    }

#if DEVELOPMENT_BUILD || UNITY_EDITOR
    public override void drawMonitorInfo(Puppet p)
    {
        base.drawMonitorInfo(p);
    }
#endif
}
