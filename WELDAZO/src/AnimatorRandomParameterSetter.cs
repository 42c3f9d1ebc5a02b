/*
 * Every _updateFrequency seconds, one value from Random.value (between 0 and 1) goes into the
 * "random" float parameter of the main Animator and of every active extra Animator, so all of them
 * get the same value. If Start finds no Animator, Update does nothing, and the extra Animators are
 * never updated either.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorRandomParameterSetter : MonoBehaviour
{
    private const string RandomParameterName = "random";
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private float _updateFrequency = 0.5f;
    /// <summary>
    /// Counts down to the next push. It starts at 0, so the first Update pushes at once.
    /// </summary>
    private float _timer = 0;

    [SerializeField]
    List<Animator>  _additionalAnimators = new List<Animator>();

	void Start () 
    {
        // An Animator set in the inspector wins. Otherwise the one on this GameObject is used.
        if (_animator != null)
        {
            return;
        }

        _animator = GetComponent<Animator>();
        if (_animator == null)
        {
            return;
        }
	}

    public void AddAdditionalAnimator(Animator animator)
    {
        _additionalAnimators.Add(animator);
    }

    public void ClearAdditionalAnimators()
    {
        _additionalAnimators.Clear();
    }

	void Update () 
    {
        if (_animator == null)
        {
            return;
        }

        if (_timer <= 0)
        {
            float random = Random.value;

            _animator.SetFloat(RandomParameterName, random);

            foreach (Animator animator in _additionalAnimators)
            {
                // activeSelf checks only the object's own flag, so an Animator under an inactive
                // parent still gets the value.
                if (animator.gameObject.activeSelf == true)
                {
                    animator.SetFloat(RandomParameterName, random);
                }
            }

            // The frame that pushes does not count down. At 0.5 and 60 fps this gives a push about
            // every 31 frames.
            _timer = _updateFrequency;
        }
        else
        {
            _timer -= Time.deltaTime;
        }
  	}
}
