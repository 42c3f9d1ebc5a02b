/*
 * Gives a pool per type and a switch for using pooling.
 */
using strange.extensions.pool.impl;

namespace strange.extensions.command.api
{
    public interface IPooledCommandBinder
    {
        Pool<T> GetPool<T>();
        bool usePooling { get; set; }
    }
}
