/*
 * Delegate that turns a string of data into an object.
 */
using System.Reflection.Emit;

namespace fastJSON
{
    public delegate object Deserialize(string data);
}
