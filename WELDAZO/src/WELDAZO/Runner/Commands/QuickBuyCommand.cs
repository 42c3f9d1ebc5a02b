/*
 * Spends coins on one consumable per request. The Scooter item costs 200 coins and adds one
 * shield. The Medal and ElletraLogo items are handled together in the following case.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views.Enums;

namespace WELDAZO.Runner.Commands
{
	class QuickBuyCommand : Command
	{
		[Inject]
		public QuickBuyEventType Item { get; set; }

		[Inject]
		public IInventory Inventory { get; set; }

        [Inject]
        public MainMenuUpdateSignal MainMenuUpdateSignal { get; set; }

		public override void Execute()
		{
			switch (Item)
			{
				case QuickBuyEventType.Scooter:
					// With too few coins, nothing changes. For example, a balance of 150 coins
					// stays at 150 and the shield count is unchanged.
					if(Inventory.Coins >= 200) 
                    {
	                    Inventory.Coins -= 200;
	                    Inventory.Shields++;
					}

					break;

				case QuickBuyEventType.Medal:
				case QuickBuyEventType.ElletraLogo:
					// Both items cost 500 coins. Medal adds a score boost and ElletraLogo adds a
					// superball.
					if(Inventory.Coins >= 500) 
					{
						Inventory.Coins -= 500;
						if(Item == QuickBuyEventType.Medal)
						{
							Inventory.ScoreBoosts++;
						}
						else
						{
							Inventory.Superballs++;
						}
					}
					break;
			}
			
            // This dispatch runs in every case, including refused purchases and item values with
            // no matching case.
            MainMenuUpdateSignal.Dispatch();
		}
	}
}
