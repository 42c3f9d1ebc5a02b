// Part of the StrangeIoC stand-in: the pool type named by the in-tree IPooledCommandBinder.
namespace strange.extensions.pool.impl
{
    public class Pool<T>
    {
    }
}
