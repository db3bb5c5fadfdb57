/*
 * Exposes one public method that hides this object by deactivating its GameObject.
 */
using UnityEngine;

public class KillWarningSign : MonoBehaviour
{

	public void Deactivate(){
		this.gameObject.SetActive(false);
	}
}
