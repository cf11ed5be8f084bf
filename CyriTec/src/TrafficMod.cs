/// <summary>
/// Carries vehicle and passenger limits and spawn intervals; activateMod copies all five onto the
/// assigned TrafficDirector and PassengerDirector, which must both be set first because they are
/// used without null checks.
/// </summary>
public class TrafficMod : Mod
{
	public TrafficDirector trafficDirector;

	public PassengerDirector passengerDirector;

	public int maxVehicleCount = 15;

	public int startVehicleCount = 10;

	public float vehicleSpawnInterval = 5f;

	public int maxPassengerCount = 30;

	public float passengerSpawnInterval = 5f;

	public override void activateMod()
	{
		trafficDirector.maxTotalVehicleCount = maxVehicleCount;
		trafficDirector.initialSpawnCount = startVehicleCount;
		trafficDirector.spawnInterval = vehicleSpawnInterval;
		passengerDirector.maxPassengerCount = maxPassengerCount;
		passengerDirector.spawnInterval = passengerSpawnInterval;
	}
}
