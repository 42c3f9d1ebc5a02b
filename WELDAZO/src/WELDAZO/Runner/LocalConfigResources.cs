/*
 * Implements IConfigResources with no setup: Initialize yields nothing, and Load calls
 * Resources.Load directly, passing the type only when one is given.
 */
using System;
using System.Collections;
using UnityEngine;

namespace WELDAZO.Runner
{
    public class LocalConfigResources : IConfigResources
    {
        public LocalConfigResources()
        {
        }

        public IEnumerator Initialize()
        {
            yield break;
        }

        public UnityEngine.Object Load(string path, Type type = null)
        {
            return type == null
                ? Resources.Load(path)
                : Resources.Load(path, type);
        }
    }
}
