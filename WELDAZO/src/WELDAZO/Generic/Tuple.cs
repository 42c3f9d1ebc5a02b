// The game was written for a .NET without System.Tuple, and its files import both System and
// WELDAZO.Generic, where the name would now be ambiguous. Declared in WELDAZO, the namespace around
// the game's code, it is found before the types that usings at the top of a file bring in.
namespace WELDAZO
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
