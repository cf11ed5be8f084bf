// Stand-in for the UnityEngine.SceneManagement namespace (engine stand-in): the project only imports it; levels load through Application.LoadLevel*.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
