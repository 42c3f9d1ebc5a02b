/*
 * Shop item that shows one of four child objects according to an ad-video state. Setup only stores
 * the view, table and lot, and skips the base class's label, price, grade and pack handling. The
 * empty Awake skips the base wiring of the toggle click and the buy button. Setting AdState to a
 * new value hides all four objects and then shows the one mapped to it.
 */
using UnityEngine;
using System.Collections;
using WELDAZO.Runner.Model;
using System.Collections.Generic;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Views
{
	public class EarnCoinsAdItem : ShopItem
	{
		public EarnCoinsVideoState AdState
		{
			set
			{
				// Because _state starts at the enum's default value, assigning that value first
				// returns here and leaves the objects as they were placed in the scene.
				if(_state == value)
				{
					return;
				}
				_state = value;
				SwitchStatePrefab();
			}
		}

		public override void Setup(ShopView shopView, ShopTable shopTable, ShopLot lot, IEnumerable<ShopLot> packLots, int grade, int maxGrade)
		{
			_shopView = shopView;
			Owner = shopTable;
			Lot = lot;
		}

		protected override void Awake()
		{
		}

		#region Private members

		private EarnCoinsVideoState _state;

		[SerializeField] private GameObject _stateDaily;
		[SerializeField] private GameObject _stateSponsored;
		[SerializeField] private GameObject _stateGetting;
		[SerializeField] private GameObject _stateCouldNot;



		private void SwitchStatePrefab()
		{		
			_stateDaily.SetActive(false);
			_stateSponsored.SetActive(false);
			_stateGetting.SetActive(false);
			_stateCouldNot.SetActive(false);

			// A state with no matching case leaves all four objects hidden.
			switch(_state)
			{
				case EarnCoinsVideoState.Whisles:
					_stateDaily.SetActive(true);
					break;
				case EarnCoinsVideoState.Box:
					_stateSponsored.SetActive(true);
					break;
				case EarnCoinsVideoState.Caching:
					_stateGetting.SetActive(true);
					break;
				case EarnCoinsVideoState.Error:
					_stateCouldNot.SetActive(true);
					break;
			}
		}
		#endregion
	}
}
