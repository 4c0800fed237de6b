/*
 * Exposes the component through the static Instance, which is set in Awake.
 */
using UnityEngine;

public class ModeModule : MonoBehaviour {

	public static ModeModule Instance;

	void Awake(){
		Instance = this;
	}

}
