using RalneVan.Users;
using UnityEngine;

namespace RalneVan.Android.Users
{
    /// <summary>
    /// Turns a Java user into the C# user handed to the game (null for a null Java user).
    /// </summary>
    internal delegate IUser UserProvider(AndroidJavaObject javaUser);
}
