/*
 * On start, registers the object's AudioSource with the QuadaTixLODSystem instance; an object
 * without one registers nothing.
 */
using UnityEngine;

namespace QuadaTix{
	public class QuadaTixLODRegisterSource : GARRETRAMonoBehaviour {
		protected override void onStart (){
			AudioSource source = GetComponent<AudioSource>();
			if (source != null){
				QuadaTixLODSystem.instance.registerAudioSource(source);
			}
		}
	}
}
