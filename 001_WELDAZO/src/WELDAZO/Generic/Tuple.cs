namespace WELDAZO.Generic
{
    /// <summary>
    /// Creates tuples with their types inferred.
    /// </summary>
    public static class Tuple
    {
        public static Tuple<T1, T2> New<T1, T2>(T1 first, T2 second)
        {
            return new Tuple<T1, T2>(first, second);
        }

        public static Tuple<T1, T2, T3> New<T1, T2, T3>(T1 first, T2 second, T3 third)
        {
            return new Tuple<T1, T2, T3>(first, second, third);
        }
    }

    public class Tuple<T1, T2>
    {
        public Tuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }

    public class Tuple<T1, T2, T3>
    {
        public Tuple(T1 first, T2 second, T3 third)
        {
            First = first;
            Second = second;
            Third = third;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }

        public T3 Third { get; private set; }
    }
}
