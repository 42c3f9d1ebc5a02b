/*
 * Checks that, once the Android platform assembly is loaded, Platform resolves ISdkUtils to a type
 * from that assembly, and that an instance of it can open a page by name without throwing.
 */
using System;
using System.Reflection;
using RalneVan;
using RalneVan.Impl;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    [Collection("Unity player")]
    public class PlatformTests
    {
        [Fact]
        public void On_Android_the_platform_assembly_has_the_sdk_utils_the_settings_open_the_facebook_page_with()
        {
            Assembly.Load("RalneVan.Android");

            var type = Platform.ResolveClassForPlatform<ISdkUtils>(RuntimePlatform.Android);

            Assert.Equal("RalneVan.Android", type.Assembly.GetName().Name);
            ((ISdkUtils)Activator.CreateInstance(type)).OpenFacebookPage("page");
        }
    }
}
