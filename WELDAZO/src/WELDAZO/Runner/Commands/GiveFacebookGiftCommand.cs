using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Commands
{
	public class GiveFacebookGiftCommand : Command
	{
		[Inject]
		public IInventory       Inventory { get; set; }
		[Inject]
		public ConsumePurchaseController ConsumePurchaseController { private get; set; }
		[Inject ("Shop")]
		public IShopController  Shop  { private get; set; }

		public override void Execute()
		{
			// If there is no lot named FacebookLogin there is nothing to grant, and the command
			// returns without changing anything.
			ShopLot facebookPack = Shop.GetLotByName("FacebookLogin");
			if (facebookPack == null)
			{
				return;
			}
			
			// если клиент только зарегистрировался, выдаем набор целиком
			if (!Inventory.BundlesOwned.Contains(facebookPack.BundleId))
			{
				// The bundle is not owned yet, so the whole pack is granted in one consume call.
				ConsumePurchaseController.ConsumePurchase(facebookPack, false);
			}
			else  // клиент уже авторизовался, но в bundlesOwned лота не оказалось, значит он еще не получил шопкит
			{
				// The bundle is already owned. Only the first character lot whose uniform is still
				// locked is granted, so running this again never grants the same skin twice.
				List<ShopLot> bundleLots = Shop.GetPackLots(facebookPack.ObjId).ToList();
				// выдаем только шопкит (счастливого нового скина :))
				ShopLot shopLot = bundleLots.Find(lot => lot.Type == WELDAZO.Runner.Model.Enums.LotType.Character && !Inventory.IsUniformUnlocked(lot.ObjId));
				if (shopLot != null)
				{
					ConsumePurchaseController.ConsumePurchase(shopLot, false);
				}
			}
		}
	}
}
