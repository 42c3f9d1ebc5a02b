/*
 * Texture source that tracks a URL with a timestamp, reports whether it is outdated, starts
 * loading and connects non-null texture holders.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Impl.Users {

    interface ITextureSource {

        bool IsOutdated { get; }

        bool IsUrlInited { get; }

        bool UpdateUrl(string url, DateTime timestamp);

        void StartLoading();

        void Connect([NotNull] ITextureHolder holder);
    }
}
