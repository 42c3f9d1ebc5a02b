/*
 * Counts items earned in a run with a multiplier that grows, and keeps the counts in ObscuredUInt
 * fields. The constructor hands Earn and Save out as delegates through out parameters, so only the
 * creator can trigger them, while the events tell listeners about changes.
 */
namespace WELDAZO.Runner.Controllers
{
	using CodeStage.AntiCheat.ObscuredTypes;
	using System;
	using WELDAZO.Generic.Extensions;

	public class ContestSession : IContestSession
	{
		private readonly ObscuredUInt _maxMultiplier;
		private ObscuredUInt _savedCount;
		private ObscuredUInt _currCount;
		private ObscuredUInt _startMultiplier;
		private ObscuredUInt _incMultiplier;

		public ContestSession(out Action earn, out Action save, uint savedCount = 0, uint multiplyer = 1, uint maxMultiplier = 100)
		{
			_maxMultiplier = (ObscuredUInt)maxMultiplier;
			SavedItemCount = savedCount;
			_startMultiplier = (ObscuredUInt)multiplyer;
			earn = Earn;
			save = Save;
		}

		public event Action CurrItemsChanged;

		public event Action SavedItemsWillBeChanged;

		public event Action MultiplierChanged;

		public uint SavedItemCount
		{
			get { return _savedCount; }
			private set { _savedCount = (ObscuredUInt)value; }
		}

		public uint CurrItemCount
		{
			get { return _currCount; }
			private set { _currCount = (ObscuredUInt)value; }
		}

		public uint Multiplier
		{
			// Start plus increment: with start 2 after three saves the multiplier is 5, so each
			// Earn adds 5.
			get { return _startMultiplier + _incMultiplier; }
		}

		public void ChangeStartMultiplier(uint startMultiplier)
		{
			// Only the start part is clamped to the maximum here.
			_startMultiplier = (ObscuredUInt)Math.Min(startMultiplier, _maxMultiplier);
			MultiplierChanged.Dispatch();
		}

		public void ResetSession(uint startMultiplier)
		{
			_incMultiplier = (ObscuredUInt)0;
			ChangeStartMultiplier(startMultiplier);
		}

		private void Earn()
		{
			CurrItemCount += Multiplier;
			CurrItemsChanged.Dispatch();
		}

		/// <summary>
		/// Banks the current count into the saved total, then raises the increment by one until it
		/// reaches the maximum.
		/// </summary>
		private void Save()
		{
			if (CurrItemCount > 0)
			{
				// Raised before the total changes, so listeners can still read the old value.
				SavedItemsWillBeChanged.Dispatch();
				SavedItemCount += CurrItemCount;
				CurrItemCount = 0;
				CurrItemsChanged.Dispatch();
			}
			if (_incMultiplier < _maxMultiplier)
			{
				++_incMultiplier;
			}
			MultiplierChanged.Dispatch();
		}
	}
}
