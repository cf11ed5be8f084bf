using UnityEngine;
using System;

namespace GARRETRA
{
	/// <summary>
	/// Wraps a seeded System.Random; the same seed gives the same sequence on the same runtime.
	/// </summary>
	public class Random
	{
		private System.Random _rng;

		public Random (int seed)
		{
			_rng = new System.Random (seed);
		}

		// Returns a value in [0;MaxValue)
		public int nextInt ()
		{
			return _rng.Next ();
		}

		// returns value in [0;1)
		public float nextFloat ()
		{
			return (float)_rng.NextDouble ();
		}

		// returns value in [0;1)
		public double nextDouble ()
		{
			return _rng.NextDouble ();
		}

		// Returns a value in [min; max)
		public float getRandomMinMax (float min, float max)
		{ 
			return nextFloat () * (max - min) + min;
		}

		// Returns a value in [min; max)
		public float getRandomMinMax (Vector2 minMax)
		{ 
			return nextFloat () * (minMax.y - minMax.x) + minMax.x;
		}

		// Returns a value in [min; max]
		public int getRandomMinMax (int min, int max)
		{ 
			// Next excludes its upper bound, hence max + 1: (1, 6) yields 1 to 6. max must be
			// below int.MaxValue, or the sum wraps negative and Next throws.
			return _rng.Next (min, max + 1);
		}

		// Returns a value in [min; max]
		public int getRandomMinMax (Vector2i minMax)
		{ 
			return _rng.Next (minMax.x, minMax.y + 1);
		}

		// Returns a value in (0;1]
		public float getRandomGaussProb (float stdDev = 1f)
		{
			// Exp(-v²) maps 0 to 1 and ±1 to about 0.37.
			float value = getRandomGaussValue (stdDev);
			var exponentiel = Mathf.Exp (-Mathf.Pow (value, 2));
			return exponentiel;
		}

		// Returns a random direction vector on a circle around (0|0) CCW starting from (1|0) and ranging in [minAzimuth; maxAzimuth)
		public Vector2 getRandomDirection2D (float minAzimuth = 0, float maxAzimuth = Mathf.PI * 2)
		{
			var randAzimuth = getRandomMinMax (minAzimuth, maxAzimuth);
			return new Vector2 (Mathf.Cos (randAzimuth), Mathf.Sin (randAzimuth));
		}

		// Returns a random direction vector on a sphere starting from (1|0|0) CCW around the y axis and ranging from minAzimuth to maxAzimuth and from the y axis ranging from minTheta to maxTheta, statements in pi
		public Vector3 getRandomDirection3D (float minAzimuth = 0, float maxAzimuth = 1, float minTheta = 0, float maxTheta = 1)
		{
			// Azimuth is scaled by 2π and theta by π, so both ranges are read as fractions: an
			// azimuth of 0.25 lands at 90°. Theta 0 points along +y.
			var randAzimuth = getRandomMinMax (minAzimuth, maxAzimuth) * 2 * Mathf.PI;
			var randTheta = getRandomMinMax (minTheta, maxTheta) * Mathf.PI;

			var sinTheta = Mathf.Sin (randTheta);

			return new Vector3 (Mathf.Cos (randAzimuth) * sinTheta, Mathf.Cos (randTheta), Mathf.Sin (randAzimuth) * sinTheta);
		}

		// Returns a value normal distributed around average
		// http://stackoverflow.com/questions/218060/random-gaussian-variables
		public float getRandomGaussValue (float stdDev = 1, float mean = 0)
		{
			// Subtracting from 1 turns [0;1) into (0;1], so Log never receives zero.
			double u1 = 1.0 - nextDouble (); //uniform(0,1] random doubles
			double u2 = 1.0 - nextDouble ();
			double randStdNormal = Math.Sqrt (-2.0 * Math.Log (u1)) * Math.Sin (2.0 * Math.PI * u2); //random normal(0,1)
			double randNormal = mean + stdDev * randStdNormal; //random normal(mean,stdDev^2)
			return (float)randNormal;
		}

		// Returns a random point on a disc with a normal distributed radius
		public Vector3 getRandomGaussPointOnDisk (Vector3 center, float radius, float stdDev = 1)
		{
			var directionInDisk = getRandomDirection2D ();
			// The disc lies in the XZ plane; y is never offset.
			var direction = new Vector3 (directionInDisk.x, 0, directionInDisk.y);
			// One minus a value in (0;1] lies in [0;1), so points stay inside the radius and
			// cluster at the center; a larger stdDev spreads them outward.
			var scaledRadius = (1 - getRandomGaussProb (stdDev)) * radius;
			return center + direction * scaledRadius;
		}
	}
}
