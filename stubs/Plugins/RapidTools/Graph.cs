// Stand-in for the Rapid.Tools graph logger (debug graphs of named values): the last values of each graph are kept, nothing is drawn.
using System.Collections.Generic;

namespace Rapid.Tools {
	public static class Graph {
		public static readonly Dictionary<string, float[]> lastValues = new Dictionary<string, float[]>();

		public static void Log(string name, params float[] values) {
			lastValues[name] = values;
		}
	}
}
