/*
 * Serializable record that pairs another GameObject with a private list of source-to-destination
 * Component pairs; the class itself has no methods that read or fill the list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PrefabConnection{
	[System.Serializable]
	private class ComponentConnection{
		public Component source;
		public Component destination;
		
		public ComponentConnection(Component source, Component destination){
			this.source = source;
			this.destination = destination;
		}
		
		/// <summary>
		/// Two connections are equal when the other object is exactly a ComponentConnection with
		/// the same source; destination is ignored, which matches GetHashCode hashing only source.
		/// </summary>
		public override bool Equals (object obj){
			return (obj.GetType().Equals(typeof(ComponentConnection)) && ((source == (obj as ComponentConnection).source))); 
		}
		
		public override int GetHashCode (){
			return source.GetHashCode();
		}
	}
	
	public GameObject otherGO;
	[SerializeField]
	private List<ComponentConnection> componentConnections = new List<ComponentConnection>();
}
