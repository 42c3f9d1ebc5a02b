/*
 * Pairs a member name with its reflection getter and property type.
 */
using System;

namespace RalneVan.fastJSON
{
    internal struct Getters
    {
        public string Name;
        public Reflection.GenericGetter Getter;
        public Type propertyType;
    }
}
