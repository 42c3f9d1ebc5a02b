/*
 * Shows a ball used during flying. Awake creates a hidden instance of the prefab as a child,
 * offset along local Z. SwitchToFly either shows the ball with an "Appear" effect and the
 * SupermanOn trigger or hides it. The other methods play named effects or animator triggers on the
 * ball, and DisappearEffect plays "Finish" on this object's own binder.
 */
using WELDAZO.FX;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class SuperballView : MonoBehaviour
  {
    [SerializeField]
    private GameObject _ballPrefab;

    [SerializeField]
    private float _ballZdisplacement;

    private GameObject _ball;

    private Animator _ballAnimator;

    private EventToEffectsBinder _ballEffects;

    private EventToEffectsBinder _dissapearEffect;

    private float _timeLeft;

    // Use this for initialization
    void Awake()
    {
      _ball = Instantiate(_ballPrefab) as GameObject;
      _ball.SetActive(false);
      _ball.transform.parent = transform;
      _ball.transform.localPosition = new Vector3(0, 0, _ballZdisplacement);
      _ballAnimator = _ball.GetComponent<Animator>();
      _ballEffects = _ball.GetComponent<EventToEffectsBinder>();
      // This binder belongs to this object, not to the ball, so it does not depend on the ball
      // being active.
      _dissapearEffect = gameObject.GetComponent<EventToEffectsBinder>();
    }

    public void PlayEffect(string effect)
    {
      _ballEffects.Play(effect);
    }

    public void SwitchToFly(bool fly)
    {
      if (fly)
      {
        _ball.SetActive(true);
        _ballEffects.Play("Appear");
        SetTrigger("SupermanOn");
      }
      else
      {
        _ball.SetActive(false);
      }
    }

    public void KickBall()
    {
      _ballEffects.Play("Kick");
    }
    
    public void FlyEffect()
    {
      _ballEffects.Play("Fly");
    }

    public void LetItFall()
    {
      SetTrigger("SupermanOff");
    }

    public void DisappearEffect()
    {
      _dissapearEffect.Play("Finish");
    }

    public void FlyRight()
    {
      SetTrigger("StepRight");
    }

    public void FlyLeft()
    {
      SetTrigger("StepLeft");
    }
 
    private void SetTrigger(string flag)
    {
      // Triggers reach the animator only while the ball is active, so FlyLeft, FlyRight and
      // LetItFall are dropped while it is hidden; effect calls are not gated this way.
      if (_ball.activeSelf)
      {
        _ballAnimator.SetTrigger(flag);
      }
    }
  }
}
