/*
 * On a 2D collision, spawns the prefab at the first contact point and deactivates this object;
 * Destroy clears the animator's isDead flag before deactivating.
 */
using UnityEngine;

public class KillOnCollision : MonoBehaviour
{

	public GameObject prefab;

	private Animator anim;

	// Use this for initialization
	void Start()
	{
		anim = GetComponent<Animator>();
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		ContactPoint2D hit = collision.contacts[0];
		Vector3 position = hit.point;
		Instantiate(prefab, position, Quaternion.identity);
		this.gameObject.SetActive(false);
	}
	public void Destroy(){
		anim.SetBool("isDead", false);
		this.gameObject.SetActive(false);
	}
}
