// Part of the StrangeIoC stand-in: the MonoBehaviour that holds a context; views under it register with that context.
using strange.extensions.context.api;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class ContextView : MonoBehaviour, IContextView
    {
        public IContext context { get; set; }
    }
}
