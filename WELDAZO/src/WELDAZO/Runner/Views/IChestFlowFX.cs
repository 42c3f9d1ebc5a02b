/*
 * Contract for an effect that flows items from a source transform while a label counts up from a
 * start count by an added count, with or without an explicit time.
 */
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public interface IChestFlowFX
  {
    bool IsPlaying { get; }
    bool IsCounting { get; }

    bool Enabled { get; set; }
    Transform FlowSource { get; set; }
    UISprite FlowItem { get; set; }
    Vector2 FadeInOutPoints { get; set; }

    void Play(float time, uint startCount, uint addCount, UILabel sourceCount);
    void Play(uint startCount, uint addCount, UILabel sourceCount);
    void Reset();
  }
}
