// Stand-in for RootMotion FinalIK (FullBodyBipedIK, LookAtIK and their solvers): targets and weights are kept, no pose is solved.
using UnityEngine;

namespace RootMotion.FinalIK {
	public class IKEffector {
		public Transform target;
		public float positionWeight;
		public float rotationWeight;
	}

	public class FullBodyBipedSolver {
		public IKEffector leftHandEffector = new IKEffector();
		public IKEffector rightHandEffector = new IKEffector();
	}

	public class FullBodyBipedIK : MonoBehaviour {
		public FullBodyBipedSolver solver = new FullBodyBipedSolver();
	}

	public class LookAtSolver {
		public Transform target;
		public float weight;
		public float[] partWeights = new float[0];

		public void SetLookAtWeight(float weight, params float[] partWeights) {
			this.weight = weight;
			this.partWeights = partWeights;
		}
	}

	public class LookAtIK : MonoBehaviour {
		public LookAtSolver solver = new LookAtSolver();
	}
}
