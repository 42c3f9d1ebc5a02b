// Part of the StrangeIoC stand-in: the view base, which registers with its context in Awake (or, failing that, Start).
using System;
using System.Collections.Generic;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour, IView
    {
        [NonSerialized] private Context _context;
        [NonSerialized] internal List<Mediator> Mediators = new List<Mediator>();

        protected virtual void Awake()
        {
            if (_context == null)
                RegisterWithContext(false);
        }

        protected virtual void Start()
        {
            if (_context == null)
                RegisterWithContext(true);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            if (_context != null)
                _context.RemoveView(this);
        }

        /// The context of the nearest ContextView above (or on) this object, else the first context
        /// while its ContextView lives.
        /// A view that finds none in Awake tries again in Start; none then is an error.
        private void RegisterWithContext(bool finalTry)
        {
            Context context = null;
            for (var t = transform; t != null && context == null; t = t.parent)
            {
                var contextView = t.GetComponent<ContextView>();
                if (contextView != null)
                    context = contextView.context as Context;
            }
            // A first context whose ContextView is gone (the scene was torn down) takes no views.
            if (context == null && Context.firstContext != null && Context.firstContext.contextView != null)
                context = Context.firstContext;
            if (context == null)
            {
                if (finalTry)
                    throw new InvalidOperationException("StrangeIoC: view " + GetType().FullName + " on '" + name + "' found no context");
                return;
            }
            _context = context;
            context.AddView(this);
        }
    }
}
