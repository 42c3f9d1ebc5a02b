/*
 * When a CapsuleCollider enters this trigger, the hit is classified by CollisionDetectionHelper.
 * The "busJump" trigger fires only when the vertical type is Bottom; other colliders and other
 * vertical types are ignored.
 */
using WELDAZO.Runner.Utils.CollisionDetection;
using UnityEngine;

public class CollisionWithPlayerReaction : MonoBehaviour 
{
    [SerializeField]
    private Animator _animator;

	public CollisionWithPlayerReaction()
	{
	}

    public void OnTriggerEnter(Collider col)
    {
        if (col is CapsuleCollider)
        {
            // The trigger's own collider is looked up on every hit. A zero vector is passed as the
            // third argument.
            var type = CollisionDetectionHelper.GetCollisionType(col as CapsuleCollider, GetComponent<Collider>(), new Vector3());

            YCollisionType yCollisionType = type.YType;
            switch (yCollisionType)
            {
                case YCollisionType.Bottom:
                    _animator.SetTrigger("busJump");
                    break;
            }
        }
    }
}
