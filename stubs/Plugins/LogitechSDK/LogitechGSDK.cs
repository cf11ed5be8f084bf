// Stand-in for the Logitech steering wheel SDK (LogitechGSDK): a device, and none is connected,
// so initialising, updating and every force or LED call report false.
public static class LogitechGSDK {
	public const int LOGI_FORCE_CONSTANT = 1;
	public const int LOGI_FORCE_DAMPER = 2;

	public struct LogiControllerPropertiesData {
		public bool forceEnable;
		public int overallGain;
		public int springGain;
		public int damperGain;
		public bool defaultSpringEnabled;
		public int defaultSpringGain;
		public int wheelRange;
	}

	public static bool LogiSteeringInitialize(bool ignoreXInputControllers) { return false; }
	public static bool LogiUpdate() { return false; }
	public static void LogiSteeringShutdown() { }
	public static bool LogiHasForceFeedback(int index) { return false; }
	public static bool LogiGetCurrentControllerProperties(int index, ref LogiControllerPropertiesData properties) { return false; }
	public static bool LogiSetPreferredControllerProperties(LogiControllerPropertiesData properties) { return false; }
	public static bool LogiIsPlaying(int index, int forceType) { return false; }
	public static bool LogiPlayConstantForce(int index, int magnitudePercentage) { return false; }
	public static bool LogiStopConstantForce(int index) { return false; }
	public static bool LogiPlayDamperForce(int index, int coefficientPercentage) { return false; }
	public static bool LogiStopDamperForce(int index) { return false; }
	public static bool LogiPlayFrontalCollisionForce(int index, int magnitudePercentage) { return false; }
	public static bool LogiPlayLeds(int index, float currentRPM, float rpmFirstLedTurnsOn, float rpmRedLine) { return false; }
}
