/*
 * Holds one contest's configuration: its id and its announcement, start, end and reward-claim
 * dates. It also carries localisation keys for the title, annotation and main prize, image
 * references, a player-rates update period and several prefab names.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestInfo
	{
		public ContestInfo()
		{
		}

		public string ID { get; set; }

		public DateTime AnnouncementStartDate { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public DateTime TakeRewardBeforeDate { get; set; }

		public string TitleKey { get; set; }

		public string AnnotationKey { get; set; }

		public string ContestImage { get; set; }

		public Texture2D MainPrizeImage { get; set; }

		public string MainPrizeImageId { get; set; }

		public string MainPrizeDescriptionKey { get; set; }

		public int PlayerRatesUpdatePeriod { get; set; }

		public string PosterPrefab { get; set; }

		public string RewardsPrefab { get; set; }

		public string HeaderPrefab { get; set; }

		public string WeekPrefab { get; set; }

		public string ClaimPrizePrefab { get; set; }

		public string AdditionalInfoPrefab { get; set; }
	}
}
