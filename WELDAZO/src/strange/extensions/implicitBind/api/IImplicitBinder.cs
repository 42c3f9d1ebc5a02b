/*
 * Scans the given namespaces for annotated classes to bind them.
 */
using System;

namespace strange.extensions.implicitBind.api
{
    public interface IImplicitBinder
    {
        void ScanForAnnotatedClasses(String[] usingNamespaces);
    }
}
