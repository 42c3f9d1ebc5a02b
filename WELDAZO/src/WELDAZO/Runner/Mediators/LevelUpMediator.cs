/*
 * Each of the registration, removal, close and collect methods has an empty body, so this mediator
 * reacts to nothing.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Mediators
{
    public class LevelUpMediator : Mediator
    {
        public override void OnRegister()
        {
        }

        public override void OnRemove()
        {
        }

        private void OnClose(BaseUIView view)
        {
        }

        private void OnCollect()
        {
        }
    }
}
