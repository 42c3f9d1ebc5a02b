/*
 * Contract for the level's segment graph: segments are added, removed and found by position, and
 * links between pairs are made and undone. Queries return segments linked to a given one, or
 * segments lacking links, for outgoing or incoming direction, with or without scooter segments.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model.Level
{
  public interface ILevelModel
  {
    List<Runner.Level.Segment> Segments { get; }

    int CellLevelLength { get; set; }
    void AddSegment(Runner.Level.Segment segment);
    void RemoveSegment(Runner.Level.Segment segment);

    Runner.Level.Segment FindSegmentAt(Position position);

    void ConnectSegment(Runner.Level.Segment a, Runner.Level.Segment b);
    void DisconnectSegment(Runner.Level.Segment a, Runner.Level.Segment b);

    IEnumerable<Runner.Level.Segment> GetConnectedSegments(Runner.Level.Segment segment, bool outgoingConnections, bool includeScooterSegments);

    IEnumerable<Runner.Level.Segment> GetNonConnectedSegments(bool outgoingConnections, bool includeScooterSegments);
    void Clear();
  }
}
