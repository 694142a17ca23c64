using UnityEngine;

public class DestructionEffector : MonoBehaviour
{
	[SerializeField] private float _durability = 30f;

	/// <summary>
	/// The object is destroyed once the hits have taken all of its durability.
	/// </summary>
	public void Hit(float damage) {
		_durability -= damage;
		if (_durability <= 0) {
			Destroy(gameObject);
		}
	}
}
