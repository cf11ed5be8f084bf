// Stand-in for UnityEngine.ParticleSystem (engine stand-in): settings and the emitted particles kept, nothing simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime, startLifetime, size, rotation, angularVelocity;
			public Color32 color;
		}

		readonly List<Particle> _particles = new List<Particle>();
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, startRotation, time, emissionRate = 10f;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		public int particleCount { get { return _particles.Count; } }

		public void Play(bool withChildren = true) { isPlaying = true; each(withChildren, p => p.Play(false)); }
		public void Stop(bool withChildren = true) { isPlaying = false; each(withChildren, p => p.Stop(false)); }
		public void Clear(bool withChildren = true) { _particles.Clear(); each(withChildren, p => p.Clear(false)); }
		void each(bool withChildren, System.Action<ParticleSystem> f)
		{
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) f(p);
		}

		/// <summary>
		/// Particles are only added by Emit and removed by Clear or SetParticles. None expire,
		/// because no time passes here, unlike Unity, where a particle is gone once its lifetime
		/// runs out.
		/// </summary>
		public void Emit(Particle particle) { _particles.Add(particle); }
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
