using UnityEngine;

/// <summary>
/// Deactivates, rather than destroys, its object once no particles remain alive.
/// </summary>
public class KillParticles : MonoBehaviour {

    // Use this for initialization
    private ParticleSystem pSystem;
	void Start () {
        pSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
        if (pSystem && !pSystem.IsAlive()) {
            gameObject.SetActive(false);
        }
	}


}
