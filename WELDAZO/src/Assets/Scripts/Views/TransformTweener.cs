/*
 * Moves this object along the nodes of a path component, one segment at a time, tweening local
 * position and rotation together. Start copies the node positions, rotations and per-segment
 * durations and snaps the object onto node 0. Play then adds a position tweener and a rotation
 * tweener and starts segment 0. Each time the position tweener finishes, OnTweenFinish starts the
 * next segment; after the last one it removes both tweeners and raises Finished. Play must run
 * after Start, since it reads the lists that Start fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Views
{
  public class TransformTweener : MonoBehaviour
  {
    [SerializeField]
    private global::WELDAZO.Runner.Views.iTweenPath _tweenPath;

    private List<Vector3> _positions;

    private List<Vector3> _rotations;

    private List<float> _durations;

    int _currTweenIndex;
    int _nodeCnt;

    TweenRotation _tweenerRotation;

    TweenPosition _tweenerPosition;

    public event Action Finished;

    // Use this for initialization
    void Start()
    {
      _positions = _tweenPath.GetPath().ToList();
      _rotations = _tweenPath.GetRotation().ToList();
      _durations = _tweenPath.GetDuration().ToList();

      // The node count comes from the rotation list, and Play checks it against the position
      // count.
      _nodeCnt = _rotations.Count;

      gameObject.transform.localPosition = _positions[0];
      gameObject.transform.localRotation = Quaternion.Euler(_rotations[0]);
    }

    public void Play()
    {
      // Play does nothing, and Finished is never raised, unless there are at least two nodes and
      // equal numbers of positions and rotations.
      if (_nodeCnt != _positions.Count || _nodeCnt < 2)
      {
        return;
      }

      _tweenerPosition = gameObject.AddComponent<TweenPosition>();
      _tweenerRotation = gameObject.AddComponent<TweenRotation>();

      // Only the position tweener's finish drives the chain; the rotation tweener gets the same
      // duration for each segment.
      _tweenerPosition.SetOnFinished(OnTweenFinish);

      SetPositionTweener(0);
      SetRotationTweener(0);

      // Holds the index of the next segment to start, since segment 0 is already running.
      _currTweenIndex = 1;
    }

    public void OnTweenFinish()
    {
      // Example with 4 nodes, that is 3 segments: after segment 0 ends, the index is 1 and 2<4, so
      // segment 1 starts and the index becomes 2. After segment 1, 3<4 starts segment 2. After
      // segment 2, 4<4 fails and the chain ends.
      if (_currTweenIndex + 1 < _nodeCnt)
      {
        SetPositionTweener(_currTweenIndex);
        SetRotationTweener(_currTweenIndex);
        _currTweenIndex++;
      }
      else
      {
        Destroy(_tweenerPosition);
        Destroy(_tweenerRotation);
        Finished.Dispatch();
      }

    }

    void SetPositionTweener(int currIndex)
    {
      // Segment i runs from node i to node i+1 over _durations[i], so currIndex must stay below
      // the node count minus one.
      _tweenerPosition.from = _positions[currIndex];
      _tweenerPosition.to = _positions[currIndex + 1];
      _tweenerPosition.duration = _durations[currIndex];
      // Resets the reused component before playing, so each segment starts from its own beginning.
      _tweenerPosition.ResetToBeginning();
      _tweenerPosition.PlayForward();
      _tweenerPosition.enabled = true;
    }

    void SetRotationTweener(int currIndex)
    {
      // Rotations are Euler angles, as Start's use of Quaternion.Euler on them shows.
      _tweenerRotation.from = _rotations[currIndex];
      _tweenerRotation.to = _rotations[currIndex + 1];
      _tweenerRotation.duration = _durations[currIndex];
      _tweenerRotation.ResetToBeginning();
      _tweenerRotation.PlayForward();
      _tweenerRotation.enabled = true;
    }
  }
}
