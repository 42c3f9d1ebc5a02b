/*
 * Declares two ways to open a named file as a TextReader.
 */
using System.IO;

namespace WELDAZO.Generic {
    public interface IFileReader {
        TextReader OpenFile(string filename);
        TextReader TryOpenFile(string filename);
    }
}
