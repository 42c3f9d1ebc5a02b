/*
 * Destroys its own GameObject as soon as Start runs for it.
 */
using UnityEngine;

public class DestroyOnStart : MonoBehaviour
{
	public void Start () {
		Destroy(gameObject);
	}
}
