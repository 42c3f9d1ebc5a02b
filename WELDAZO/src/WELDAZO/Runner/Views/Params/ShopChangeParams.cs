/*
 * Three item counts handed to the shop when they change.
 */
namespace WELDAZO.Runner.Views.Params
{
    public class ShopChangeParams
    {
        public int ElletraLogos;
        public int Medals;
        public int Shields;
    }
}
