// Stand-in for the Unity player (the host's part): loads the game and runs its frames.
namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
