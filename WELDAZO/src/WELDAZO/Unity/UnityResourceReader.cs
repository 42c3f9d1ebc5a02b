using System.IO;
using UnityEngine;
using WELDAZO.Generic;

namespace WELDAZO.Unity
{
    /// <summary>
    /// This IFileReader will read a file stored as a TextAsset
    ///   in the Resources folder.
    /// </summary>
    public class UnityResourceReader : IFileReader
    {
        /// <summary>
        /// IFileReader interface function.  This will try to load
        ///   the TextAsset 'filename' relative to the Resources folder.
        /// </summary>
        /// <param name="filename">The resource path of the file.</param>
        /// <returns>A reader over the file's text, or null after logging an error.</returns>
        public TextReader OpenFile(string filename)
        {
            TextReader reader = TryOpenFile(filename);

            if (reader == null)
                Debug.LogError("Text Asset didn't load properly! " + filename);

            return reader;
        }

        /// <summary>
        /// IFileReader interface function.  This will try to load
        ///   the TextAsset 'filename' relative to the Resources folder.
        /// </summary>
        /// <param name="filename">The resource path of the file.</param>
        /// <returns>A reader over the file's text, or null if we couldn't locate the file.</returns>
        public TextReader TryOpenFile(string filename)
        {
            TextAsset asset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
            return asset != null ? new StringReader(asset.text) : null;
        }
    }
}
