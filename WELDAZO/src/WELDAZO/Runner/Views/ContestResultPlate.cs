/*
 * Fills the contest result panel. The clover count is always set. Logged-in players also get the
 * rank icon, the place text and the share button; logged-out players see a login button instead.
 * Button handlers pass clicks on through LoginBtnClicked and ShareBtnClicked.
 */
using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Unity;
using UnityEngine;
using UnityEngine.Extensions;

namespace WELDAZO.Runner.Views
{
	public class ContestResultPlate : MonoBehaviour
	{
		[SerializeField] private UILabel _collectedCloversCount;
		[SerializeField] private GameObject _ifLogged;
		[SerializeField] private GameObject _loginButton;
		[SerializeField] private RateIconView _rateIcon;
		[SerializeField] private UILabel _ratePlace;
		[SerializeField] private GameObject _buttonShare;


		public event Action LoginBtnClicked;
		public event Action ShareBtnClicked;

		public void Set(bool isLogged, int collectedClovers, long? ratePlace)
		{
			// The clover count is filled in even when the player is logged out.
			_collectedCloversCount.SetText(collectedClovers);

			if (isLogged)
			{
				_rateIcon.Show(ratePlace);
				// With no rank, the place reads "N/A" and the share button is hidden.
				if (!ratePlace.HasValue)
				{
					_ratePlace.SetText("N/A");
					_buttonShare.SetActive(false);
				}
				else
				{
					_ratePlace.SetText(ratePlace);
					_buttonShare.SetActive(true);
				}

				_ifLogged.SetActive(true);
				_loginButton.SetActive(false);
				return;
			}

			_ifLogged.SetActive(false);
			_loginButton.SetActive(true);
		}

		public void OnLoginBtnClick()
		{
			LoginBtnClicked.Dispatch();
		}

		public void OnShareBtnClick()
		{
			ShareBtnClicked.Dispatch();
		}
	}
}
