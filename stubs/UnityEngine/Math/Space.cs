// Stand-in for UnityEngine.Space (engine stand-in): the coordinate space of Transform operations.
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
}
