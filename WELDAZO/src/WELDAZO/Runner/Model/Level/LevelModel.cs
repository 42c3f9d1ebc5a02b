/*
 * Stores the level's segments and the directed links between them. Every add, remove, connect or
 * disconnect rebuilds two cached lists: segments with no outgoing link and segments with no
 * incoming link. AddSegment also dispatches SegmentAddedSignal, which must be injected before the
 * first add. Connection queries can leave out segments whose template reports scooter capability.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model.Level
{
	using Level = WELDAZO.Runner.Level;

	public class LevelModel : ILevelModel
	{
		#region Private properties.

		private struct Link
		{
			public Level.Segment FromSegment;
			public Level.Segment ToSegment;
		}

		private List<Level.Segment> _segments = new List<Level.Segment>();
		private List<Link> _links = new List<Link>();
		private List<Level.Segment> _nonConnectedOutgoingSegments = new List<Level.Segment>();
		private List<Level.Segment> _nonConnectedIncomingSegments = new List<Level.Segment>();
        #endregion

        [Inject]
        public WELDAZO.Runner.Signals.SegmentAddedSignal SegmentAddedSignal { get; set; }

        #region Public API.

        public List<Level.Segment> Segments
		{
			get { return _segments; }
		}

		public int CellLevelLength { get; set; }

		public void AddSegment(Level.Segment segment)
		{
			_segments.Add(segment);
			UpdateNonConnectedSegments();
		    // The length comes from the segment just added, not the largest end. Offset distance
		    // 10 and length 5 give 15, even if an earlier segment ended further along. Removing a
		    // segment leaves this value unchanged.
		    CellLevelLength = segment.Offset.Distance + segment.Length;
		    SegmentAddedSignal.Dispatch(segment);
		}

		public void RemoveSegment(Level.Segment segment)
		{
			// Links to or from the removed segment are dropped from the stored list.
			_links.RemoveAll(x => x.FromSegment == segment || x.ToSegment == segment);
			
			_segments.Remove(segment);
			UpdateNonConnectedSegments();
		}

        public Level.Segment FindSegmentAt(Level.Position position)
        {
            // Returns the first segment in insertion order that contains the position, or null if
            // none does.
            for (int i = 0, k = _segments.Count; i < k; i++)
            {
                var segment = _segments[i];
                if (segment.Contains(position)) return segment;
            }

            return null;
        }

        public void ConnectSegment(Level.Segment a, Level.Segment b)
		{
			// An existing A→B link is not added again. Links are directed, so B→A is a separate
			// link.
			var linkIndexAtoB = _links.FindIndex(x => x.FromSegment == a && x.ToSegment == b);
			if (linkIndexAtoB == -1)
			{
				_links.Add(new Link
				{
					FromSegment = a,
					ToSegment = b
				});
			}

			UpdateNonConnectedSegments();
		}

		public void DisconnectSegment(Level.Segment a, Level.Segment b)
		{
			_links.RemoveAll(x => x.FromSegment == a && x.ToSegment == b);
			UpdateNonConnectedSegments();
		}

		public IEnumerable<Level.Segment> GetConnectedSegments(Level.Segment segment, bool outgoingConnections, bool includeScooterSegments)
		{
			// The sequence is lazy, so it reflects _links as they are when enumerated, not when
			// this is called.
			IEnumerable<Level.Segment> segments = outgoingConnections ?
				_links.Where(x => x.FromSegment == segment).Select(x => x.ToSegment) :
				_links.Where(x => x.ToSegment == segment).Select(x => x.FromSegment);

            if (!includeScooterSegments)
            {
                // Filtering wraps the sequence and stays lazy.
                segments = segments.Where(s => !s.Template.CheckForScooterCapability(true, true));
            }

            return segments;
		}

		public IEnumerable<Level.Segment> GetNonConnectedSegments(bool outgoingConnections, bool includeScooterSegments)
		{
			// Without filtering, the cached list is returned as it is. These lists are replaced
			// with new ones on each rebuild and emptied in place by Clear.
			IEnumerable<Level.Segment> segments = outgoingConnections ? _nonConnectedOutgoingSegments : _nonConnectedIncomingSegments;

		    if (!includeScooterSegments)
		    {
		        segments = segments.Where(s => !s.Template.CheckForScooterCapability(true, true));
		    }

		    return segments;
		}

		public void Clear()
		{
			// The cached lists are cleared directly, because with no segments both are empty
			// anyway.
			_segments.Clear();
			_links.Clear();
			_nonConnectedOutgoingSegments.Clear();
			_nonConnectedIncomingSegments.Clear();
			CellLevelLength = 0;
		}

		#endregion

		#region Private API.

		private void UpdateNonConnectedSegments()
		{
			// Each rebuild scans every link for every segment. A segment with no links at all
			// appears in both lists.
			_nonConnectedOutgoingSegments = 
				(from x in _segments where !_links.Any(z => z.FromSegment == x) select x).ToList();
			_nonConnectedIncomingSegments =
				(from x in _segments where !_links.Any(z => z.ToSegment == x) select x).ToList();
		}

		#endregion
	}
}
