// Stand-in for UnityEngine.ParticleSystem (engine stand-in): settings and the emitted particles kept, nothing simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local, World }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity, angularVelocity3D, axisOfRotation;
			public float lifetime, startLifetime, size, rotation, angularVelocity;
			public uint randomSeed;
			public Color32 color;
			public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
			public Color32 startColor { get { return color; } set { color = value; } }
			public float startSize { get { return size; } set { size = value; } }
		}

		readonly List<Particle> _particles = new List<Particle>();
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, startRotation, startDelay, duration = 5f, time, playbackSpeed = 1f, emissionRate = 10f, gravityModifier;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		public int maxParticles = 1000;
		public ParticleSystemSimulationSpace simulationSpace;
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public int particleCount { get { return _particles.Count; } }

		public void Play(bool withChildren = true) { isPlaying = true; isPaused = false; each(withChildren, p => p.Play(false)); }
		public void Stop(bool withChildren = true) { isPlaying = false; isPaused = false; each(withChildren, p => p.Stop(false)); }
		public void Pause(bool withChildren = true) { isPlaying = false; isPaused = true; each(withChildren, p => p.Pause(false)); }
		public void Clear(bool withChildren = true) { _particles.Clear(); each(withChildren, p => p.Clear(false)); }
		public void Simulate(float t, bool withChildren = true, bool restart = true) { time = restart ? t : time + t; }
		public bool IsAlive(bool withChildren = true) { return isPlaying || _particles.Count > 0; }
		void each(bool withChildren, System.Action<ParticleSystem> f)
		{
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) f(p);
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) Emit(transform.position, transform.forward * startSpeed, startSize, startLifetime, startColor);
		}
		public void Emit(Particle particle) { if (_particles.Count < maxParticles) _particles.Add(particle); }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			Emit(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, startLifetime = lifetime, color = color });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Mathf.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) _particles.Add(particles[i]);
		}
	}
}
