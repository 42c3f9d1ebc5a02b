/*
 * Fills a MysteryBoxBannerView with four random characters that can be unlocked by collection,
 * each paired with its uniform's unlock name. It finds the character tied to the FacebookLogin
 * shop pack and leaves it out. It also leaves out the default character and characters in the
 * CATEGORY_LAPSED category. Data is rebuilt on register and on each re-enable once the view is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Mediators
{
    class MysteryBoxBannerMediator : FocusableUiViewMediator<MysteryBoxBannerView>
    {
        #region Injections

        [Inject]
        public ICharacters Characters
        {
            private get;
            set;
        }

        [Inject("Shop")]
        public IShopController Shop
        {
            private get;
            set;
        }

        #endregion

        #region Override

        public override void OnRegister()
        {
            FillView();
        }
        
        void OnEnable()
        {
            if(!View)
                return;
            FillView();
        }
        #endregion
        
        private void FillView()
        {    
            var facebookPack = Shop.GetLotByName("FacebookLogin"); 
            // The pack's uniform is the ObjId of its first Character-type lot; the pack's
            // character is the first available character whose first uniform has that ID.
            var facebook_uniform = Shop.GetPackLots(facebookPack.ObjId).ToList().Find(lot => lot.Type == LotType.Character).ObjId;
            var facebook_character = Characters.AvailableCharacters.Find(c => c.Uniforms[0] == facebook_uniform).Name;

            var unlockableUniforms = Characters.AvailableUniforms
                .Where(u => u.UnlockCondition == UnlockCondition.Collection && u.Id != facebook_uniform)
                .ToList();

            // A character qualifies only if its first uniform is in the collection-unlockable
            // list, so the later Find on unlockableUniforms has a match for every chosen
            // character.
            var unlockableCharacters = Characters.AvailableCharacters
                .Where(c => c.Category != "CATEGORY_LAPSED" && c.Name != facebook_character && c.Name != Characters.DefaultCharacterName  && unlockableUniforms.Any<Uniform>(uniform => uniform.Id == c.Uniforms[0]))
                .ToList();

            var items = new List<Tuple<string, string>>();
            
            // Each pick is removed from the candidate list, so the four entries are distinct
            // characters.
            for (int i = 0; i < 4; i++)
            {
                var item = unlockableCharacters.RandomElement();
                var uniform = unlockableUniforms.Find(u => u.Id == item.Uniforms[0]);
                items.Add(Tuple.New(item.Name.ToString(), uniform.UnlockName));               
                unlockableCharacters.Remove(item);
            }

            View.SetData(items);
        }
    }
}
