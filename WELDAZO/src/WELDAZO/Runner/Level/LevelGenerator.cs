/*
 * Builds a run's level one segment at a time from templates held in LevelDatabase, under a current
 * difficulty and a current setting. Difficulty and setting changes queue a transition segment in a
 * buffer rather than producing output directly. GenerateSegment picks in order: the tutorial
 * segment once, then a template whose Tag matches the previous segment's compatible tags, then
 * queued transitions, then a random plain template not among the last five. Each produced segment
 * gets decor segments filling its length. Init must run before generation to reset the buffer and
 * choose a starting setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    public class LevelGenerator : MonoBehaviour, ILevelGenerator, ILevelGeneratorDebug
    {
        [Inject]
        public IGameState GameState { private get; set; }

        public string CurrentSettingName { get; private set; }

        private string _currentDifficultyName;

        private bool _tutorialGenerated;

        public LevelDatabase LevelDatabase;

        /// <summary>
        /// Maps a target difficulty to the settings found to have no "Diff" transition template, so
        /// repeated TryChangeDifficulty calls from such a setting return false without querying the
        /// database again.
        /// </summary>
        private readonly Dictionary<string, List<string>> _wrongSettingsForDiff = new Dictionary<string, List<string>>();

        /// <summary>
        /// Holds the last five templates chosen by the random fallback; only those picks enter it,
        /// and SelectNextSegmentTemplate excludes them.
        /// </summary>
        private readonly Queue<SegmentTemplate> _lastSegments = new Queue<SegmentTemplate>();

        /// <summary>
        /// Pending transition segments, each with the difficulty it must be built under;
        /// GenerateSegment consumes them first in, first out.
        /// </summary>
        public readonly Queue<BufferedSegmentData> _bufferedSegmentData = new Queue<BufferedSegmentData>();

        [PostConstruct]
        public void PostConstruct()
        {
            // Restores the debug looped-segment values saved in PlayerPrefs as soon as injection
            // completes.
            LoadDebugData();
        }

        public void Init(string difficultyName)
        {
            _debugGeneratedSegments.Clear();
            _bufferedSegmentData.Clear();
            // When the tutorial is already finished, the flag starts true so GenerateSegment never
            // inserts the tutorial segment.
            _tutorialGenerated = GameState.TutorialFinished;
            var availableSettings = LevelDatabase.FindDifficultySettings(difficultyName);
            _currentDifficultyName = difficultyName;
            CurrentSettingName = availableSettings.RandomElement();
        }

        public bool TryChangeDifficulty(string difficultyName)
        {
            // Fails when the difficulty is unchanged, or when the current setting is already
            // recorded as lacking a transition to this difficulty; && binds tighter than ||.
            if (_currentDifficultyName == difficultyName || _wrongSettingsForDiff.ContainsKey(difficultyName) && _wrongSettingsForDiff[difficultyName].Contains(CurrentSettingName)) return false;

            // Transition candidates come from the current difficulty and setting, not the target
            // one, and exclude checkpoint segments.
            var segmentTemplates = LevelDatabase.FindSegmentTemplates(_currentDifficultyName, CurrentSettingName).Where(x => x.TransitionType == "Diff" && !x.IsCheckPointSegment);
            if (segmentTemplates.Any())
            {
                // The transition is queued under the new difficulty name, so when dequeued it is
                // built with that EffectiveDifficulty.
                _bufferedSegmentData.Enqueue(new BufferedSegmentData { SegmentTemplate = segmentTemplates.RandomElement(), EffectiveDifficulty = difficultyName });
            }
            else
            {
                // Records the failure so the early exit above catches the same difficulty and
                // setting next time.
                if (_wrongSettingsForDiff.ContainsKey(difficultyName))
                {
                    _wrongSettingsForDiff[difficultyName].Add(CurrentSettingName);
                }
                else
                {
                    _wrongSettingsForDiff.Add(difficultyName, new List<string> { CurrentSettingName });
                }
                return false;
            }

            // The switch takes effect only after a transition was queued; the failure cache is
            // then emptied, so every setting is retried on later changes.
            _currentDifficultyName = difficultyName;
            _wrongSettingsForDiff.Clear();
            return true;
        }

        public void ClearBuffer()
        {
            // Drops every pending transition, including one queued by TryChangeDifficulty;
            // _currentDifficultyName keeps the value that call set.
            _bufferedSegmentData.Clear();
        }

        public void ChangeSetting(bool allowScooterSegments, bool withCheckpoint = false)
        {
            if (withCheckpoint)
            {
                // Prevents a second checkpoint transition from being queued while one is still
                // pending.
                var anyCheckpointSegs = _bufferedSegmentData.Any(data => data.SegmentTemplate.IsCheckPointSegment);
                if (anyCheckpointSegs) return;
            }

            // A setting transition is a template whose TransitionType names a setting in
            // LevelDatabase.Settings; that name becomes the new setting.
            var settingTemplates = LevelDatabase.FindSegmentTemplates(_currentDifficultyName, CurrentSettingName).Where(x => !string.IsNullOrEmpty(x.TransitionType) && LevelDatabase.Settings.Contains(x.TransitionType));

            // The "_CP" name fragment separates checkpoint transitions from ordinary ones, and
            // only the requested kind is kept.
            settingTemplates = withCheckpoint
                ? settingTemplates.Where(x => x.Name.Contains("_CP"))
                : settingTemplates.Where(x => !x.Name.Contains("_CP"));

            if (!allowScooterSegments)
            {
                // Random picks and setting transitions call CheckForScooterCapability(false,
                // true), while buffered segments in GenerateSegment use (true, true).
                settingTemplates = settingTemplates.Where(s => !s.CheckForScooterCapability(false, true));
            }

            if (settingTemplates.Any())
            {
                var segmentTemplate = settingTemplates.RandomElement();
                // CurrentSettingName switches at once, so later random picks come from the new
                // setting while the transition still waits in the buffer; with no candidates,
                // nothing changes.
                CurrentSettingName = segmentTemplate.TransitionType;
                _bufferedSegmentData.Enqueue(new BufferedSegmentData { SegmentTemplate = segmentTemplate, EffectiveDifficulty = _currentDifficultyName });
            }
        }

        /// <summary>
        /// Cleared by Init along with the buffer.
        /// </summary>
        private readonly List<GeneratedSegmentDesc> _debugGeneratedSegments = new List<GeneratedSegmentDesc>();

        private List<LoopedSegmentDesc> _debugLoopedSegments = new List<LoopedSegmentDesc>();
        public string LoopedDifficulty
        {
            get { return _debugLoopedDifficulty; }
            set { _debugLoopedDifficulty = value; }
        }

        public LoopedSegmentDesc LoopedSegment
        {
            get { return _debugLoopedSegment; }
            set { _debugLoopedSegment = value; }
        }

        public IEnumerable<LoopedSegmentDesc> LoopedSegmentSequence
        {
            get { return _debugLoopedSegments; }
            set { _debugLoopedSegments = value.ToList(); }
        }

        public IEnumerable<GeneratedSegmentDesc> GeneratedSegments { get { return _debugGeneratedSegments; } }

        private string _debugLoopedDifficulty;

        private LoopedSegmentDesc _debugLoopedSegment;
        private IEnumerator<LoopedSegmentDesc> _debugLoopedSegmentsEnumerator;

        /// <summary>
        /// Passing a setting skips both the tag-compatible step and the buffer, drawing a plain
        /// template from that setting without changing CurrentSettingName.
        /// </summary>
        public Segment GenerateSegment(Position offset, bool allowScooterSegments, string setting = null)
        {
            SegmentTemplate segTemplate = null;
            var difficultyName = _currentDifficultyName;
            var tutorialFinished = GameState.TutorialFinished;

            if (segTemplate == null && !tutorialFinished && !_tutorialGenerated)
            {
                // A tag-compatible pick below, when previous tags exist, replaces this tutorial
                // segment, though the flag is still set.
                segTemplate = LevelDatabase.FindSegmentTemplates("Tutorial").FirstOrDefault(s => !s.IsCheckPointSegment);
                _tutorialGenerated = true;
            }

            if (string.IsNullOrEmpty(setting) && _lastCompatibleTags.Any())
            {
                segTemplate = SelectNextTagCompatibleTemplate(allowScooterSegments);
            }

            // Buffered transitions are used only when neither a tag-compatible nor a tutorial
            // template was chosen.
            if (string.IsNullOrEmpty(setting) && segTemplate == null)
            {
                while (_bufferedSegmentData.Any())
                {
                    var segmentData = _bufferedSegmentData.Dequeue();
                    var template = segmentData.SegmentTemplate;
                    // A buffered template failing the scooter check is discarded, not re-queued,
                    // and the loop tries the next one.
                    if (!allowScooterSegments && template.CheckForScooterCapability(true, true))
                    {
                        continue; // skip
                    }
                    segTemplate = template;
                    // Buffered segments carry their own difficulty, which may differ from
                    // _currentDifficultyName.
                    difficultyName = segmentData.EffectiveDifficulty;
                    break;
                }
            }

            if (segTemplate == null)
            {
                segTemplate = SelectNextSegmentTemplate(allowScooterSegments, setting);
                _lastSegments.Enqueue(segTemplate);
                // Keeps the history at five entries by dropping the oldest.
                if (_lastSegments.Count > 5) _lastSegments.Dequeue();
            }

            if (segTemplate != null)
            {
                // The chosen template's compatible tags drive the tag-compatible step on the next
                // call.
                _lastCompatibleTags.Clear();
                _lastCompatibleTags.AddRange(segTemplate.CompatibleTags);
                var segment = new Segment { Template = segTemplate, EffectiveDifficulty = difficultyName, Offset = offset };
                GenerateDecor(segment);
                return segment;
            }

            return null;
        }

        private SegmentTemplate SelectNextSegmentTemplate(bool allowScooterSegments, string setting = null)
        {
            // Plain segments have an empty TransitionType, are not checkpoints and were not among
            // the last five random picks.
            var templates = LevelDatabase.FindSegmentTemplates(_currentDifficultyName, setting ?? CurrentSettingName).Where(x => string.IsNullOrEmpty(x.TransitionType) && !x.IsCheckPointSegment && !_lastSegments.Contains(x));

            if (!allowScooterSegments)
            {
                templates = templates.Where(s => !s.CheckForScooterCapability(false, true));
            }

            return templates.RandomElement();
        }

        private readonly List<string> _lastCompatibleTags = new List<string>();

        private SegmentTemplate SelectNextTagCompatibleTemplate(bool allowScooterSegments)
        {
            var templates = LevelDatabase.FindSegmentTemplates(_currentDifficultyName, CurrentSettingName).Where(s => !s.IsCheckPointSegment);
            // Unlike the random pick, neither TransitionType nor recent-use history is filtered
            // here; only a Tag listed in the previous segment's compatible tags counts.
            var compatibleTemplates = templates.Where(x => _lastCompatibleTags.Contains(x.Tag));

            if (!allowScooterSegments)
            {
                compatibleTemplates = compatibleTemplates.Where(t => !t.CheckForScooterCapability(false, true));
            }

            return compatibleTemplates.RandomElement();
        }

        private void GenerateDecor(Segment segment)
        {
            // DecorSegments is always set, left empty when the template has no DecorName or no
            // decor templates exist for it.
            segment.DecorSegments = new List<Segment>();
            if (!string.IsNullOrEmpty(segment.Template.DecorName))
            {
                var decorTemplates = LevelDatabase.FindDecorTemplates(segment.Template.DecorName);
                if (decorTemplates.Any())
                {
                    var selectedDecorTemplates = SelectDecorTemplates(decorTemplates, segment.Length);
                    // Decor pieces are laid end to end from the segment's offset, each named by
                    // its start distance: from distance 100 with lengths 30 and 20, names end
                    // "@100" and "@130".
                    var position = segment.Offset;
                    foreach (var template in selectedDecorTemplates)
                    {
                        segment.DecorSegments.Add(new Segment
                        {
                            Name = $"{template.Name}@{position.Distance}",
                            Template = template,
                            Offset = position
                        });
                        position.Distance += template.Length;
                    }
                }
            }
        }

        private static List<SegmentTemplate> SelectDecorTemplates(IEnumerable<SegmentTemplate> decorTemplates, int distance)
        {
            return SelectDecorTemplatesRandom(decorTemplates, distance);
        }

        public static List<SegmentTemplate> SelectDecorTemplatesRandom(IEnumerable<SegmentTemplate> decorTemplates, int distance)
        {
            var selectedDecorTemplates = new List<SegmentTemplate>();
            var distanceLeft = distance;
            // The query is lazy and captures distanceLeft, so every evaluation re-filters to
            // pieces that still fit. For distance 50 with lengths 30 and 20: after 30, only pieces
            // up to 20 remain; after 20, distanceLeft is 0 and the loop ends.
            var currentDecorTemplates = decorTemplates.Where(x => x.Length <= distanceLeft);
            // When the remaining distance is shorter than every piece, the loop stops and the rest
            // of the length stays undecorated.
            while (distanceLeft > 0 && currentDecorTemplates.Any())
            {
                var template = currentDecorTemplates.RandomElement();
                selectedDecorTemplates.Add(template);
                distanceLeft -= template.Length;
            }
            return selectedDecorTemplates;
        }

        private void SaveDebugData()
        {
            // Stored under the same keys LoadDebugData reads back.
            PlayerPrefs.SetString("LevelGeneratorDebug.LoopedSet", _debugLoopedDifficulty);
            if (_debugLoopedSegment != null)
            {
                PlayerPrefs.SetString("LevelGeneratorDebug.LoopedSegment", LoopedSegmentToString(_debugLoopedSegment));
            }
            else
            {
                PlayerPrefs.SetString("LevelGeneratorDebug.LoopedSegment", string.Empty);
            }
        }

        private void LoadDebugData()
        {
            _debugLoopedDifficulty = PlayerPrefs.GetString("LevelGeneratorDebug.LoopedSet", string.Empty);
            _debugLoopedSegment = LoopedSegmentFromString(PlayerPrefs.GetString("LevelGeneratorDebug.LoopedSegment", string.Empty));
        }

        private static string LoopedSegmentToString(LoopedSegmentDesc data)
        {
            // Fields are joined with colons, so any field containing a colon shifts the parts when
            // parsed back.
            return data.DifficultyName + ":" + data.SettingName + ":" + data.SegmentTemplateName + ":" + data.DecorTemplateName;
        }

        private static LoopedSegmentDesc LoopedSegmentFromString(string text)
        {
            var split = text.Trim().Split(':');
            // An empty stored string splits into one part and yields null, meaning no looped
            // segment.
            if (split.Length < 2) return null;
            return new LoopedSegmentDesc
            {
                DifficultyName = split[0],
                SettingName = split[1],
                SegmentTemplateName = split[2],
                DecorTemplateName = split.Length > 3 ? split[3] : null
            };
        }

        /// <summary>
        /// Pairs a queued template with the difficulty it is generated under.
        /// </summary>
        public struct BufferedSegmentData
        {
            public SegmentTemplate SegmentTemplate;
            public string EffectiveDifficulty;
        }
    }
}
