using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Animation
{
    /// <summary>
    /// Calls handlers when the Animator's base layer reaches a state, and sets its bool
    /// parameters by name. The owner polls it with Update once a frame.
    /// </summary>
    public class AnimatorStateHandler
    {
        private readonly List<Handler> _handlers = new List<Handler>();
        private int _stateHash;

        public AnimatorStateHandler(Animator animator)
        {
            Animator = animator;
        }

        public Animator Animator { get; private set; }

        /// <summary>
        /// Sets the Animator's bool parameter of that name.
        /// </summary>
        public bool this[string parameter]
        {
            set { Animator.SetBool(parameter, value); }
        }

        /// <summary>
        /// handler runs once each time the base layer enters the state named by statePath (a full
        /// path such as "BaseLayer.Landing"), as soon as the state's normalized time reaches
        /// normalizedTime (0 is on entering).
        /// </summary>
        public void AddHandler(string statePath, Action handler, float normalizedTime)
        {
            _handlers.Add(new Handler
            {
                StateHash = Animator.StringToHash(statePath),
                Action = handler,
                NormalizedTime = normalizedTime
            });
        }

        public void Update()
        {
            var state = Animator.GetCurrentAnimatorStateInfo(0);
            if (state.nameHash != _stateHash)
            {
                // A new state was entered: its handlers may run again.
                _stateHash = state.nameHash;
                for (var i = 0; i < _handlers.Count; i++)
                {
                    _handlers[i].Called = false;
                }
            }
            for (var i = 0; i < _handlers.Count; i++)
            {
                var handler = _handlers[i];
                if (handler.StateHash == state.nameHash && !handler.Called && state.normalizedTime >= handler.NormalizedTime)
                {
                    handler.Called = true;
                    handler.Action();
                }
            }
        }

        private class Handler
        {
            public int StateHash;
            public Action Action;
            public float NormalizedTime;
            public bool Called;
        }
    }
}
