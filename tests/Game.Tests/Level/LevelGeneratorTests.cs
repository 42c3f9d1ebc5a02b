/*
 * Tests LevelGenerator on the shipped LevelDatabase. LayOut builds a generator with a faked
 * GameState that answers only TutorialFinished, initialises it for "Easy" and appends the
 * requested number of segments to a LevelModel. Each segment is generated at the model's current
 * CellLevelLength, so the segments run end to end. The tests then check the tutorial segment, the
 * difficulty of the rest, repeats among recent names and the segment positions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Level;
using WELDAZO.Runner.Signals;
using Xunit;

namespace Game.Tests.Level
{
    public class LevelGeneratorTests
    {
        private static LevelModel LayOut(bool tutorialFinished, int count)
        {
            Player.Reset();
            var generator = new GameObject("LevelGenerator").AddComponent<LevelGenerator>();
            // The fake answers only TutorialFinished. Any other IGameState member returns its
            // default.
            generator.GameState = Fake<IGameState>.With(("TutorialFinished", tutorialFinished));
            generator.LevelDatabase = Resources.Load<LevelDatabase>("Level/LevelDatabase");
            generator.Init("Easy");

            var model = new LevelModel { SegmentAddedSignal = new SegmentAddedSignal() };
            for (var i = 0; i < count; i++)
            {
                // Each new segment starts at distance CellLevelLength in lane 0, which is where
                // the previous segment ends.
                model.AddSegment(generator.GenerateSegment(new Position(0, model.CellLevelLength), true));
            }
            return model;
        }

        [Fact]
        public void TheTutorialComesFirstThenTheDifficultysSegmentsEndToEndWithNoRepeatAmongFive()
        {
            var model = LayOut(false, 14);

            Assert.Equal("Tutorial", model.Segments[0].Template.Name);
            var names = model.Segments.Skip(1).Select(s => s.Template.Name).ToList();
            Assert.All(model.Segments.Skip(1), s => Assert.Equal("Easy", s.Template.DifficultyName));
            for (var i = 1; i < names.Count; i++)
            {
                // Each name is checked against the up to five names before it. For i = 7 that is
                // Skip(2).Take(5), names 2 to 6. For i = 3 it is names 0 to 2.
                Assert.DoesNotContain(names[i], names.Skip(Math.Max(0, i - 5)).Take(Math.Min(i, 5)));
            }

            var third = model.Segments[3];
            // The third segment must start where the second ends, and the cell one before its end,
            // in lane 1, must be found as part of it.
            Assert.Equal(model.Segments[2].Offset.Distance + model.Segments[2].Length, third.Offset.Distance);
            Assert.Same(third, model.FindSegmentAt(new Position(1, third.Offset.Distance + third.Length - 1)));
            Assert.Equal(model.Segments.Sum(s => s.Length), model.CellLevelLength);
        }

        [Fact]
        public void AFinishedTutorialIsLeftOut()
        {
            // With the tutorial finished, none of the three segments is a tutorial one.
            var model = LayOut(true, 3);

            Assert.DoesNotContain(model.Segments, s => s.Template.DifficultyName == "Tutorial");
        }
    }
}
