using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuadaTix
{
	public class QuadaTixContainer : GARRETRAMonoBehaviour 
	{
		
		/// <summary>
		/// Serializable so the list of pairs is stored with the component. audioItem defaults to
		/// the same "UnSet" value that QuadaTixTrigger treats as no item.
		/// </summary>
		[Serializable]
		public class AudioEventPair 
		{
			public QuadaTixTrigger source;
			public string audioEvent = string.Empty;
			public int audioCategory;
			public string audioItem = "UnSet";
		}
		
		public List<AudioEventPair> eventPairs = new List<AudioEventPair>();
	} //class
} //namespace
