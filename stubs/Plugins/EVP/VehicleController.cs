// Stand-in for Edy's Vehicle Physics (EVP.VehicleController, EVP.Wheel, EVP.WheelData,
// EVP.VehicleAudio) and its legacy CarAntiRollBar: inputs and settings are kept, nothing is driven.
using UnityEngine;

namespace EVP {
	[System.Serializable]
	public class Wheel {
		public WheelCollider wheelCollider;
		public Transform wheelTransform;
	}

	public class WheelData {
		public float steerAngle;
		public float downforce;
	}

	public class VehicleController : MonoBehaviour {
		public Wheel[] wheels = new Wheel[0];
		public Transform centerOfMass;
		public float maxSteerAngle = 35f;
		public float tireFriction = 1f;
		public float throttleInput, brakeInput, handbrakeInput, steerInput;
		public bool engineRunning;

		WheelData[] _wheelData = new WheelData[0];
		public WheelData[] wheelData {
			get {
				if (_wheelData.Length != wheels.Length) {
					_wheelData = new WheelData[wheels.Length];
					for (int i = 0; i < _wheelData.Length; i++) _wheelData[i] = new WheelData();
				}
				return _wheelData;
			}
		}
	}

	public class VehicleAudio : MonoBehaviour {
		public int simulatedGear;
		public float rpm;
		public bool lastGearShiftUp;

		public float getRPM() { return rpm; }
		public bool wasLastGearShiftUp() { return lastGearShiftUp; }
	}
}

public class CarAntiRollBar : MonoBehaviour {
	public WheelCollider WheelL;
	public WheelCollider WheelR;
}
