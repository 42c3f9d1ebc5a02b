/*
 * Pairs a member name and type with its generic getter delegate.
 */
using System;
using System.Reflection.Emit;

namespace fastJSON
{
    internal struct Getters
    {
        public string Name;
        public Reflection.GenericGetter Getter;
        public Type propertyType;
    }
}
